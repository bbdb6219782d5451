/*
 * Sets the disassembly typology parameter on a list of elements in one transaction. Depending on
 * the flag, it writes to every element or only to those whose value is null or empty. The first
 * element is checked by parameter name before the transaction starts. Inside it, each element is
 * checked by GUID, and a missing parameter selects that element, warns, rolls back all writes and
 * returns false.
 */
using Autodesk.Revit.DB;
using RbmCommon;
using ReversibleBIMModule;
using System.Collections.Generic;

namespace ReversibleBIMModule.Helpers
{
    class ElementDisassemblyTypologyHelper
    {
        ///<summary>Update type of disassembly value of elements in given list</summary>
        internal static bool UpdateDisassemblyTypology(RevitModelData revitModelData,
                                                      string disassemblyTypology,
                                                      bool applyToElementsWithEmptyValue,
                                                      List<Element> elements)
        {
            // Only elements[0] is checked here, and it is checked by name rather than GUID. The
            // list must therefore be non-empty, because indexing an empty List throws
            // ArgumentOutOfRangeException.
            if (elements[0].LookupParameter("RBIM Disassembly Typology") == null)
            {
                MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Missing parameter!\nPlease, define prameter\n" +
                    "\"RBIM Disassembly Typology\" first!");
                return false;
            }

            using (Transaction trans = new Transaction(revitModelData.RvtDocument, "RBIM-SetDisassemblyTypology"))
            {
                trans.Start();
                // When true, existing typologies are kept and only blank ones are filled. For
                // example, current values "A", "" and no value, with typology "B", end as "A",
                // "B", "B".
                if (applyToElementsWithEmptyValue)
                {
                    foreach (Element element in elements)
                    {
                        // The using block disposes this Parameter at the end of each pass. The
                        // write below fetches the parameter again by the same GUID.
                        using (Parameter parameter = element.get_Parameter(GlobalSettings.RbimDisassemblyTypologyParameterGuid))
                        {
                            if (parameter == null)
                            {
                                CommonRevitAPIMethods.SelectElements(revitModelData, new List<ElementId>() { element.Id });
                                MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Missing parameter!\nPlease, define prameter \n" +
                                    "\"RBIM Disassembly Typology\" first!\nElement without parameter is selected!");

                                // Rolling back here discards the blank values already filled for
                                // earlier elements in this loop.
                                trans.RollBack();
                                return false;
                            }
                            if (string.IsNullOrEmpty(parameter.AsString()))
                            {
                                element.get_Parameter(GlobalSettings.RbimDisassemblyTypologyParameterGuid).Set(disassemblyTypology);
                            }
                        }
                    }
                }
                else
                {
                    // Overwrites every element's value whether or not it already has one; an element
                    // lacking the parameter rolls back as above.
                    foreach (Element element in elements)
                    {
                        if (element.get_Parameter(GlobalSettings.RbimDisassemblyTypologyParameterGuid) == null)
                        {
                            CommonRevitAPIMethods.SelectElements(revitModelData, new List<ElementId>() { element.Id });
                            MessageHelper.ShowWarning(revitModelData.RevitWindowHandle, "Missing parameter!\nPlease, define prameter \n" +
                                "\"RBIM Disassembly Typology\" first!\nElement without parameter is selected!");

                            trans.RollBack();
                            return false;
                        }
                        element.get_Parameter(GlobalSettings.RbimDisassemblyTypologyParameterGuid).Set(disassemblyTypology);
                    }
                }
                // Reaching the commit means every element had the parameter. The result reports
                // only whether Revit accepted the transaction.
                return trans.Commit() == TransactionStatus.Committed;
            }
        }
    }
}
