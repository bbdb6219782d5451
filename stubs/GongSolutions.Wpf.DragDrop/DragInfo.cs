// Replacement for the gong-wpf-dragdrop package, which no registry here serves: only what the add-in uses.
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// A drag from an ItemsControl: its selected items (one item, or a list of several).
    /// </summary>
    internal class DragInfo : IDragInfo
    {
        internal DragInfo(ItemsControl source)
        {
            SourceCollection = ItemsOf(source);
            IList selected = source is MultiSelector multiSelector ? multiSelector.SelectedItems
                : source is ListBox listBox ? listBox.SelectedItems
                : null;
            if (selected != null && selected.Count > 1)
            {
                Data = selected.Cast<object>().ToList();
            }
            else if (source is Selector selector)
            {
                Data = selector.SelectedItem;
            }
        }

        public object Data { get; }

        public IEnumerable SourceCollection { get; }

        /// <summary>
        /// The control's ItemsSource, unwrapped from a collection view, or its Items.
        /// </summary>
        internal static IEnumerable ItemsOf(ItemsControl control)
        {
            return control.ItemsSource is ICollectionView view ? view.SourceCollection : control.ItemsSource ?? control.Items;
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
