/*
 * Backs a searchable material picker. The public constructor wraps the given list in a sorted,
 * filtered collection view; typing in SearchText refreshes the filter, and choosing a hazardous
 * material clears the two hazard-marking options. Confirming a non-hazardous material with either
 * option set asks the user first; otherwise both options are cleared before the dialog closes with
 * a positive result.
 */
using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class MaterialDialogViewModel : ViewModelBase
    {
        private string searchText;
        private RbimMaterial selectedMaterial;
        private bool useMaterialWithHazardousCoating;
        private bool markMaterialAsHazardous;

        public ICommand SetMaterialButtonClickCommand { get; private set; }
        public ICommand CancelButtonClickCommand { get; private set; }
        public ICollectionView Materials { get; private set; } 

        public bool UseMaterialWithHazardousCoating
        {
            get => useMaterialWithHazardousCoating;
            set
            {
                useMaterialWithHazardousCoating = value;
                OnPropertyChanged("UseMaterialWithHazardousCoating");
            }
        }

        public bool MarkMaterialAsHazardous
        {
            get => markMaterialAsHazardous;
            set
            {
                markMaterialAsHazardous = value;
                OnPropertyChanged("MarkMaterialAsHazardous");
            }
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                // Unchanged text skips the refresh; Refresh re-runs the filter below over every
                // material.
                if (value != searchText)
                {
                    searchText = value;
                    Materials.Refresh();
                    OnPropertyChanged("SearchText");
                }
            }
        }

        public RbimMaterial SelectedMaterial
        {
            get => selectedMaterial;
            set
            {
                // Switching to a different hazardous material clears both options, which are
                // honoured only for non-hazardous materials; no notification is raised for
                // SelectedMaterial itself.
                if (selectedMaterial != value && value != null && value.IsHazardousMaterial)
                {
                    UseMaterialWithHazardousCoating = false;
                    MarkMaterialAsHazardous = false;
                }
                selectedMaterial = value;
            }
        }

        /// <summary>
        /// Chains to the private constructor first, so title and commands exist before the view is
        /// built.
        /// </summary>
        public MaterialDialogViewModel(List<RbimMaterial> materials) : this()
        {
            // The view sits over a new ObservableCollection filled from the list, so later changes
            // to the caller's list do not show up here.
            Materials = CollectionViewSource.GetDefaultView(new ObservableCollection<RbimMaterial>(materials));
            Materials.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            // Blank or whitespace search shows everything, items that are not materials always
            // pass, and otherwise the name must contain the text ignoring case, e.g. "oak" matches
            // "Red Oak".
            Materials.Filter = delegate (object x)
            {
                if (String.IsNullOrWhiteSpace(SearchText)) return true;

                var material = x as RbimMaterial;

                if (material == null)
                {
                    return true;
                }

                return material.Name.IndexOf(SearchText, 0, StringComparison.OrdinalIgnoreCase) != -1;
            };
        }

        private MaterialDialogViewModel()
        {
            WindowTitle = "Material list";
            // The confirm button stays disabled until a material is selected.
            SetMaterialButtonClickCommand = new RelayCommand(OnButtonSetMaterialClick,
                (o) => { return SelectedMaterial != null; });
            CancelButtonClickCommand = new RelayCommand(OnButtonCancelClick);
        }

        private void OnButtonCancelClick(object obj)
        {
            DialogResult = false;
        }

        private void OnButtonSetMaterialClick(object obj)
        {
            // Only a non-hazardous material with HSC or HM marking requested needs confirmation;
            // the message names HSC when the coating option is set, otherwise HM.
            if (SelectedMaterial != null
                && !SelectedMaterial.IsHazardousMaterial
                && (UseMaterialWithHazardousCoating || MarkMaterialAsHazardous))
            {
                MessageBoxResult result = MessageBox.Show(
                    $"You have checked option to mark non hazardous material as material with hazardous " +
                    $"{(UseMaterialWithHazardousCoating ? "surface coating (HSC)" : "properties (HM)")}.\n\nDo you want to continue?",
                    "Warrning", MessageBoxButton.YesNo);

                if (result != MessageBoxResult.Yes)
                {
                    // Any answer other than Yes keeps the dialog open with the options unchanged.
                    return;
                }
            }
            else
            {
                // In every other case both options are cleared, so a hazardous or unmarked choice
                // closes with both flags false.
                UseMaterialWithHazardousCoating = false;
                MarkMaterialAsHazardous = false;
            }

            DialogResult = true;
        }
    }
}
