/*
 * Shows a TransformationCapacityViewModel bound before InitializeComponent; Dispose drops the
 * reference and clears DataContext without closing the window.
 */
using System;
using System.Windows;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.UI.Dialogs
{
    public partial class TransformationCapacityDialog : IDisposable
    {
        TransformationCapacityViewModel viewModel;

        public TransformationCapacityDialog(TransformationCapacityViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = this.viewModel;

            InitializeComponent();
        }

        public void Dispose()
        {
            viewModel = null;
            // Clearing DataContext detaches the bindings from the released view model.
            DataContext = null;
        }
    }
}
