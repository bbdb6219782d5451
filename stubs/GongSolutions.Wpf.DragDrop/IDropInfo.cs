// Replacement for the gong-wpf-dragdrop package, which no registry here serves: only what the add-in uses.
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// What is dragged, where from and where to.
    /// </summary>
    public interface IDropInfo
    {
        /// <summary>
        /// The dragged item, or an enumerable of the dragged items.
        /// </summary>
        object Data { get; }

        IDragInfo DragInfo { get; }

        IEnumerable TargetCollection { get; }

        /// <summary>
        /// Index in the target collection before which the data is inserted.
        /// </summary>
        int InsertIndex { get; }

        DragDropEffects Effects { get; set; }
    }

    /// <summary>
    /// The source of a drag.
    /// </summary>
    public interface IDragInfo
    {
        IEnumerable SourceCollection { get; }
    }
}
