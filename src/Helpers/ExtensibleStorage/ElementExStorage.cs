/*
 * Keeps, on each Revit element, a map from another element's integer id to a connection type cast
 * from ConnectionSubType. All reads and writes go through ReversibileModuleExStorage: a read-only
 * instance is opened to read the map, and Update or a non-read-only constructor writes it back.
 * Disconnecting two elements does not delete their entries; it marks them Removed. Later merges
 * keep that Removed mark even if a new request arrives for the same id. Only
 * RemoveConnectionWithDeletedElement drops a key outright, for partners that no longer exist in
 * the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RbmCommon.Models;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ReversibleBIMModule.Helpers.ExtensibleStorage
{
    class ElementExStorage : Interfaces.IReversibileModuleStorage<ReversibileModuleExStorage>
    {
        #region Extensible storage interface methods

        public ReversibileModuleExStorage AddConnectionType(Element element, int elementId, int connectionType)
        {
            // Opened writable and then modified. Dictionary.Add throws if elementId is already
            // mapped, so InsertOrUpdateConnectionType is the variant that tolerates an existing
            // entry.
            var existing = new ReversibileModuleExStorage(element, false);
            existing.ElementConnectionTypeMap.Add(elementId, connectionType);

            return ReversibileModuleExStorage.Update(element, existing.ElementConnectionTypeMap);
        }

        public ReversibileModuleExStorage GetOrCreateExtensibleStorageOnElement(Element element, bool isReadonly)
        {
            return new ReversibileModuleExStorage(element, isReadonly);
        }

        public Dictionary<int, int> GetAllConnectionsOnElement(Element element)
        {
            var existing = new ReversibileModuleExStorage(element, true);
            // Returns every entry, including those marked Removed; GetExistingConnectionsOnElement
            // is the filtered view.
            return existing.ElementConnectionTypeMap;
        }

        public Dictionary<int, int> GetExistingConnectionsOnElement(Element element)
        {
            var existing = new ReversibileModuleExStorage(element, true);
            var existingConnections = new Dictionary<int, int>();
            foreach (var connection in existing.ElementConnectionTypeMap)
            {
                // Entries marked Removed are skipped, so the result holds only live connections.
                // Example: {5: Removed, 8: some other type} yields {8: that type}.
                if (connection.Value != (int)ConnectionSubType.Removed)
                {
                    existingConnections.Add(connection.Key, connection.Value);
                }
            }

            return existingConnections;
        }

        public int GetNumberOfExistingConnectionsOnElement(Element element)
        {
            var existing = new ReversibileModuleExStorage(element, true);
            return existing.NumberOfExistingConnections;
        }

        public ReversibileModuleExStorage OverwriteConnections(Element element, Dictionary<int, int> connections)
        {
            return ReversibileModuleExStorage.Update(element, connections);
        }

        public ReversibileModuleExStorage InsertOrUpdateConnectionType(Element element, int elementId, int connectionType)
        {
            // Three cases for a map {12: 3}: calling with (12, 3) writes nothing and returns a
            // fresh read-only view; (12, 5) replaces the value; (40, 1) adds a new key. Only the
            // last two reach OverwriteConnections.
            var existing = new ReversibileModuleExStorage(element, false);

            if (existing.ElementConnectionTypeMap.ContainsKey(elementId))
            {
                if (existing.ElementConnectionTypeMap[elementId] == connectionType)
                {
                    return new ReversibileModuleExStorage(element, true);
                }

                existing.ElementConnectionTypeMap[elementId] = connectionType;
            }
            else
            {
                existing.ElementConnectionTypeMap.Add(elementId, connectionType);
            }

            return OverwriteConnections(element, existing.ElementConnectionTypeMap);
        }

        public bool ElementsAreConnected(Element element1, Element element2)
        {
            var existing = new ReversibileModuleExStorage(element1, true);
            // Only element1's map is consulted. An entry recorded solely on element2 is not seen
            // here.
            if (existing.ElementConnectionTypeMap == null)
            {
                return false;
            }

            // A removed connection no longer connects the two elements.
            return existing.ElementConnectionTypeMap.TryGetValue(element2.Id.IntegerValue, out int connectionType) && connectionType != (int)ConnectionSubType.Removed;
        }

        public bool RemoveConnectionBetweenElements(Element elementA, Element elementB)
        {
            ReversibileModuleExStorage  connectionsA = new ReversibileModuleExStorage(elementA, true);
            ReversibileModuleExStorage connectionsB = new ReversibileModuleExStorage(elementB, true);

            // Both elements must already carry valid storage. Otherwise nothing is written and
            // false is returned.
            if (!connectionsA.IsValid || !connectionsB.IsValid)
            {
                return false;
            }

            // If neither side references the other, there is nothing to mark, so the call succeeds
            // without writing.
            if (!connectionsA.ElementConnectionTypeMap.ContainsKey(elementB.Id.IntegerValue)
                && !connectionsB.ElementConnectionTypeMap.ContainsKey(elementA.Id.IntegerValue))
            {
                return true;
            }

            // The indexer adds a missing key, so an entry that existed on only one side becomes a
            // Removed mark on both sides. Both maps are then written back.
            connectionsA.ElementConnectionTypeMap[elementB.Id.IntegerValue] = (int)ConnectionSubType.Removed;
            connectionsB.ElementConnectionTypeMap[elementA.Id.IntegerValue] = (int)ConnectionSubType.Removed;

            OverwriteConnections(elementA, connectionsA.ElementConnectionTypeMap);
            OverwriteConnections(elementB, connectionsB.ElementConnectionTypeMap);

            return true;
        }

        public List<ElementId> GetElementsWithSchema(RevitModelData revitModelData, Schema otherSchema = null)
        {
            return ReversibileModuleExStorage.GetElementsWithSchema(revitModelData.RvtDocument, otherSchema);
        }
        #endregion

        /// <summary>
        /// Methods deals with removing connections on deleted elements. Updates existing.
        /// Creates instance of Extensible Storage if null.
        /// Finds uncommon requests in order to update storage. Current storage has priority.
        /// </summary>
        public ReversibileModuleExStorage CreateOrUpdateExtensibleStorage(Element element, Dictionary<int, int> newConnections)
        {
            Entity entityConnections = element.GetEntity(ReversibileModuleExStorage.ExDataSchema);
            // An element without valid storage gets the new map as is. No merge rules apply
            // because there is no current storage to give priority to.
            if (entityConnections == null || !entityConnections.IsValid())
            {
                return new ReversibileModuleExStorage(element, false, newConnections);
            }

            return UpdateConnections(element, newConnections);
        }

        public ReversibileModuleExStorage CreateOrOverwriteExtensibleStorage(Element element, Dictionary<int, int> connections)
        {
            // Unlike CreateOrUpdateExtensibleStorage, an existing map is replaced wholesale by
            // connections, with no merge.
            Entity entityConnections = element.GetEntity(ReversibileModuleExStorage.ExDataSchema);
            if (entityConnections == null || !entityConnections.IsValid())
            {
                return new ReversibileModuleExStorage(element, false, connections);
            }

            return OverwriteConnections(element, connections);
        }

        /// <summary>
        /// Updates connections with storage logic
        /// </summary>
        /// <param name="element"></param>
        /// <param name="newConnections"></param>
        /// <returns></returns>
        public ReversibileModuleExStorage UpdateConnections(Element element, Dictionary<int, int> newConnections)
        {
            ReversibileModuleExStorage existingStorage = new ReversibileModuleExStorage(element, true);
            Dictionary<int, int> oldConnections = existingStorage.ElementConnectionTypeMap;

            // MergeConnections removes keys from newConnections as it goes, so the caller's
            // dictionary is changed by this call.
            Dictionary<int, int> connections = MergeConnections(oldConnections, newConnections);

            // The merged map is written only when it differs from the stored one in size or in any
            // key/value pair. An identical result returns the already-read storage and skips the
            // write.
            if (connections.Count == oldConnections.Count && connections.All(x => oldConnections.TryGetValue(x.Key, out int value) && value == x.Value))   // Nothing changed
            {
                return existingStorage;
            }

            return ReversibileModuleExStorage.Update(element, connections);
        }

        private Dictionary<int, int> MergeConnections(Dictionary<int, int> oldConnections, Dictionary<int, int> newConnections)
        {
            Dictionary<int, int> connections = new Dictionary<int, int>();

            // With no stored connections, the caller's dictionary itself is returned, not a copy.
            if (oldConnections.Count == 0)
            {
                return newConnections;
            }

            foreach (var connection in oldConnections)
            {
                // Merge rules per stored entry: Removed stays Removed even if requested again;
                // Existing survives only if the new request also lists that id; any other type
                // keeps its stored value over the requested one. Example: old {5: Removed, 7:
                // Existing, 9: X}, new {5: Y, 9: Z, 11: W} gives {5: Removed, 9: X, 11: W}, and 7
                // is dropped.
                switch ((ConnectionSubType)connection.Value)
                {
                    case ConnectionSubType.Removed:
                        connections.Add(connection.Key, connection.Value);
                        break;
                    case ConnectionSubType.Existing:
                        if (newConnections.ContainsKey(connection.Key))
                        {
                            connections.Add(connection.Key, connection.Value);
                        }
                        break;
                    default:
                        connections.Add(connection.Key, connection.Value);
                        break;
                }

                // Every stored key, kept or dropped, is removed from the request. Only ids absent
                // from storage reach the loop below, so its Add cannot hit a duplicate key.
                newConnections.Remove(connection.Key);   // Not common requests remain to bi added
            }

            foreach (var newConnection in newConnections)   // Visualized but not existing in old connections
            {
                connections.Add(newConnection.Key, newConnection.Value);
            }

            return connections;
        }

        /// <summary>
        /// Methods called on ElementId of deleted elements. Updates existing.
        /// </summary>
        public bool RemoveConnectionWithDeletedElement(Element element, int otherElementId)
        {
            var existing = new ReversibileModuleExStorage(element, true);
            // Always returns true. Storage is written only when the deleted element's id was
            // present, and then the key is removed rather than marked Removed.
            if (!existing.ElementConnectionTypeMap.ContainsKey(otherElementId))
            {
                return true;
            }

            existing.ElementConnectionTypeMap.Remove(otherElementId);
            OverwriteConnections(element, existing.ElementConnectionTypeMap);

            return true;
        }
    }
}
