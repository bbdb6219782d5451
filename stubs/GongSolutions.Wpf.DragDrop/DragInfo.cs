// Replacement for the gong-wpf-dragdrop package, which no registry here serves: only what the add-in uses.
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// A drag from a MultiSelector (a DataGrid): its selected items (one item, or a list of several).
    /// </summary>
    internal class DragInfo : IDragInfo
    {
        internal DragInfo(MultiSelector source)
        {
            SourceCollection = ItemsOf(source);
            Data = source.SelectedItems.Count > 1 ? source.SelectedItems.Cast<object>().ToList() : source.SelectedItem;
        }

        public object Data { get; }

        public IEnumerable SourceCollection { get; }

        /// <summary>
        /// The control's ItemsSource, unwrapped from a collection view.
        /// </summary>
        internal static IEnumerable ItemsOf(ItemsControl control)
        {
            return control.ItemsSource is ICollectionView view ? view.SourceCollection : control.ItemsSource;
        }
    }

    /// <summary>
    /// A drop of a DragInfo's data on an ItemsControl at an insert index.
    /// </summary>
    internal class DropInfo : IDropInfo
    {
        internal DropInfo(DragInfo dragInfo, IEnumerable targetCollection, int insertIndex)
        {
            DragInfo = dragInfo;
            Data = dragInfo.Data;
            TargetCollection = targetCollection;
            InsertIndex = insertIndex;
        }

        public object Data { get; }

        public IDragInfo DragInfo { get; }

        public IEnumerable TargetCollection { get; }

        public int InsertIndex { get; }

        public bool IsDropAllowed { get; set; }
    }
}
