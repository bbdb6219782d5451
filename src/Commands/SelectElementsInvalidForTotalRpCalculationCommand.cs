/*
 * Checks whether total RP can be calculated. When the counts of connected elements and elements in
 * assembly differ, it selects the offending elements in Revit; otherwise it only shows a
 * confirmation message. Both branches return Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class SelectElementsInvalidForTotalRpCalculationCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            if (!CommonRevitAPIMethods.IsEqualNumberOfConnectedAndElementsInAssembly(revitModelData))
            {
                CommonRevitAPIMethods.SelectElementsInvalidForTotalRPCalculation(revitModelData);
                return Result.Succeeded;
            } 
            else
            {
                MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "Total RP can be calculated!");
                return Result.Succeeded;
            }
        }

    }
}
