/*
 * Opens the transformation capacity dialog with two tab view models and pre-fills the dimension
 * tab with values measured from the model. TransformationCapacityHelper supplies the
 * floor-to-floor height and the distance to the communication core; the position tab starts with
 * its defaults. Every outcome of the dialog returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;
using ReversibleBIMModule.UI.ViewModels.TransformationCapacity;
using System.Windows;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class TransformationCapacityCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            PositionTabViewModel positionTabViewModel = new PositionTabViewModel();
            DimensionTabViewModel dimensionTabViewModel = new DimensionTabViewModel();

            // Both measurements are taken before the dialog is created, so the tab shows them as
            // soon as it opens.
            dimensionTabViewModel.FloorToFloorHeightR13 = TransformationCapacityHelper.GetLevelHeight(revitModelData);
            dimensionTabViewModel.DistanceToCommunicationCoreR6 = TransformationCapacityHelper.GetLongestPathOfTravel(revitModelData);

            using (TransformationCapacityDialog transformationCapacityDialog = new TransformationCapacityDialog(new TransformationCapacityViewModel(positionTabViewModel, dimensionTabViewModel)))
            {
                RbmCommon.Helpers.WindowInteropHandler.SetOwnerOfWpfWindow(transformationCapacityDialog, revitModelData.RevitWindowHandle);
                bool? dialogResult = transformationCapacityDialog.ShowDialog();
                if (dialogResult == false)
                {
                    return Result.Succeeded;
                }    
            }

            return Result.Succeeded;
        }

    }
}
