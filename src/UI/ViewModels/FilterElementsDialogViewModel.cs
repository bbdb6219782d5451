/*
 * Holds a dialog for picking one RBIM parameter, whose elements with empty values are to be
 * selected. Each parameter is listed as a display name paired with its GUID from GlobalSettings.
 * The first parameter is preselected, and the Filter and Cancel buttons only set DialogResult to
 * true or false. SelectedParameter holds the choice when the dialog closes.
 */
using RbmCommon;
using RbmCommon.UI;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GlobalSettings = RbmCommon.GlobalSettings;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class FilterElementsDialogViewModel : ViewModelBase
    {
        private Tuple<string, Guid> selectedParameter;

        /// <summary>
        /// Item1 is the text shown in the dialog, and Item2 is the matching GUID from
        /// GlobalSettings.
        /// </summary>
        public List<Tuple<string, Guid>> Parameters { get; set; }

        public Tuple<string, Guid> SelectedParameter
        {
            get => selectedParameter;
            set
            {
                selectedParameter = value;
                OnPropertyChanged("SelectedParameter");
            }
        }

        public ICommand FilterElementsButtonClickCommand { get; private set; }

        public ICommand CancelButtonClickCommand { get; private set; }

        public FilterElementsDialogViewModel()
        {
            WindowTitle = "Select elements with empty parameter values";
            Parameters = new List<Tuple<string, Guid>>
            {
                new Tuple<string, Guid>("RBIM Category", GlobalSettings.RbimCategoryParameterGuid),
                new Tuple<string, Guid>("RBIM Disassembly Typology", GlobalSettings.RbimDisassemblyTypologyParameterGuid),
                new Tuple<string, Guid>("RBIM Element Condition", GlobalSettings.RbimElementConditionParameterGuid),
                new Tuple<string, Guid>("RBIM Material", GlobalSettings.RbimMaterialParameterGuid),
                new Tuple<string, Guid>("RBIM Product", GlobalSettings.RbimProductParameterGuid)
            };
            // Because a parameter is preselected, pressing Filter without choosing still yields
            // RBIM Category rather than null.
            SelectedParameter = Parameters[0];
            FilterElementsButtonClickCommand = new RelayCommand(OnButtonFilterClick);
            CancelButtonClickCommand = new RelayCommand(OnButtonCancelClick);
        }

        private void OnButtonFilterClick(object obj)
        {
            DialogResult = true;
        }

        private void OnButtonCancelClick(object obj)
        {
            DialogResult = false;
        }
    }
}
