/*
 * Shows colour-coding options bound to the given view model; Dispose only drops the dialog's
 * reference and neither closes the window nor clears DataContext.
 */
using System;
using System.Windows;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.UI.Dialogs
{
    public partial class ColorCodingOptionsDialog : IDisposable
    {
        ColorCodingOptionsViewModel optionsViewModel;

        public ColorCodingOptionsDialog(ColorCodingOptionsViewModel optionsViewModel)
        {
            this.optionsViewModel = optionsViewModel;
            DataContext = this.optionsViewModel;

            InitializeComponent();
        }

        public void Dispose()
        {
            optionsViewModel = null;
        }
    }
}
