/*
 * Shows a PartIdDialogViewModel as the window's data context, set before InitializeComponent so
 * bindings resolve on load; disposing the dialog closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.UI.Dialogs
{
    public partial class PartIdDialog : IDisposable
    {
        readonly PartIdDialogViewModel partIdDialogViewModel;
        public PartIdDialog(PartIdDialogViewModel partIdDialogViewModel)
        {
            this.partIdDialogViewModel = partIdDialogViewModel;
            DataContext = this.partIdDialogViewModel;

            InitializeComponent();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
