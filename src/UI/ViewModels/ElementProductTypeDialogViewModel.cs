/*
 * Backs a dialog that picks one product type from the values of
 * ProductTypeProvider.ProductMapping. Setting the index keeps the index and the product type text
 * in step; both buttons only set DialogResult, leaving the choice in SelectedProductType.
 */
using System.Linq;
using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI;
using System.Windows;
using System.Windows.Input;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class ElementProductTypeDialogViewModel : ViewModelBase
    {
        private int selectedProductTypeIndex;
        private string selectedProductType;

        public ICommand SetProductTypeButtonClickCommand { get; private set; }
        public ICommand CancelButtonClickCommand { get; private set; }

        public int SelectedProductTypeIndex
        {
            get => selectedProductTypeIndex;
            set
            {
                selectedProductTypeIndex = value;
                // ProductTypes is indexed directly, so an index outside the array throws;
                // SelectedProductType changes here without a notification of its own.
                selectedProductType = ProductTypes[value];
                OnPropertyChanged("SelectedProductTypeIndex");
            }
        }

        public string SelectedProductType
        {
            get => selectedProductType;
            set { selectedProductType = value; }
        }

        /// <summary>
        /// Filled by the property initializer before the constructor runs.
        /// </summary>
        public string[] ProductTypes { get; private set; } = ProductTypeProvider.ProductMapping.Values.ToArray();

        public ElementProductTypeDialogViewModel()
        {
            WindowTitle = "Set element(s) product type";
            SetProductTypeButtonClickCommand = new RelayCommand(OnButtonSetProductTypeClick);
            CancelButtonClickCommand = new RelayCommand(OnButtonCancelClick);
        }

        private void OnButtonSetProductTypeClick(object obj)
        {
            DialogResult = true;
        }

        private void OnButtonCancelClick(object obj)
        {
            DialogResult = false;
        }
    }
}
