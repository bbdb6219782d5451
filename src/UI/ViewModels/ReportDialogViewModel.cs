/*
 * Hosts a report window: it takes a title and an inner view model and exposes the latter as
 * Content, raising a notification whenever it is replaced.
 */
using RbmCommon.UI;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class ReportDialogViewModel : ViewModelBase
    {
        private object _content;
        public object Content
        {
            get => _content;
            set
            {
                _content = value;  
                OnPropertyChanged("Content");
            }
        }

        public ReportDialogViewModel(string windowTitle, object userControlViewModel)
        {
            WindowTitle = windowTitle;
            Content = userControlViewModel;
        }
    }
}
