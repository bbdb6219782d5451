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

        public LogInDialog(LogInDialogViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            viewModel.Password = passwordBox.Password;
        }

        /// <summary>
        /// Forgets the typed password.
        /// </summary>
        public void Dispose()
        {
            passwordBox.Clear();
            viewModel.Password = null;
        }
    }
}
