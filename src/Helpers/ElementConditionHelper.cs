/*
 * Writes one condition string into the condition parameter of each given element inside a single
 * Revit transaction. It returns true only when that transaction commits.
 */
using Autodesk.Revit.DB;
using RbmCommon;
using System.Collections.Generic;

namespace ReversibleBIMModule.Helpers
{
    class ElementConditionHelper
    {
        ///<summary>Update condition value of elements in given list</summary>
        internal static bool UpdateElementCondition(RevitModelData revitModelData,
                                                    string condition,
                                                    List<Element> elements)
        {
            using (Transaction trans = new Transaction(revitModelData.RvtDocument, "RBIM-SetCondition"))
            {
                trans.Start();
                foreach (Element element in elements)
                {
                    // At the first element without the parameter, that element is selected and a
                    // warning is shown so the user can find it. The rollback also undoes values
                    // already written to earlier elements, and false is returned.
                    if (element.get_Parameter(GlobalSettings.RbimElementConditionParameterGuid) == null)
                    {
                        CommonRevitAPIMethods.SelectElements(revitModelData, new List<ElementId>() { element.Id });
                        MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Missing parameter!\nPlease, define parameter \n" +
                            "\"RBIM Element Condition\" first!\nElement without parameter is selected!");

                        trans.RollBack();
                        return false;
                    }
                    element.get_Parameter(GlobalSettings.RbimElementConditionParameterGuid).Set(condition);
                }
                // An empty list still starts and commits an empty transaction, so it returns true
                // if the commit succeeds.
                return trans.Commit() == TransactionStatus.Committed;
            }
        }
    }
}
