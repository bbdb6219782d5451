/*
 * Backs a dialog that picks one element condition from the values of
 * ElementConditionProvider.ConditionMapping. Setting the index keeps the index and the condition
 * text in step, and both buttons only set DialogResult, leaving the chosen text in
 * SelectedCondition.
 */
using System.Linq;
using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI;
using System.Windows;
using System.Windows.Input;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class ElementConditionDialogViewModel : ViewModelBase
    {
        private int selectedConditionIndex;
        private string selectedCondition;

        public ICommand SetConditionButtonClickCommand { get; private set; }
        public ICommand CancelButtonClickCommand { get; private set; }

        public int SelectedConditionIndex
        {
            get => selectedConditionIndex;
            set
            {
                selectedConditionIndex = value;
                // Conditions is indexed directly, so an index outside the array throws;
                // SelectedCondition changes here without a notification of its own.
                selectedCondition = Conditions[value];
                OnPropertyChanged("SelectedConditionIndex");
            }
        }

        public string SelectedCondition
        {
            get => selectedCondition;
            set { selectedCondition = value; }
        }

        /// <summary>
        /// Filled by the property initializer, which runs before the constructor, so the array
        /// exists before any index is bound.
        /// </summary>
        public string[] Conditions { get; private set; } = ElementConditionProvider
            .ConditionMapping
            .Values.ToArray();

        public ElementConditionDialogViewModel()
        {
            WindowTitle = "Set element(s) condition";
            SetConditionButtonClickCommand = new RelayCommand(OnButtonSetConditionClick);
            CancelButtonClickCommand = new RelayCommand(OnButtonCancelClick);
        }

        private void OnButtonSetConditionClick(object obj)
        {
            DialogResult = true;
        }

        private void OnButtonCancelClick(object obj)
        {
            DialogResult = false;
        }
    }
}
