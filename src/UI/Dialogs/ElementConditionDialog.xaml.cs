/*
 * Lets the user pick an element condition through the bound view model, whose selection is reset
 * to the first entry whenever the dialog is built; disposing closes the window.
 */
using System;
using System.Windows;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.UI.Dialogs
{
    public partial class ElementConditionDialog : IDisposable
    {
        readonly ElementConditionDialogViewModel viewModel;

        public ElementConditionDialog(ElementConditionDialogViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = this.viewModel;

            InitializeComponent();
            this.viewModel.SelectedConditionIndex = 0;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
