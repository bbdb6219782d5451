/*
 * Writes one product type string into the product parameter of each given element within a single
 * transaction, and returns whether it committed.
 */
using Autodesk.Revit.DB;
using RbmCommon;
using System.Collections.Generic;

namespace ReversibleBIMModule.Helpers
{
    class ElementProductTypeHelper
    {
        ///<summary>Update product type value of elements in given list</summary>
        internal static bool UpdateElementProductType(RevitModelData revitModelData,
                                                      string productType,
                                                      List<Element> elements)
        {
            using (Transaction trans = new Transaction(revitModelData.RvtDocument, "RBIM-ProductType"))
            {
                trans.Start();
                foreach (Element element in elements)
                {
                    // No null check is made here, so every element must carry this parameter,
                    // because the result goes straight to Set. An empty list commits an empty
                    // transaction.
                    Parameter parameter = element.get_Parameter(GlobalSettings.RbimProductParameterGuid);
                    parameter.Set(productType);
                }
                return trans.Commit() == TransactionStatus.Committed;
            }
        }
    }
}
