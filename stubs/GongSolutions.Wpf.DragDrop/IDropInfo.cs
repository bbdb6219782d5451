// Replacement for the gong-wpf-dragdrop package, which no registry here serves: only what the add-in uses.
using System.Collections;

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

        /// <summary>
        /// The target's items: its ItemsSource, or the source collection of a bound collection view.
        /// </summary>
        IEnumerable TargetCollection { get; }

        /// <summary>
        /// Index in the target collection before which the data is inserted.
        /// </summary>
        int InsertIndex { get; }

        /// <summary>
        /// Set by DragOver: whether the drop is accepted (a move). It stands for the package's
        /// Effects and is a plain flag, so that drop handlers run without WPF.
        /// </summary>
        bool IsDropAllowed { get; set; }
    }

    /// <summary>
    /// The source of a drag.
    /// </summary>
    public interface IDragInfo
    {
        /// <summary>
        /// The source's items: its ItemsSource, or the source collection of a bound collection view.
        /// </summary>
        IEnumerable SourceCollection { get; }
    }
}
