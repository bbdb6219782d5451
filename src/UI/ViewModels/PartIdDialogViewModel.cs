/*
 * Backs the Part ID dialog: it exposes the element it was given and closes with true on OK or
 * false on Cancel.
 */
using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI;
using System.Windows.Input;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class PartIdDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once by the constructor and not changed by this class.
        /// </summary>
        public ElementInfo ElementBasicInfo { get; private set; }
        public ICommand ButtonOkClickCommand { get; set; }
        public ICommand ButtonCancelClickCommand { get; set; }

        public PartIdDialogViewModel(ElementInfo elementBasicInfo)
        {
            WindowTitle = "Part ID";
            ElementBasicInfo = elementBasicInfo;
            ButtonOkClickCommand = new RelayCommand(OnButtonOkClick);
            ButtonCancelClickCommand = new RelayCommand(OnButtonCancelClick);

        }

        private void OnButtonCancelClick(object obj)
        {
            DialogResult = false;
        }

        private void OnButtonOkClick(object obj)
        {
            DialogResult = true;
        }
    }
}
