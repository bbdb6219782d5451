/*
 * Backs a dialog that picks one disassembly typology from the values of
 * ElementDisassemblyTypologyProvider.DisassemblyTypologyMapping, plus a flag for applying it to
 * elements with an empty value. Setting the index keeps the index and the typology text in step;
 * both buttons only set DialogResult, leaving the choice in SelectedTypology and
 * ApplyToElementsWithEmptyValue.
 */
using System.Linq;
using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI;
using System.Windows;
using System.Windows.Input;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class ElementDisassemblyTypologyDialogViewModel : ViewModelBase
    {
        private int selectedTypologyIndex;
        private string selectedTypology;
        private bool applyToElements;

        public ICommand SetDisassemblyTopologyButtonClickCommand { get; private set; }
        public ICommand CancelButtonClickCommand { get; private set; }

        public int SelectedTypologyIndex
        {
            get => selectedTypologyIndex;
            set
            {
                selectedTypologyIndex = value;
                // DisassemblyTypologies is indexed directly, so an index outside the array throws;
                // SelectedTypology changes here without a notification of its own.
                selectedTypology = DisassemblyTypologies[value];
                OnPropertyChanged("SelectedTypologyIndex");
            }
        }

        public string SelectedTypology
        {
            get => selectedTypology;
            set { selectedTypology = value; }
        }

        /// <summary>
        /// This class only stores and announces the flag; nothing here reads it.
        /// </summary>
        public bool ApplyToElementsWithEmptyValue
        {
            get => applyToElements;
            set
            {
                applyToElements = value;
                OnPropertyChanged("ApplyToElementsWithEmptyValue");
            }
        }

        /// <summary>
        /// Filled by the property initializer before the constructor runs, so the array exists
        /// before any index is bound.
        /// </summary>
        public string[] DisassemblyTypologies { get; private set; } = ElementDisassemblyTypologyProvider
            .DisassemblyTypologyMapping
            .Values.ToArray();

        public ElementDisassemblyTypologyDialogViewModel()
        {
            WindowTitle = "Set element(s) typology";
            SetDisassemblyTopologyButtonClickCommand = new RelayCommand(OnButtonSetTypologyClick);
            CancelButtonClickCommand = new RelayCommand(OnButtonCancelClick);
        }

        private void OnButtonSetTypologyClick(object obj)
        {
            DialogResult = true;
        }

        private void OnButtonCancelClick(object obj)
        {
            DialogResult = false;
        }
    }
}
