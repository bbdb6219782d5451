using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections.Generic;

namespace ReversibleBIMModule.Interfaces
{
    /// <summary>
    /// Stores an element's place in an assembly sequence as links to its previous and next
    /// elements, which makes the sequence a doubly linked chain spread across elements. Writing one
    /// element's links does not update its neighbours, so callers must keep both sides consistent.
    /// </summary>
    internal interface IAssemblyStorage<T>
    {
        /// <summary>
        /// Creates an Extensible Storage object on the <seealso cref="Element"/> with its place in the assembly sequence.
        /// </summary>
        /// <param name="element">Element onto which an Extensible Storage should be written</param>
        /// <param name="previous">The previous element in the sequence</param>
        /// <param name="next">The next element in the sequence</param>
        /// <param name="inGroup">Whether the element belongs to a group</param>
        /// <param name="groupId">The id of the group</param>
        /// <returns>Returns an instance of <see cref="T" /> of the created extensibleStorage</returns>
        T CreateOrOverwriteExtensibleStorage(Element element, int previous, int next, bool inGroup, int groupId);

        /// <summary>
        /// Get existing extensible storage on an <see cref="Element"/>, or create a new one if it does not exist.
        /// </summary>
        /// <param name="element">Element onto which an Extensible Storage should exist</param>
        /// <param name="isReadonly">Whether the extensibleStorage object should be kept in a Read-Only state</param>
        /// <returns>Returns an instance of <see cref="T" /> of the extensibleStorage</returns>
        T GetOrCreateExtensibleStorageOnElement(Element element, bool isReadonly = true);

        /// <summary>
        /// Overwrites the sequence data of an Extensible Storage on an <see cref="Element" />
        /// </summary>
        /// <param name="element">Element onto which an Extensible Storage should be written</param>
        /// <param name="previous">The previous element in the sequence</param>
        /// <param name="next">The next element in the sequence</param>
        /// <param name="inGroup">Whether the element belongs to a group</param>
        /// <param name="groupId">The id of the group</param>
        /// <returns>Returns an instance of <see cref="T" /> of the extensibleStorage</returns>
        T OverwriteElementSequence(Element element, int previous, int next, bool inGroup, int groupId);

        /// <summary>
        /// Gets all the elements with Extensible Storage data of the corresponding schema on them
        /// </summary>
        /// <param name="revitModelData"><see cref="RevitModelData"/> used for obtaining schemas</param>
        /// <param name="otherSchema">other <see cref="Schema"/> other than this module's</param>
        /// <returns>Returns a list of <see cref="ElementId"/> that contain Extensible Storage data on them</returns>
        List<ElementId> GetElementsWithSchema(RevitModelData revitModelData, Schema otherSchema = null);

        /// <summary>
        /// Gets the number of elements with Extensible Storage data of the corresponding schema on them
        /// </summary>
        /// <param name="revitModelData"><see cref="RevitModelData"/> used for obtaining schemas</param>
        /// <returns>Returns the number of elements</returns>
        int GetCountOfElementsWithSchema(RevitModelData revitModelData);
    }
}
