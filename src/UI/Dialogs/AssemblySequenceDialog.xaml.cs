/*
 * Hosts the assembly-sequence view model in a window and passes its request flags out to the code
 * that shows it. That caller reads IsRequestedSelectionFromModel or IsFilterBySelectedRequested to
 * learn what the user asked for. It answers by pushing data back through SetFilterBySelectionList
 * or UpdateSelectionViewModel, and assigning either flag clears it. IsClosed lets the caller see
 * that the window has begun closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ReversibleBIMModule.UI.ViewModels;

namespace ReversibleBIMModule.UI.Dialogs
{
    public partial class AssemblySequenceDialog
    {
        public bool IsClosed { get; private set; }
        /// <summary>
        /// Any assignment sets the request back to false, whatever value is passed.
        /// </summary>
        public bool IsRequestedSelectionFromModel
        {
            get => ViewModel.IsGetAllElementsRequested;

            set => ViewModel.IsGetAllElementsRequested = false;
        }
        public bool IsFilterBySelectedRequested
        {
            get => ViewModel.IsFilterBySelectedRequested;

            set => ViewModel.IsFilterBySelectedRequested = false;
        }
        AssemblySequenceDialogViewModel ViewModel { get; }

        public AssemblySequenceDialog(AssemblySequenceDialogViewModel viewModel)
        {
            this.ViewModel = viewModel;
            // DataContext is set before InitializeComponent, so bindings resolve against the view
            // model as soon as the markup loads.
            this.DataContext = ViewModel;

            InitializeComponent();

            ViewModel.ParentWindow = this;
        }

        public Action ExecuteOnClosing { get; set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            IsClosed = true;
            base.OnClosing(e);
        }

        public void SetFilterBySelectionList(HashSet<int> ids) => ViewModel.SetFilterBySelectionList(ids);

        public void UpdateSelectionViewModel(List<AssemblyElementViewModel> availableElements, List<AssemblyElementViewModel> elementsInSequence)
        {
            ViewModel.AvailableElements = new System.Collections.ObjectModel.ObservableCollection<AssemblyElementViewModel>(availableElements);
            var selectionCollection = new ObservableSelectionCollection(elementsInSequence);
            // Numbers are generated before the collection is assigned, so the view model receives
            // it already numbered.
            selectionCollection.GenerateAssemblyNumbers();
            ViewModel.ElementsInSequence = selectionCollection;
        }
    }
}
