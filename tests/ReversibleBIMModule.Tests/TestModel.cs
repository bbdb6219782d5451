using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RbmCommon;
using ReversibleBIMModule;

namespace ReversibleBIMModule.Tests
{
    /// <summary>
    /// Builds small models on the Revit stand-in.
    /// </summary>
    internal class TestModel
    {
        internal Document Document { get; } = new Document();
        internal UIDocument UiDocument { get; }
        internal Level Level { get; }

        internal TestModel()
        {
            UiDocument = new UIDocument(Document);
            Level = new Level(Document, "Level 0", 0);
        }

        /// <summary>
        /// The RBIM shared parameters as the shipped parameter file defines them.
        /// </summary>
        internal static readonly (Guid Guid, string Name, StorageType StorageType, bool IsType)[] RbimParameters = File
            .ReadAllLines(Path.Combine(Path.GetDirectoryName(typeof(RevitModelData).Assembly.Location), "RBIM_SharedParameters.txt"))
            .Where(x => x.StartsWith("PARAM\t"))
            .Select(x => x.Split('\t'))
            .Select(x => (new Guid(x[1]), x[2], x[3] == "TEXT" ? StorageType.String : x[3] == "NUMBER" ? StorageType.Double : StorageType.Integer, x[7].StartsWith("Type")))
            .ToArray();

        /// <summary>
        /// Binds the RBIM shared parameters and sets the project's year built.
        /// </summary>
        internal TestModel BindRbimParameters(int yearBuilt = 2000)
        {
            foreach (var parameter in RbimParameters)
            {
                Document.AddSharedParameter(parameter.Guid, parameter.Name, parameter.StorageType, parameter.IsType);
            }
            Document.ProjectInformation.AddParameter(GlobalSettings.RbimProjectYearBuiltParameterGuid, "RBIM Year Built", StorageType.Integer, yearBuilt);
            return this;
        }

        /// <summary>
        /// A type with the RBIM type parameters: its material and one function flag set.
        /// </summary>
        internal ElementType AddRbimType(string name, string material, Guid function, BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            var type = new ElementType(Document, category, "Basic Wall", name);
            foreach (var parameter in RbimParameters.Where(x => x.IsType))
            {
                object value = parameter.Guid == GlobalSettings.RbimMaterialParameterGuid ? material : (object)(parameter.Guid == function ? 1 : 0);
                type.AddParameter(parameter.Guid, parameter.Name, parameter.StorageType, value);
            }
            return type;
        }

        /// <summary>
        /// A one-foot cube at x with the RBIM instance parameters, unset.
        /// </summary>
        internal FamilyInstance AddRbimBox(double x, ElementType type)
        {
            var instance = AddBox(x, 0, 0, x + 1, 1, 1, type);
            foreach (var parameter in RbimParameters.Where(p => !p.IsType && p.Guid != GlobalSettings.RbimProjectYearBuiltParameterGuid))
            {
                instance.AddParameter(parameter.Guid, parameter.Name, parameter.StorageType);
            }
            return instance;
        }

        internal RevitModelData Data => new RevitModelData(new UIApplication(UiDocument));

        /// <summary>
        /// A wall-like instance filling the box from min to max (in feet).
        /// </summary>
        internal FamilyInstance AddBox(double minX, double minY, double minZ, double maxX, double maxY, double maxZ, ElementType type = null, BuiltInCategory category = BuiltInCategory.OST_Walls)
        {
            type ??= new ElementType(Document, category, "Basic Wall", "Wall " + minX);
            return new FamilyInstance(Document, category, type, Level, new BoundingBoxXYZ { Min = new XYZ(minX, minY, minZ), Max = new XYZ(maxX, maxY, maxZ) });
        }

        internal T InTransaction<T>(System.Func<T> action)
        {
            using (var transaction = new Transaction(Document, "test"))
            {
                transaction.Start();
                T result = action();
                transaction.Commit();
                return result;
            }
        }
    }
}
