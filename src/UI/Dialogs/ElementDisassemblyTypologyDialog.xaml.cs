/*
 * Presents disassembly typologies from the given view model and sets index 0 once the markup is
 * loaded, so the dialog opens on the first typology; Dispose closes it.
 */
using System;
using System.Windows;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.UI.Dialogs
{
    public partial class ElementDisassemblyTypologyDialog : IDisposable
    {
        readonly ElementDisassemblyTypologyDialogViewModel viewModel;
        public ElementDisassemblyTypologyDialog(ElementDisassemblyTypologyDialogViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = this.viewModel;

            InitializeComponent();
            this.viewModel.SelectedTypologyIndex = 0;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
