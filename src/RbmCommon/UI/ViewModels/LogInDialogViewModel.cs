using RbmCommon.Rest;

namespace RbmCommon.UI.ViewModels
{
    /// <summary>
    /// Sign-in to the RBIM platform. LogInCommand asks the client; success closes the dialog with
    /// true, a refusal is shown in ErrorMessage and the dialog stays open. CancelCommand closes it
    /// with false. The password comes from the window's code-behind (a PasswordBox cannot bind).
    /// </summary>
    public class LogInDialogViewModel : ViewModelBase
    {
        private readonly RestClientAPI restClient;
        private string userName;
        private string errorMessage;

        public LogInDialogViewModel(RestClientAPI restClient)
        {
            this.restClient = restClient;
            WindowTitle = "Log in to the RBIM platform";
            LogInCommand = new RelayCommand(LogIn);
            CancelCommand = new RelayCommand(x => DialogResult = false);
        }

        public RelayCommand LogInCommand { get; }

        public RelayCommand CancelCommand { get; }

        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                OnPropertyChanged("UserName");
            }
        }

        public string Password { get; set; }

        public string ErrorMessage
        {
            get { return errorMessage; }
            private set
            {
                errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        private void LogIn(object parameter)
        {
            if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrEmpty(Password))
            {
                ErrorMessage = "Please enter the user name and the password.";
                return;
            }

            if (restClient.LogIn(UserName.Trim(), Password, out string message))
            {
                ErrorMessage = null;
                DialogResult = true;
            }
            else
            {
                ErrorMessage = message;
            }
        }
    }
}
