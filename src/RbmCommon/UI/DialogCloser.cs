using System;
using System.Windows;

namespace RbmCommon.UI
{
    /// <summary>
    /// Attached property that passes a view model's DialogResult to its window. A window binds it
    /// once: rbm:DialogCloser.DialogResult="{Binding DialogResult}" (xmlns:rbm="clr-namespace:RbmCommon.UI").
    /// When the bound value turns true or false on a shown window, the window's DialogResult is
    /// set, which closes a modal window; a modeless window is closed instead.
    /// </summary>
    public static class DialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.RegisterAttached(
            "DialogResult",
            typeof(bool?),
            typeof(DialogCloser),
            new PropertyMetadata(null, OnDialogResultChanged));

        public static bool? GetDialogResult(Window window)
        {
            return (bool?)window.GetValue(DialogResultProperty);
        }

        public static void SetDialogResult(Window window, bool? value)
        {
            window.SetValue(DialogResultProperty, value);
        }

        private static void OnDialogResultChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            // A value left over from an earlier use of the view model arrives while the window is
            // being built; it must not close the new window.
            if (!(target is Window window) || e.NewValue == null || !window.IsLoaded)
            {
                return;
            }

            try
            {
                window.DialogResult = (bool?)e.NewValue;
            }
            catch (InvalidOperationException)
            {
                // WPF refuses DialogResult on a window not shown with ShowDialog.
                window.Close();
            }
        }
    }
}
