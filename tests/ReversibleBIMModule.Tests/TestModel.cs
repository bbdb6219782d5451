using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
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
