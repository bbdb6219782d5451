using System;

namespace RbmCommon
{
    /// <summary>
    /// GUIDs of the RBIM shared parameters. They match RBIM_SharedParameters.txt, the shared
    /// parameter file a user loads into Revit to define the parameters.
    /// Binding checked by SharedParameterHelper.ValidateAllRbimParameters:
    /// type parameters: Material, Enclosing, Equipment, Intermediary, Load-bearing (Base),
    /// Multifunctional, Partitioning, Installation Services, Vertical Communication;
    /// instance parameters: Assembly Sequence, Disassembly Steps, Total Reversible-Reuse Potential,
    /// Last Renovation, Element Condition, On Site Reuse, Disassembly Typology, Spaces, Product,
    /// Category, and Year Built (bound to Project Information).
    /// </summary>
    public static class GlobalSettings
    {
        /// <summary>"RBIM Assembly Sequence", instance, text holding a number.</summary>
        public static readonly Guid RbimAssemblySequenceParameterGuid = new Guid("ed9a91c3-cc6a-4aa4-b6c4-bf852f082204");

        /// <summary>"RBIM Disassembly Steps", instance, text holding a number.</summary>
        public static readonly Guid RbimDisassemblyStepsParameterGuid = new Guid("df9cb014-c835-4d16-a0df-249448a5f4ed");

        /// <summary>"RBIM Material", type, text (a name from MaterialProvider).</summary>
        public static readonly Guid RbimMaterialParameterGuid = new Guid("412207f0-f4c6-475d-9756-068db925ec09");

        /// <summary>"RBIM Total Reversible-Reuse Potential", instance, number.</summary>
        public static readonly Guid RbimTotalRpParameterGuid = new Guid("2e73ceed-0252-496a-872e-36ef83fd50bf");

        /// <summary>"RBIM Year Built", instance on Project Information, integer.</summary>
        public static readonly Guid RbimProjectYearBuiltParameterGuid = new Guid("5ead2c62-bd6c-46fd-ba9a-2f5fa7b91855");

        /// <summary>"RBIM Last Renovation", instance, integer year (0 = none).</summary>
        public static readonly Guid RbimLastRenovationParameterGuid = new Guid("cc4d52cf-3605-4b6a-aa4a-59625f4b1fd1");

        /// <summary>"RBIM Enclosing", type, yes/no.</summary>
        public static readonly Guid RbimEnclosingParameterGuid = new Guid("a45a73f6-7e51-465c-bfd5-b20a07fa9aed");

        /// <summary>"RBIM Equipment", type, yes/no.</summary>
        public static readonly Guid RbimEquipmentParameterGuid = new Guid("fa3c2e5a-9a93-4f5a-8fff-ce5eb9c479a8");

        /// <summary>"RBIM Intermediary", type, yes/no.</summary>
        public static readonly Guid RbimIntermediaryParameterGuid = new Guid("9592f088-0ff0-4e94-8fe8-8409dfd182ca");

        /// <summary>"RBIM Load-bearing (Base)", type, yes/no.</summary>
        public static readonly Guid RbimLoadBearingParameterGuid = new Guid("51f88460-4669-484c-ba65-aca0379e285c");

        /// <summary>"RBIM Multifunctional", type, yes/no.</summary>
        public static readonly Guid RbimMultifunctionalParameterGuid = new Guid("462b0962-6968-4fe8-ac4c-50fb2e9fb210");

        /// <summary>"RBIM Partitioning", type, yes/no.</summary>
        public static readonly Guid RbimPartitioningParameterGuid = new Guid("fd0b295e-d147-4839-b57e-4d159ef08c81");

        /// <summary>"RBIM Installation Services", type, yes/no.</summary>
        public static readonly Guid RbimInstallationServicesParameterGuid = new Guid("4c1e64f9-d7fa-4904-970e-5fcef5843b90");

        /// <summary>"RBIM Vertical Communication", type, yes/no.</summary>
        public static readonly Guid RbimVerticalCommunicationParameterGuid = new Guid("af874c92-3831-4f82-90ee-3652211c1597");

        /// <summary>"RBIM Element Condition", instance, text (a value of ElementConditionProvider).</summary>
        public static readonly Guid RbimElementConditionParameterGuid = new Guid("69842951-27fe-45ea-9cb5-2d5b2e63e414");

        /// <summary>"RBIM On Site Reuse", instance, yes/no.</summary>
        public static readonly Guid RbimOnSiteReuseParameterGuid = new Guid("b24821d8-f139-42ed-85cd-c35a3aac6881");

        /// <summary>"RBIM Disassembly Typology", instance, text (a value of ElementDisassemblyTypologyProvider).</summary>
        public static readonly Guid RbimDisassemblyTypologyParameterGuid = new Guid("94913978-1085-494b-ada7-2b98d0a6dfb1");

        /// <summary>"RBIM Spaces", instance, text.</summary>
        public static readonly Guid RbimSpacesParameterGuid = new Guid("f27c4c83-c086-4100-8817-422b627ad27f");

        /// <summary>"RBIM Product", instance, text (a value of ProductTypeProvider).</summary>
        public static readonly Guid RbimProductParameterGuid = new Guid("86733cc3-219d-4529-a81f-310b69848efa");

        /// <summary>"RBIM Category", instance, text ("A-B" or "A-B-C", see RbimCategoryProvider).</summary>
        public static readonly Guid RbimCategoryParameterGuid = new Guid("05f73362-c641-42eb-88ff-842c1db43c54");
    }
}
