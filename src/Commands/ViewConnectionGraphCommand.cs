/*
 * Shows a connection graph for the whole model or for the selected elements only. With no
 * selection, every exportable connection in the model is gathered. With a selection, the elements
 * are first filtered to those carrying the ReversibileModuleExStorage schema; then only their
 * one-level-deep connections are gathered and the level of each connection is shown. An empty
 * result at either stage ends the command with an information message instead of the graph.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RbmCommon.Models;
using RbmDataExporter.Handlers;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using System.Collections.Generic;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    class ViewConnectionGraphCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            bool showLevelOfEachConnection = false;
            List<ExportConnectionData> exportConnectionDatas = new List<ExportConnectionData>();

            List<ElementId> selectedElementIds = CommonRevitAPIMethods.GetSelectedElementIds(revitModelData);
            if (selectedElementIds.Count == 0)
            {
                exportConnectionDatas = CommonRevitAPIMethods.GetConnectionsForExport(revitModelData);
            }
            else
            {
                // Example: selecting four elements of which one has the schema leaves a list of
                // one, so only that element goes to GetOneLevelDeepConnectionsForExport. If none
                // of them has the schema, the command stops below.
                selectedElementIds = CommonRevitAPIMethods.FilterElementsBySchemaGuid(revitModelData, selectedElementIds, ReversibleBIMModule.Helpers.ExtensibleStorage.ReversibileModuleExStorage.ExDataGuid);
                if (selectedElementIds.Count == 0)
                {
                    MessageHelper.ShowInformation(
                            revitModelData.RevitWindowHandle,
                            "No connections!\nSelected elements don't have RBIM data.\nPlease run calculate number of connections first.");
                    return Result.Succeeded;
                }

                exportConnectionDatas = CommonRevitAPIMethods.GetOneLevelDeepConnectionsForExport(revitModelData, selectedElementIds);
                showLevelOfEachConnection = true;
            }

            if (exportConnectionDatas.Count == 0)
            {
                MessageHelper.ShowInformation(
                            revitModelData.RevitWindowHandle,
                            "No connections!\nElements in model don't have RBIM data.\nPlease run calculate number of connections first.");
                return Result.Succeeded;
            }

            ExportGraphHandler.ShowGraph(exportConnectionDatas, showLevelOfEachConnection, revitModelData.RevitWindowHandle);

            return Result.Succeeded;
        }

    }
}
