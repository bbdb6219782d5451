/*
 * Combines a position tab and a dimension tab view model into one dialog and closes it with true
 * on OK or false on Cancel. The tab objects are handed in by the caller and kept as given, so
 * their edited values stay readable afterwards.
 */
using RbmCommon;
using RbmCommon.UI;
using System.Windows.Input;
using ReversibleBIMModule.UI.ViewModels.TransformationCapacity;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class TransformationCapacityViewModel : ViewModelBase
    {
        private PositionTabViewModel positionTabVm;
        private DimensionTabViewModel dimensionTabVm;

        public ICommand OkButtonClickCommand { get; private set; }
        public ICommand CancelButtonClickCommand { get; private set; }

        public PositionTabViewModel PositionTabVm
        {
            get => positionTabVm;
            set
            {
                positionTabVm = value;
                OnPropertyChanged("PositionTabVm");
            }
        }

        public DimensionTabViewModel DimensionTabVm
        {
            get => dimensionTabVm;
            set
            {
                dimensionTabVm = value;
                OnPropertyChanged("DimensionTabVm");
            }
        }

        public TransformationCapacityViewModel(
            PositionTabViewModel positionTabViewModel,
            DimensionTabViewModel dimensionTabViewModel)
        {
            // Writes the backing fields directly, so construction raises no change notification;
            // later assignments through the properties do.
            positionTabVm = positionTabViewModel;
            dimensionTabVm = dimensionTabViewModel;
            WindowTitle = "Transfromation Capacity";
            OkButtonClickCommand = new RelayCommand(OnButtonOkClick);
            CancelButtonClickCommand = new RelayCommand(OnButtonCancelClick);
        }

        /// <summary>
        /// The tab values are left as edited; only DialogResult differs between OK and Cancel.
        /// </summary>
        private void OnButtonOkClick(object obj)
        {
            DialogResult = true;
        }

        private void OnButtonCancelClick(object obj)
        {
            DialogResult = false;
        }
    }
}
