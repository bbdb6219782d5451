using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReversibleBIMModule.Interfaces
{
    /// <summary>
    /// Per-element connection store where each key is a connected element's integer id and each
    /// value is its connection type. T is whatever object the implementation hands back after each
    /// write.
    /// </summary>
    internal interface IReversibileModuleStorage<T>
    {
        /// <summary>
        /// Creates an Extensible Storage object on the <seealso cref="Element"/> with its connections,
        /// and then saves it in the Document's Extensible Storage.
        /// <br/>
        /// If an existing ExtensibleStorage object exist, it will overwrite it, by deleting the existing one and creating a new one in its place.
        /// </summary>
        /// <param name="element">Element onto which an Extensible Storage should be written</param>
        /// <param name="connections">The connections to write in the ExtensibleStorage object</param>
        /// <returns>Returns an instance of <see cref="T" /> of the created extensibleStorage</returns>
        T CreateOrOverwriteExtensibleStorage(Element element, Dictionary<int, int> connections);

        /// <summary>
        /// Creates an Extensible Storage object on the <seealso cref="Element"/> with its connections,
        /// and then saves it in the Document's Extensible Storage.
        /// <br/>
        /// If an existing connection exists, it will take the higher value between the provided one and the existent one.
        /// </summary>
        /// <param name="element">Element onto which an Extensible Storage should be written</param>
        /// <param name="connections">The connections to write in the ExtensibleStorage object</param>
        /// <returns>Returns an instance of <see cref="T" /> of the created extensibleStorage</returns>
        T CreateOrUpdateExtensibleStorage(Element element, Dictionary<int, int> connections);

        /// <summary>
        /// Get existing extensible storage on an <see cref="Element"/>, or create a new one if it does not exist.
        /// <br/>
        /// </summary>
        /// <param name="element">Element onto which an Extensible Storage should exist</param>
        /// <param name="isReadonly">Whether the extensibleStorage object should be kept in a Read-Only state</param>
        /// <returns>Returns an instance of <see cref="T" /> of the extensibleStorage</returns>
        T GetOrCreateExtensibleStorageOnElement(Element element, bool isReadonly);

        /// <summary>
        /// Adds a connection a <see cref="Element"/> with its type of connection, and then saves it in the Document's Extensible Storage.
        /// </summary>
        /// <param name="element">Element onto which an Extensible Storage should be written</param>
        /// <param name="elementId">The connected element (<see cref="ElementId.IntegerValue"/>)</param>
        /// <param name="connectionType">The connection type (Crosse Section Id/0 to 23)</param>
        /// <returns>Returns an instance of <see cref="T" /></returns>
        T AddConnectionType(Element element, int elementId, int connectionType);

        /// <summary>
        /// Inserts or updates the connection type a <see cref="Element"/> with its type of connection, and then saves it in the Document's Extensible Storage.
        /// <br/>
        /// </summary>
        /// <param name="element">Element onto which an Extensible Storage should be written</param>
        /// <param name="elementId">The connected element (<see cref="ElementId.IntegerValue"/>)</param>
        /// <param name="connectionType">The connection type (Crosse Section Id/0 to 23)</param>
        /// <returns>Returns an instance of <see cref="T" /> of the extensibleStorage</returns>
        T InsertOrUpdateConnectionType(Element element, int elementId, int connectionType);

        /// <summary>
        /// Overwrites the entire connections to an Extensible Storage on an <see cref="Element" />
        /// </summary>
        /// <param name="element">Element onto which an Extensible Storage should be written</param>
        /// <param name="connections">connections to save to the Storage</param>
        T OverwriteConnections(Element element, Dictionary<int, int> connections);

        /// <summary>
        /// Gets all connections on an existing ExtensibleStorage on an <see cref="Element" /> 
        /// <br/>
        /// </summary>
        /// <param name="element">Element onto which the ExtensibleStorage exists</param>
        /// <returns>Returns a <see cref="Dictionary{T, T}" /> where Key (int) = ElementId, Value (int) = Connection Type</returns>
        Dictionary<int, int> GetAllConnectionsOnElement(Element element);

        /// <summary>
        /// Gets all existing type of connections that are saved on an <see cref="Element" /> 
        /// </summary>
        /// <param name="element">Element onto which the ExtensibleStorage exists</param>
        /// <returns>Returns a <see cref="Dictionary{T, T}" /> where Key (int) = ElementId, Value (int) = Connection Type</returns>
        Dictionary<int, int> GetExistingConnectionsOnElement(Element element);

        /// <summary>
        /// Gets the number of existing connections on an <see cref="Element" /> 
        /// </summary>
        /// <param name="element">Element onto which the ExtensibleStorage exists</param>
        /// <returns>Returns an integer, zero = no connections</returns>
        int GetNumberOfExistingConnectionsOnElement(Element element);

        /// <summary>
        /// Verifies whether the passed in elements are connected
        /// </summary>
        /// <param name="element1">First element (can be either the parent or child)</param>
        /// <param name="element2">Second element (can be either the parent or child)</param>
        /// <returns><see cref="True"/> = Elements are connected, <see cref="False"/> = Not connected</returns>
        bool ElementsAreConnected(Element element1, Element element2);

        /// <summary>
        /// Removes the connection (Extensible Storage data) between two elements
        /// </summary>
        /// <param name="element1">First element</param>
        /// <param name="element2">Second element</param>
        /// <returns><see cref="True"/> = Connection removed, <see cref="False"/> = Connection not removed</returns>
        bool RemoveConnectionBetweenElements(Element element1, Element element2);

        /// <summary>
        /// Removes the ExtensibleStorage element's connection with an other element that is being removed.
        /// </summary>
        /// <param name="element">First element</param>
        /// <param name="otherElementId">Second element's id</param>
        /// <returns><see cref="True"/> = Element removed from ExtensibleStorage, <see cref="False"/> = Element not removed from ExtensibleStorage</returns>
        bool RemoveConnectionWithDeletedElement(Element element, int otherElementId);

        /// <summary>
        /// Gets all the elements with Extensible Storage data of the corresponding schema on them
        /// </summary>
        /// <param name="revitModelData"><see cref="RevitModelData"/> used for obtaining schemas</param>
        /// <param name="otherSchema">other <see cref="Schema"/> other than this module's</param>
        /// <returns>Returns a list of <see cref="ElementId"/> that contain Extensible Storage data on them</returns>
        List<ElementId> GetElementsWithSchema(RevitModelData revitModelData, Schema otherSchema = null);
    }
}
