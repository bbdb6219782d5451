// Replacement for the gong-wpf-dragdrop package, which no registry here serves: only what the add-in uses.
using System.Collections;
using System.Linq;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        /// <summary>
        /// Moves the dragged items from their source collection into the target collection.
        /// </summary>
        public static IDropTarget DefaultDropHandler { get; } = new DefaultDropHandler();
    }

    /// <summary>
    /// Accepts a drop between two lists and moves the dragged items to the insert index.
    /// </summary>
    public class DefaultDropHandler : IDropTarget
    {
        public virtual void DragOver(IDropInfo dropInfo)
        {
            dropInfo.Effects = dropInfo.Data != null && dropInfo.TargetCollection is IList target && !target.IsReadOnly
                ? DragDropEffects.Move
                : DragDropEffects.None;
        }

        public virtual void Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Data == null || !(dropInfo.TargetCollection is IList target))
            {
                return;
            }

            var items = dropInfo.Data is IEnumerable enumerable && !(dropInfo.Data is string)
                ? enumerable.Cast<object>().ToList()
                : new[] { dropInfo.Data }.ToList();
            int insertIndex = dropInfo.InsertIndex < 0 || dropInfo.InsertIndex > target.Count ? target.Count : dropInfo.InsertIndex;

            if (dropInfo.DragInfo?.SourceCollection is IList source)
            {
                foreach (var item in items)
                {
                    int index = source.IndexOf(item);
                    if (index < 0)
                    {
                        continue;
                    }
                    // Removing an item above the insert point in the same list shifts the point up.
                    if (ReferenceEquals(source, target) && index < insertIndex)
                    {
                        insertIndex--;
                    }
                    source.RemoveAt(index);
                }
            }

            foreach (var item in items)
            {
                target.Insert(insertIndex++, item);
            }
        }
    }
}
