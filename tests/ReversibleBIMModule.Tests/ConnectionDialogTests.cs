/*
 * Drives the type-of-connection dialog's view model the way its tree and buttons would. The tests
 * check the window title and button text, that only one subtype stays checked, how the hazardous
 * flag changes CheckedSubType, and when the action command may run. The first test then passes the
 * dialog's result to ConnectionTypeHelper and reads back what ElementExStorage holds on both
 * boxes, so it covers the path from dialog choice to stored connection.
 */
using System.Linq;
using RbmCommon.Models;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.UI.ViewModels;
using Xunit;

namespace ReversibleBIMModule.Tests
{
    /// <summary>
    /// The type-of-connection dialog's view model, driven as its tree's check boxes and buttons drive it.
    /// </summary>
    public class ConnectionDialogTests
    {
        /// <summary>
        /// Flattens categories, then types, then subtypes to find the one node for a subtype;
        /// Single throws when a subtype is in no node or in more than one, so a change to the
        /// tree's layout fails here first.
        /// </summary>
        private static ConnectionSubTypeVM Node(ConnectionTypeDialogViewModel vm, ConnectionSubType subType) =>
            vm.Categories.SelectMany(x => x.ConnectionTypeVM).SelectMany(x => x.ConnectionSubTypesVM).Single(x => x.ConnectionSubType == subType);

        /// <summary>
        /// As a check box in the tree: it flips IsChecked, then runs the command with its node.
        /// </summary>
        private static void Click(ConnectionTypeDialogViewModel vm, ConnectionSubType subType)
        {
            var node = Node(vm, subType);
            // The flip comes before the command, as a check-box binding would set it, so the
            // command sees the node's new state.
            node.IsChecked = !node.IsChecked;
            vm.CheckBoxClickCommand.Execute(node);
        }

        [Fact]
        public void CheckedHazardousSubtypeIsStoredOnBothElements()
        {
            var model = new TestModel();
            // The two unit boxes share the face x = 1 and give real element ids for the pair of
            // ElementInfo values.
            var a = model.AddBox(0, 0, 0, 1, 1, 1);
            var b = model.AddBox(1, 0, 0, 2, 1, 1);
            // Unspecified means no stored type, and the last argument is false, so the assertion
            // below expects the create texts.
            var vm = new ConnectionTypeDialogViewModel(new ElementInfo { ElementId = a.Id.IntegerValue }, new ElementInfo { ElementId = b.Id.IntegerValue }, ConnectionSubType.Unspecified, false);
            Assert.Equal(("Connect elements", "Connect elements"), (vm.WindowTitle, vm.ActionButtonContent));
            // Nothing is checked yet, so the action command is disabled.
            Assert.False(vm.ButtonUpdateClickCommand.CanExecute(null));

            // A second tick moves the check: one subtype stays checked.
            Click(vm, ConnectionSubType.Class_5);
            Click(vm, ConnectionSubType.Class_3);
            // The flag is set after the tick, and the value stored below reflects both.
            vm.IsHazardousConnection = true;
            Assert.False(Node(vm, ConnectionSubType.Class_5).IsChecked);
            Assert.True(vm.ButtonUpdateClickCommand.CanExecute(null));
            vm.ButtonUpdateClickCommand.Execute(null);
            Assert.True(vm.DialogResult);

            // DeleteConnection is still false, so the helper writes CheckedSubType to both
            // elements; 253 is what is stored for Class_3 with the hazardous flag, read from a's
            // map under b's id and from b's map under a's id.
            ConnectionTypeHelper.UpdateConnectionBetweenElements(a, b, vm.DeleteConnection, vm.CheckedSubType);
            var storage = new ElementExStorage();
            Assert.Equal(253, storage.GetAllConnectionsOnElement(a)[b.Id.IntegerValue]);
            Assert.Equal(253, storage.GetAllConnectionsOnElement(b)[a.Id.IntegerValue]);
        }

        [Fact]
        public void TypedConnectionOpensAsEditOfItsTwinAndOnlyDeleteIsLeftWhenUnticked()
        {
            // A stored type counts as an existing connection even outside the edit mode.
            var vm = new ConnectionTypeDialogViewModel(new ElementInfo(), new ElementInfo(), ConnectionSubType.Class_8_Hazardous, false);
            Assert.Equal(("Edit connection between elements", "Update connection"), (vm.WindowTitle, vm.ActionButtonContent));
            // The hazardous subtype opens as its plain twin Class_8, ticked, with the hazardous
            // flag on, and only the Vertical type node is expanded.
            Assert.True(vm.IsHazardousConnection && Node(vm, ConnectionSubType.Class_8).IsChecked);
            Assert.Equal(ConnectionType.Vertical, vm.Categories.SelectMany(x => x.ConnectionTypeVM).Single(x => x.IsNodeExpanded).ConnectionType);
            Assert.Equal(ConnectionSubType.Class_8_Hazardous, vm.CheckedSubType);
            // Clearing the flag moves CheckedSubType to the plain twin and leaves the tick in
            // place.
            vm.IsHazardousConnection = false;
            Assert.Equal(ConnectionSubType.Class_8, vm.CheckedSubType);

            // Unticking the only checked node leaves Unchecked and disables the command until
            // DeleteConnection is set, which also swaps the button text; clearing it brings back
            // Update connection.
            Click(vm, ConnectionSubType.Class_8);
            Assert.Equal(ConnectionSubType.Unchecked, vm.CheckedSubType);
            Assert.False(vm.ButtonUpdateClickCommand.CanExecute(null));
            vm.DeleteConnection = true;
            Assert.Equal("Delete connection", vm.ActionButtonContent);
            Assert.True(vm.ButtonUpdateClickCommand.CanExecute(null));
            vm.DeleteConnection = false;
            Assert.Equal("Update connection", vm.ActionButtonContent);
        }
    }
}
