/*
 * Checks that the RBIM shared parameters are present in a Revit document and bound with the
 * expected kind of binding. SharedParameterExists follows one GUID from the shared parameter
 * element to its definition, then to the document's binding for that definition, and compares the
 * binding type. ValidateAllRbimParameters runs that check for each RBIM parameter GUID in
 * RbmCommon.GlobalSettings, collects a label for every failure and reports them all in one warning
 * through MessageHelper, returning false so the caller can stop.
 */
using System;
using Autodesk.Revit.DB;

namespace ReversibleBIMModule.Helpers
{
    internal static class SharedParameterHelper
    {
        /// <summary>
        /// Returns false at the first broken link: no shared parameter element for the GUID, no
        /// definition, or a binding whose Categories is null. Past that, the binding's exact
        /// runtime type decides, TypeBinding when isTypeParameterCheck is true and InstanceBinding
        /// otherwise, so a parameter that exists but is bound the other way still fails. The using
        /// blocks dispose each Revit API object when the check returns.
        /// </summary>
        public static bool SharedParameterExists(Document document, Guid parameterGuid, bool isTypeParameterCheck = false)
        {
            using (var sharedParameter = SharedParameterElement.Lookup(document, parameterGuid))
            {
                if (sharedParameter == null) return false;
                using (var definition = sharedParameter.GetDefinition())
                {
                    if (definition == null) return false;
                    using (var parameterBinding = document.ParameterBindings[definition])
                    {
                        // If the indexer yields null, the cast lets null through and the
                        // null-conditional makes this return false instead of throwing.
                        if (((ElementBinding)parameterBinding)?.Categories == null) return false;
                        // Exact type comparison, so only these two binding classes match, never a
                        // type derived from them.
                        return isTypeParameterCheck ? parameterBinding.GetType() == typeof(TypeBinding) : parameterBinding.GetType() == typeof(InstanceBinding);
                    }
                }
            }
        }

        /// <summary>
        /// Check if all RBIM parameters are properly defined. If not show warning messages.
        /// </summary>
        public static bool ValidateAllRbimParameters(RevitModelData revitModelData)
        {
            // Every check runs even after an earlier one fails, so a single call collects the full
            // list.
            System.Collections.Generic.List<string> missingParameters = new System.Collections.Generic.List<string>();
            var typeParameter = "Type parameter: ";
            var instanceParameter = "Instance parameter: ";
            var projectInformationParameter = "Project Information parameter: ";

            // Checks without a third argument expect an InstanceBinding; every check labelled as a
            // type parameter passes true and expects a TypeBinding.
            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimAssemblySequenceParameterGuid))
                missingParameters.Add(instanceParameter + "RBIM Assembly Sequence");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimDisassemblyStepsParameterGuid))
                missingParameters.Add(instanceParameter + "RBIM Disassembly Steps");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimMaterialParameterGuid, true))
                missingParameters.Add(typeParameter + "RBIM Material");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimTotalRpParameterGuid))
                missingParameters.Add(instanceParameter + "RBIM Total Reversible-Reuse Potential");

            // Labelled as a Project Information parameter, yet checked with the default argument,
            // so it passes only with an InstanceBinding.
            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimProjectYearBuiltParameterGuid))
                missingParameters.Add(projectInformationParameter + "RBIM Year Built");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimLastRenovationParameterGuid))
                missingParameters.Add(instanceParameter + "RBIM Last Renovation");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimEnclosingParameterGuid, true))
                missingParameters.Add(typeParameter + "RBIM Enclosing");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimEquipmentParameterGuid, true))
                missingParameters.Add(typeParameter + "RBIM Equipment");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimIntermediaryParameterGuid, true))
                missingParameters.Add(typeParameter + "RBIM Intermediary");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimLoadBearingParameterGuid, true))
                missingParameters.Add(typeParameter + "RBIM Load-bearing (Base)");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimMultifunctionalParameterGuid, true))
                missingParameters.Add(typeParameter + "RBIM Multifunctional");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimPartitioningParameterGuid, true))
                missingParameters.Add(typeParameter + "RBIM Partitioning");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimInstallationServicesParameterGuid, true))
                missingParameters.Add(typeParameter + "RBIM Installation Services");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimVerticalCommunicationParameterGuid, true))
                missingParameters.Add(typeParameter + "RBIM Vertical Communication");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimElementConditionParameterGuid))
                missingParameters.Add(instanceParameter + "RBIM Element Condition");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimOnSiteReuseParameterGuid))
                missingParameters.Add(instanceParameter + "RBIM On Site Reuse");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimDisassemblyTypologyParameterGuid))
                missingParameters.Add(instanceParameter + "RBIM Disassembly Typology");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimSpacesParameterGuid))
                missingParameters.Add(instanceParameter + "RBIM Spaces");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimProductParameterGuid))
                missingParameters.Add(instanceParameter + "RBIM Product");

            if (!SharedParameterExists(revitModelData.RvtDocument, RbmCommon.GlobalSettings.RbimCategoryParameterGuid))
                missingParameters.Add(instanceParameter + "RBIM Category");

            if (missingParameters.Count == 0) return true;
            string missingParametersText = "Shared parameter not defined." +
                                           "\nPlease use RBIM template file or RBIM shared parameters file to define missing" +
                                           "\nparameters for all available Revit categories." +
                                           "\nMissing parameter(s):\n";

            // Each label gets its own indented, quoted line in the order of the checks above, for
            // example   "Type parameter: RBIM Enclosing".
            missingParameters.ForEach(x => missingParametersText += $"  \"{x}\"\n");
            // Every missing parameter is listed in this one dialog rather than stopping at the
            // first gap.
            MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, missingParametersText);
            return false;
        }
    }
}
