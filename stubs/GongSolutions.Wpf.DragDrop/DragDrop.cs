// Replacement for the gong-wpf-dragdrop package, which no registry here serves: only what the add-in uses.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Drag and drop between ItemsControls: IsDragSource lets the items of a control be dragged,
    /// IsDropTarget lets them be dropped on a control, and DropHandler decides what a drop over the
    /// target does.
    /// </summary>
    public static class DragDrop
    {
        private const string DataFormat = "GongSolutions.Wpf.DragDrop";

        // Typed object so that DefaultDropHandler can be used where WPF's controls cannot load.
        private static object pressedSource;
        private static Point pressedPosition;

        /// <summary>
        /// Moves the dragged items from their source collection into the target collection.
        /// </summary>
        public static IDropTarget DefaultDropHandler { get; } = new DefaultDropHandler();

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);

        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ItemsControl)d;
            control.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
            control.PreviewMouseMove += DragSource_PreviewMouseMove;
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ItemsControl)d;
            control.AllowDrop = true;
            control.PreviewDragOver += DropTarget_PreviewDragOver;
            control.PreviewDrop += DropTarget_PreviewDrop;
        }

        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var control = (ItemsControl)sender;
            // Only a press on an item can start a drag, not one on a scroll bar or a header.
            pressedSource = ItemsControl.ContainerFromElement(control, e.OriginalSource as DependencyObject) != null ? control : null;
            pressedPosition = e.GetPosition(control);
        }

        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var control = (ItemsControl)sender;
            if (pressedSource != control || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector moved = e.GetPosition(control) - pressedPosition;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            pressedSource = null;
            var dragInfo = new DragInfo((MultiSelector)control);
            if (dragInfo.Data != null)
            {
                System.Windows.DragDrop.DoDragDrop(control, new DataObject(DataFormat, dragInfo), DragDropEffects.Move);
            }
        }

        private static void DropTarget_PreviewDragOver(object sender, DragEventArgs e)
        {
            var control = (ItemsControl)sender;
            DropInfo dropInfo = CreateDropInfo(control, e);
            if (dropInfo != null)
            {
                GetDropHandler(control).DragOver(dropInfo);
            }
            e.Effects = dropInfo != null && dropInfo.IsDropAllowed ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        private static void DropTarget_PreviewDrop(object sender, DragEventArgs e)
        {
            var control = (ItemsControl)sender;
            DropInfo dropInfo = CreateDropInfo(control, e);
            if (dropInfo != null)
            {
                IDropTarget handler = GetDropHandler(control);
                handler.DragOver(dropInfo);
                if (dropInfo.IsDropAllowed)
                {
                    handler.Drop(dropInfo);
                }
            }
            e.Handled = true;
        }

        private static DropInfo CreateDropInfo(ItemsControl control, DragEventArgs e)
        {
            if (!(e.Data.GetData(DataFormat) is DragInfo dragInfo))
            {
                return null;
            }
            // The insert index is that of the item under the mouse, or the one after it when the
            // mouse is on its lower half; below the last item it is the end of the list.
            IEnumerable target = DragInfo.ItemsOf(control);
            var items = target.Cast<object>().ToList();
            int insertIndex = items.Count;
            if (ItemsControl.ContainerFromElement(control, e.OriginalSource as DependencyObject) is FrameworkElement container)
            {
                int index = items.IndexOf(control.ItemContainerGenerator.ItemFromContainer(container));
                insertIndex = e.GetPosition(container).Y > container.ActualHeight / 2 ? index + 1 : index;
            }
            return new DropInfo(dragInfo, target, insertIndex);
        }
    }

    /// <summary>
    /// Accepts a drop between two lists and moves the dragged items to the insert index.
    /// </summary>
    public class DefaultDropHandler : IDropTarget
    {
        public virtual void DragOver(IDropInfo dropInfo)
        {
            dropInfo.IsDropAllowed = true;
        }

        public virtual void Drop(IDropInfo dropInfo)
        {
            var target = (IList)dropInfo.TargetCollection;
            var source = (IList)dropInfo.DragInfo.SourceCollection;
            var items = dropInfo.Data is IEnumerable enumerable ? enumerable.Cast<object>().ToList() : new[] { dropInfo.Data }.ToList();
            int insertIndex = dropInfo.InsertIndex;

            foreach (var item in items)
            {
                int index = source.IndexOf(item);
                // Removing an item above the insert point in the same list shifts the point up.
                if (ReferenceEquals(source, target) && index < insertIndex)
                {
                    insertIndex--;
                }
                source.RemoveAt(index);
            }

            foreach (var item in items)
            {
                target.Insert(insertIndex++, item);
            }
        }
    }
}
