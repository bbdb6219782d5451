/*
 * Presents product types from the given view model; the constructor sets the selected index to 0
 * after InitializeComponent so the first type starts selected, and Dispose closes the window.
 */
using System;
using System.Windows;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.UI.Dialogs
{
    public partial class ElementProductTypeDialog : IDisposable
    {
        readonly ElementProductTypeDialogViewModel viewModel;
        public ElementProductTypeDialog(ElementProductTypeDialogViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = this.viewModel;

            InitializeComponent();
            this.viewModel.SelectedProductTypeIndex = 0;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
