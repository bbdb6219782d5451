/*
 * Works with the type elements behind model elements: it reduces a list of elements to their
 * distinct types and writes a material string into the RBIM material parameter of each given type.
 */
using Autodesk.Revit.DB;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using System.Collections.Generic;

namespace ReversibleBIMModule.Helpers
{
    internal class MaterialTypeHelper
    {
        /// <summary>
        /// Aggregates types of elements and just returns one for each unique type.
        /// </summary>
        internal static List<Element> GetUniqueTypes(RevitModelData revitModelData, ICollection<Element> elements)
        {
            // Keyed by type id, so many instances of one type give a single entry; elements with
            // no type are skipped.
            Dictionary<ElementId, Element> uniqueTypes = new Dictionary<ElementId, Element>();
            foreach (var element in elements)
            {
                if (element.GetTypeId() == ElementId.InvalidElementId)
                {
                    continue;
                }
                if (!uniqueTypes.ContainsKey(element.GetTypeId()))
                {
                    // The type element is fetched only the first time its id appears.
                    var elementType = revitModelData.RvtDocument.GetElement(element.GetTypeId());
                    uniqueTypes.Add(elementType.Id, elementType);
                }
            }

            return new List<Element>(uniqueTypes.Values);
        }

        /// <summary>
        /// All types change in one transaction. A type without the material parameter is skipped.
        /// </summary>
        internal static void SetMaterials(RevitModelData revitModelData, string material, ICollection<Element> types)
        {
            using (Transaction transaction = new Transaction(revitModelData.RvtDocument, "RBIM-SetMaterial"))
            {
                transaction.Start();
                foreach (var type in types)
                {
                    // Each type gets its own subtransaction inside the outer transaction, and its
                    // parameter is found by the RBIM material GUID from GlobalSettings.
                    using (var subTransaction = new SubTransaction(revitModelData.RvtDocument))
                    {
                        subTransaction.Start();
                        type.get_Parameter(RbmCommon.GlobalSettings.RbimMaterialParameterGuid)?.Set(material);
                        subTransaction.Commit();
                    }
                }
                transaction.Commit();
            }
        }
    }
}
