/*
 * Records, reads and removes typed connections between pairs of Revit elements in per-element
 * extensible storage, through one shared storage accessor. Each connection is stored on both
 * elements, keyed by the other element's integer id, with the connection sub-type as an int value.
 * The Update methods put a Revit transaction around the single-pair write methods, which need one.
 * UpdateConnection opens none itself, so it runs inside UpdateConnectionOnMultipleElements or
 * another open transaction.
 */
using Autodesk.Revit.DB;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using ReversibleBIMModule.Interfaces;
using System.Collections.Generic;

namespace ReversibleBIMModule.Helpers
{
    internal class ConnectionTypeHelper
    {
        /// <summary>
        /// Every read and write of connection maps in this class goes through this one accessor.
        /// </summary>
        private static IReversibileModuleStorage<ReversibileModuleExStorage> storage = new ElementExStorage();

        internal static bool ConnectTwoElements(Element element1, Element element2, RbmCommon.Models.ConnectionSubType connectionSubType)
        {
            // The enum is stored as its int value, so readers must cast the number back to
            // ConnectionSubType.
            var connectionAsInt = (int)connectionSubType;
            // store connection
            storage.InsertOrUpdateConnectionType(element1, element2.Id.IntegerValue, connectionAsInt);
            // Writing the reverse entry keeps the link symmetric: linking element 10 to 20 as type
            // 2 stores {20:2} on element 10 and {10:2} on element 20.
            storage.InsertOrUpdateConnectionType(element2, element1.Id.IntegerValue, connectionAsInt);
            return true;
        }

        internal static bool ElementsAreConnected(Element element1, Element element2)
        {
            return storage.ElementsAreConnected(element1, element2);
        }

        internal static int GetConnectionTypeBetweenElements(Element element1, Element element2)
        {
            // Only element1's map is read, and the indexed lookup expects element2's id to be a
            // key there.
            return storage.GetAllConnectionsOnElement(element1)[element2.Id.IntegerValue];
        }

        internal static void RemoveConnectionBetweenElements(Element element1, Element element2)
        {
            storage.RemoveConnectionBetweenElements(element1, element2);
        }

        /// <summary>
        /// Both ids are turned into elements through the document. Deleting returns
        /// DeleteConection; otherwise the new sub-type is written on both elements and returned.
        /// </summary>
        internal static RbmCommon.Models.ConnectionSubType UpdateConnection(RevitModelData revitModelData, int firstElementId, int secondElementId, bool deleteConnection, RbmCommon.Models.ConnectionSubType newConnectionBetweenElements)
        {
            RbmCommon.Models.ConnectionSubType currentConnection = RbmCommon.Models.ConnectionSubType.DeleteConection;
            var element1 = revitModelData.RvtDocument.GetElement(new ElementId(firstElementId));
            var element2 = revitModelData.RvtDocument.GetElement(new ElementId(secondElementId));
            if (deleteConnection)
            {
                RemoveConnectionBetweenElements(element1, element2);
            }
            else
            {
                ConnectTwoElements(element1, element2, newConnectionBetweenElements);
                currentConnection = newConnectionBetweenElements;
            }
            return currentConnection;
        }

        internal static RbmCommon.Models.ConnectionSubType UpdateConnectionOnMultipleElements(RevitModelData revitModelData, int firstElementId, List<int> elements, bool deleteConnection, RbmCommon.Models.ConnectionSubType newConnectionBetweenElements)
        {
            using (var transaction = new Transaction(revitModelData.RvtDocument))
            {
                // One transaction covers every pair, so a single commit stores the links from
                // firstElementId to each listed element.
                transaction.Start("RBM-ConnectionType");

                foreach (var elementId in elements)
                {
                    UpdateConnection(revitModelData, firstElementId, elementId, deleteConnection, newConnectionBetweenElements);
                }
                transaction.Commit();
            }

            // The result follows only from the request, not from what each pair held before.
            if (deleteConnection)
            {
                return RbmCommon.Models.ConnectionSubType.DeleteConection;
            }
            else
            {
                return newConnectionBetweenElements;
            }
        }

        internal static void UpdateConnectionBetweenElements(Element element1, Element element2, bool removeConnection, RbmCommon.Models.ConnectionSubType newConnectionBetweenElements)
        {
            // Opens its own transaction on element1's document, so it must not be called while
            // another transaction is open.
            using (var transaction = new Transaction(element1.Document))
            {
                transaction.Start("RBM-ConnectionType");
                if (removeConnection)
                {
                    RemoveConnectionBetweenElements(element1, element2);
                }
                else
                {
                    ConnectTwoElements(element1, element2, newConnectionBetweenElements);
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Each deleted id is removed from this element's map; no transaction is opened here.
        /// </summary>
        internal static void DeleteInvalidConnections(Element element, List<int> deletedElementIds)
        {
            foreach (var elemId in deletedElementIds)
            {
                storage.RemoveConnectionWithDeletedElement(element, elemId);
            }
        }
    }
}
