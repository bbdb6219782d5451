/*
 * Binds the RBIM parameters, builds one brick wall with a set condition, and checks the name-value
 * list the property pane is built from.
 */
using System.Linq;
using Autodesk.Revit.DB;
using RbmCommon;
using ReversibleBIMModule.Helpers;
using Xunit;

namespace ReversibleBIMModule.Tests
{
    public class PropertyPaneTests
    {
        [Fact]
        public void PaneListsTheRbimValuesOfTheSelectedElement()
        {
            var model = new TestModel().BindRbimParameters(1990);
            var type = model.AddRbimType("Wall A", "Brick", GlobalSettings.RbimEnclosingParameterGuid);
            var wall = model.AddRbimBox(0, type);
            model.InTransaction(() => wall.get_Parameter(GlobalSettings.RbimElementConditionParameterGuid).Set("Good"));

            // The names key the dictionary, so a name listed twice would throw here.
            var values = CommonRevitAPIMethods.GetRbimParameters(model.Data, wall.Id).ToDictionary(x => x.Name, x => x.Value);

            Assert.Equal(wall.Id.IntegerValue.ToString(), values["Id"]);
            Assert.Equal("Brick", values["RBIM Material"]);
            Assert.Equal("Good", values["RBIM Element Condition"]);
            // Embodied carbon comes from the material and is shown with its unit.
            Assert.Equal("0.24 kgCO2e/kg", values["RBIM Embodied carbon"]);
            Assert.False(string.IsNullOrEmpty(values["RBIM Element Function"]));
        }
    }
}
