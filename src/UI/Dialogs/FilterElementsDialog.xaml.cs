/*
 * Window for filtering elements through the bound view model.
 */
using System;
using System.Windows;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.UI.Dialogs
{
    public partial class FilterElementsDialog : IDisposable
    {
        FilterElementsDialogViewModel viewModel;
        public FilterElementsDialog(FilterElementsDialogViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = this.viewModel;

            InitializeComponent();
        }

        public void Dispose()
        {
            // Closes first, then clears both the field and DataContext so the bindings let go of
            // the view model.
            Close();
            viewModel = null;
            DataContext = null;
        }
    }
}
