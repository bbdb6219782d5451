/*
 * Checks every non-empty class name among the ribbon menu items. Each must resolve, in the
 * assembly holding RevitModelData, to a type that implements IExternalCommand and has a public
 * parameterless constructor, which Revit uses to create a command.
 */
using System;
using System.Linq;
using Autodesk.Revit.UI;
using ReversibleBIMModule.RevitAppMenu;
using Xunit;

namespace ReversibleBIMModule.Tests
{
    public class StartTests
    {
        [Fact]
        public void EveryRibbonCommandIsAnExternalCommandRevitCanCreate()
        {
            // Entries without a class name are skipped rather than failed.
            var classNames = RevitMenuItem.Items.Values.SelectMany(x => x).Select(x => x.ClassName).Where(x => !string.IsNullOrEmpty(x)).ToList();
            Assert.NotEmpty(classNames);
            foreach (var className in classNames)
            {
                Type type = typeof(RevitModelData).Assembly.GetType(className);
                Assert.True(type != null, className);
                Assert.True(typeof(IExternalCommand).IsAssignableFrom(type), className);
                // GetConstructor with Type.EmptyTypes finds only a public constructor.
                Assert.NotNull(type.GetConstructor(Type.EmptyTypes));
            }
        }
    }
}
