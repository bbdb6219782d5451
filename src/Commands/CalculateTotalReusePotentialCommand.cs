/*
 * Computes each element's total reversible-reuse potential and stores it in the element's RBIM
 * total RP parameter. It first checks that every element has connections and an assembly sequence,
 * warning and selecting the invalid ones otherwise. Load-bearing types and the following and
 * previous connection maps are gathered once and handed to ReusePotentialIndicatorHelper. All
 * indicators are calculated in memory before any transaction opens. The scores are then written in
 * a single transaction, with one subtransaction per element.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RbmCommon;
using RbmCommon.Helpers;
using RbmCommon.Models;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Interfaces;
using ReversibleBIMModule.UI.Dialogs;
using ReversibleBIMModule.UI.ViewModels;
using Element = Autodesk.Revit.DB.Element;

namespace ReversibleBIMModule.Commands
{
    [Transaction(TransactionMode.Manual)]
    internal class CalculateTotalReusePotentialCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand)
        {
            if (!CommonRevitAPIMethods.IsEqualNumberOfConnectedAndElementsInAssembly(revitModelData))
            {
                MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Some smart message that will tell user that he needs to define all connections and to create assembly sequence for all elements");
                CommonRevitAPIMethods.SelectElementsInvalidForTotalRPCalculation(revitModelData);
                return Result.Succeeded;
            }

            Dictionary<int, ReusePotentialElement> reusePotentialElements = ReusePotentialAnalyzerHelper.GetAllReusePotentialElements(revitModelData);
            if (reusePotentialElements == null)
                return Result.Succeeded;

            // The dictionary is passed by ref, so this call can change or reassign it. It runs
            // before the indicator loop for that reason.
            Dictionary<int, string> loadBearingTypes = CommonRevitAPIMethods.GetLoadbearingTypes(revitModelData, ref reusePotentialElements);
            var futureConnections = ReusePotentialAnalyzerHelper.GetFollowingElementsConnections(revitModelData);
            var previousConnections = ReusePotentialAnalyzerHelper.GetPreviousElementsConnections(revitModelData);
            // The helper is built once and shared by every element's calculation, so the lookups
            // are not repeated per element.
            ReusePotentialIndicatorHelper reusePotentialIndicatorHelper = new ReusePotentialIndicatorHelper(revitModelData, loadBearingTypes, futureConnections, previousConnections);

            //for each element
            foreach (var reusePotentialElement in reusePotentialElements)
            {
                ReusePotentialElement element = reusePotentialElement.Value;
                // A ref argument needs a variable, and a foreach iteration value can't be passed
                // by ref, hence the local copy. The whole dictionary is passed too, so one
                // element's calculation can read the others.
                reusePotentialIndicatorHelper.CalculateReuseIndicators(ref reusePotentialElements, ref element,
                    revitModelData.ProjectBuiltDate);
            }

            using (Transaction transaction = new Transaction(revitModelData.RvtDocument, "RBIM-StoreTotalRP"))
            {
                transaction.Start();


                foreach (var recal in reusePotentialElements)
                {
                    using (Element element = revitModelData.RvtDocument.GetElement(new ElementId(recal.Key)))
                    {
                        try
                        {
                            using (var subTransaction = new SubTransaction(revitModelData.RvtDocument))
                            {
                                subTransaction.Start();
                                // get_Parameter returns null when the element lacks the shared
                                // parameter, so Set then throws and control moves to the catch
                                // below.
                                element.get_Parameter(GlobalSettings.RbimTotalRpParameterGuid)
                                    .Set(recal.Value.ReusePotentialIndicator.TotalRPScore);
                                subTransaction.Commit();
                            }
                        }
                        catch (Exception)
                        {
                            // The message shows the score and element id of the failed write.
                            // Rethrowing leaves the outer transaction uncommitted, so every score
                            // already written is rolled back.
                            MessageHelper.ShowError(revitModelData.RevitWindowHandle,
                                $"{recal.Value.ReusePotentialIndicator.TotalRPScore}\n{element.Id.IntegerValue}");
                            throw;
                        }
                    }
                }
                transaction.Commit();
            }
            MessageHelper.ShowInformation(revitModelData.RevitWindowHandle, "RBIM Total Reversible-Reuse Potential calculated!");
            return Result.Succeeded;
        }
    }
}
