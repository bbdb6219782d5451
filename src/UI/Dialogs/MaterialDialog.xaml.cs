/*
 * Binds a material view model to the window before its markup loads; Dispose has no effect, so the
 * window stays open unless closed elsewhere.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.UI.Dialogs
{
    public partial class MaterialDialog : IDisposable
    {
        public MaterialDialog(MaterialDialogViewModel viewModel)
        {
            DataContext = viewModel;

            InitializeComponent();
        }
        public void Dispose()
        {
        }
    }
}
