/*
 * Displays a report view model; Dispose releases the reference and clears DataContext so the
 * bindings detach, but leaves closing the window to the caller.
 */
using System;
using System.Windows;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.UI.Dialogs
{
    public partial class ReportDialog : IDisposable
    {
        ReportDialogViewModel reportDialogViewModel;

        public ReportDialog(ReportDialogViewModel elementReportDialogViewModel)
        {
            this.reportDialogViewModel = elementReportDialogViewModel;
            DataContext = this.reportDialogViewModel;

            InitializeComponent();
        }

        public void Dispose()
        {
            reportDialogViewModel = null;
            DataContext = null;
        }
    }
}
