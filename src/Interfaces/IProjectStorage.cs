using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections.Generic;
using System.Linq;

namespace ReversibleBIMModule.Interfaces
{
    /// <summary>
    /// Data is written to the </see cref="ProjectInfo"> element
    /// </summary>
    internal interface IProjectStorage<T>
    {
        /// <summary>
        /// Creates an <see cref="ExtensibleStorage" /> object onto an <see cref="Element" /> from the <see cref="ProjectSchema_Common" />.<br />
        /// The <see cref="Element"/> is where a project's sequence's data is stored.<br />
        /// Organize the information of disassembly sequences within the projects, allowing
        /// to record various sequences and categorize disassembly operations and other parameters
        /// </summary>
        /// <param name="element">Element onto which will get the new <see cref="ExtensibleStorage" />
        /// <br />(<seealso cref="Element" /> can either be the <see cref="ProjectInfo" /> or <seealso cref="View3D" />)</param>
        /// <param name="firstElement">The first element in the sequence</param>
        /// <param name="lastElement">The last element in the sequence</param>
        /// <param name="totalNumberOfElementsInSequence">The total number of elements in sequence (whether it is the total of elements, or the last element sequence number</param>
        T CreateOrOverwriteExtensibleStorage(Element element, int firstElement, int lastElement, int totalNumberOfElementsInSequence);

        /// <summary>
        /// Get existing extensible storage, or create a new one if it does not exist
        /// </summary>
        /// <param name="element">Element onto which will have the extensible storage, it will be loaded or added</param>
        /// <param name="isReadonly"><seealso cref="True"/> whether the extensibleStorage object should allows changes or not</param>
        /// <returns></returns>
        T GetOrCreateExtensibleStorageOnElement(Element element, bool isReadonly = true);

        /// <summary>
        /// Rewrites an existing <see cref="ExtensibleStorage" /> object onto an <see cref="Element" /> from the <see cref="ProjectSchema_Common" />.<br />
        /// This method deletes any existing Extensible Storage object in place, and creates a new one and writes the data from arguments in it<br />
        /// <br />
        /// The <see cref="Element"/> is where a project's sequence's data is stored.<br />
        /// Organize the information of disassembly sequences within the projects, allowing
        /// to record various sequences and categorize disassembly operations and other parameters
        /// </summary>
        /// <param name="element">Element onto which will get the new <see cref="ExtensibleStorage" />
        /// <br />(<seealso cref="Element" /> can either be the <see cref="ProjectInfo" /> or <seealso cref="View3D" />)</param>
        /// <param name="firstElement">The first element in the sequence</param>
        /// <param name="lastElement">The last element in the sequence</param>
        /// <param name="totalNumberOfElementsInSequence">The total number of elements in sequence (whether it is the total of elements, or the last element sequence number</param>
        T OverwriteProjectStorage(Element element, int firstElement, int lastElement, int totalNumberOfElementsInSequence);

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
