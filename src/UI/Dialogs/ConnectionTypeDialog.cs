/*
 * Window bound to a connection-type view model; cancelling reports false to the caller and closes,
 * and disposing also closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.UI.Dialogs
{
    public partial class ConnectionTypeDialog : IDisposable
    {
        public ConnectionTypeDialog(ConnectionTypeDialogViewModel connectionTypeDialogViewModel)
        {
            DataContext = connectionTypeDialogViewModel;

            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // A false result tells a ShowDialog caller that the dialog was cancelled.
            DialogResult = false;
            Close();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
