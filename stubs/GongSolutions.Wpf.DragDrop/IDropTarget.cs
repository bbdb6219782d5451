// Replacement for the gong-wpf-dragdrop package, which no registry here serves: only what the add-in uses.
namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Handles drag-over and drop on a drop target.
    /// </summary>
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }
}
