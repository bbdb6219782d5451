using System;
using System.Windows;
using RbmCommon.UI.ViewModels;

namespace RbmCommon.UI.Dialogs
{
    /// <summary>
    /// Sign-in window. It closes through DialogCloser when the view model sets DialogResult.
    /// </summary>
    public partial class LogInDialog : Window, IDisposable
    {
        private readonly LogInDialogViewModel viewModel;
        private bool isClosed;

        public LogInDialog(LogInDialogViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
            Closed += (sender, e) => isClosed = true;
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            viewModel.Password = passwordBox.Password;
        }

        /// <summary>
        /// Forgets the typed password and closes the window if it is still open.
        /// </summary>
        public void Dispose()
        {
            passwordBox.Clear();
            viewModel.Password = null;
            if (!isClosed)
            {
                Close();
            }
        }
    }
}
