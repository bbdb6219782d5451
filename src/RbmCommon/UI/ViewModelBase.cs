using System.ComponentModel;

namespace RbmCommon.UI
{
    /// <summary>
    /// Base of every view model. Setting DialogResult raises PropertyChanged, and a window that
    /// binds DialogCloser.DialogResult to it closes with that result.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private string windowTitle;
        private bool? dialogResult;

        public event PropertyChangedEventHandler PropertyChanged;

        public string WindowTitle
        {
            get { return windowTitle; }
            set
            {
                windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                dialogResult = value;
                OnPropertyChanged("DialogResult");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
