/*
 * Backs a dialog in which elements move from an available list into an ordered sequence, are
 * grouped with start and end separator rows, and are then saved. Every local edit to the sequence
 * is followed by ElementsInSequence.GenerateAssemblyNumbers, so the generated numbers track row
 * order: removal, separator insertion and drag and drop all do this. Commands that act on the
 * model build a handler, store it in
 * AssemblySequenceHandler.BaseExternalEventHandler.ExecuteAction and raise
 * AssemblySequenceHandler.ExternalEvent, and nothing is sent if either is null. All of these
 * commands share that one slot, so each assignment replaces the previous action. Search and
 * selection filters are predicates set on the ListCollectionView over AvailableElements, and only
 * one filter is active at a time.
 */
using ReversibleBIMModule.Handlers;
using ReversibleBIMModule.Helpers;
using RbmCommon;
using RbmCommon.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using ReversibleBIMModule.Models;
using ICommand = System.Windows.Input.ICommand;

namespace ReversibleBIMModule.UI.ViewModels
{
    /// <summary>
    /// Implements IDropTarget so that drops land in Drop below, where the sequence is renumbered
    /// after the default move.
    /// </summary>
    public class AssemblySequenceDialogViewModel : ViewModelBase, IDropTarget
    {
        /// <summary>
        /// Starts as an empty list so the Count checks in the CanExecute methods work before any
        /// list is assigned.
        /// </summary>
        private ObservableCollection<AssemblyElementViewModel> availableElements = new ObservableCollection<AssemblyElementViewModel>();

        /// <summary>
        /// Holds the ordered rows, both elements and separators, that are saved;
        /// GetSequenceElementsForUpdate reads it in row order.
        /// </summary>
        private ObservableSelectionCollection elementsInSequence = new ObservableSelectionCollection();

        private int selectedIndexSequenceElementsGrid;

        private int selectedIndexAvailableElementsGrid;

        /// <summary>
        /// Setting AvailableElements takes the default view of the new list, so a filter set on the
        /// old view does not carry over to the new one.
        /// </summary>
        private ListCollectionView availableElementsCollectionView;

        /// <summary>
        /// Read once from a fresh group start row; HighlightSelectedGroup_CanExecute compares
        /// FamilyTypeName against it to recognise group start rows.
        /// </summary>
        private string groupStartText = AssemblySequenceHelper.GetGroupStartViewModel().FamilyTypeName;

        public Window ParentWindow { get; set; }

        public ObservableSelectionCollection ElementsInSequence
        {
            get => elementsInSequence;
            set
            {
                elementsInSequence = value;
                OnPropertyChanged("ElementsInSequence");
            }
        }

        public ListCollectionView AvailableElementsCollectionView
        {
            get => availableElementsCollectionView;
            set
            {
                availableElementsCollectionView = value;
                OnPropertyChanged("AvailableElementsCollectionView");
            }
        }

        public ObservableCollection<AssemblyElementViewModel> AvailableElements
        {
            get => availableElements;
            set
            {
                availableElements = value;
                // Only the view raises a change notice here, so grids bound to
                // AvailableElementsCollectionView see the new list through that notice.
                AvailableElementsCollectionView = CollectionViewSource.GetDefaultView(availableElements) as ListCollectionView;
            }
        }

        /// <summary>
        /// Computed on each read with no change notice; SaveAssemlbySequenceCommand_CanExecute uses
        /// it.
        /// </summary>
        public bool HasElementsInSequence => ElementsInSequence.Count > 0;

        public bool IsGetAllElementsRequested { get; set; }

        public bool IsFilterBySelectedRequested { get; set; }

        /// <summary>
        /// A value of -1 means no row is selected, and several CanExecute methods disable
        /// themselves on it.
        /// </summary>
        public int SelectedIndexSequenceElementsGrid
        {
            get => selectedIndexSequenceElementsGrid;
            set
            {
                selectedIndexSequenceElementsGrid = value;
                OnPropertyChanged("SelectedIndexSequenceElementsGrid");
            }
        }

        public int SelectedIndexAvailableElementsGrid
        {
            get => selectedIndexAvailableElementsGrid;
            set
            {
                selectedIndexAvailableElementsGrid = value;
                OnPropertyChanged("SelectedIndexAvailableElementsGrid");
            }
        }

        public ICommand SearchAvailableElementsCommand { get; private set; }

        public ICommand GetModelElementsCommand { get; private set; }

        public ICommand SaveAssemlbySequenceCommand { get; private set; }

        public ICommand CopyElementIdCommand { get; private set; }

        public ICommand SelectAllOfSameTypeCommand { get; private set; }

        public ICommand HighlightLastSequenceElementCommand { get; private set; }

        public ICommand GetFollowing15ElementsCommand { get; private set; }

        public ICommand GetPrevious15ElementsCommand { get; private set; }

        public ICommand DeleteElementFromSequenceCommand { get; private set; }

        public ICommand FilterBySelectionInModelCommand { get; set; }

        public ICommand ClearActiveFilterCommand { get; private set; }

        public ICommand RemoveRowCommand { get; private set; }

        public ICommand HighlightSelectedCommand { get; private set; }

        public ICommand HighlightSelectedGroupCommand { get; private set; }

        public ICommand InsertStartGroupSeparatorCommand { get; private set; }

        public ICommand InsertEndGroupSeparatorCommand { get; private set; }

        public ICommand HighlightSelectedAvaliableElementsCommand { get; private set; }

        /// <summary>
        /// Each CanExecute predicate receives the command parameter, which is either the clicked
        /// row or the grid's selected items. The shared SelectedElementIsRevitElement_CanExecute
        /// makes the previous-15, following-15 and delete commands require a selected row that is
        /// not a separator.
        /// </summary>
        public AssemblySequenceDialogViewModel()
        {
            WindowTitle = "Order elements";
            GetModelElementsCommand = new RelayCommand(GetModelElementsCommand_Execute);
            SaveAssemlbySequenceCommand = new RelayCommand(SaveAssemlbySequenceCommand_Execute, SaveAssemlbySequenceCommand_CanExecute);
            CopyElementIdCommand = new RelayCommand(CopyElementIdCommand_Execute, CopyElementIdCommand_CanExecute);
            SelectAllOfSameTypeCommand = new RelayCommand(SelectAllOfSameTypeCommand_Execute, SelectAllOfSameTypeCommand_CanExecute);
            HighlightLastSequenceElementCommand = new RelayCommand(HighlightLastSequenceElementCommand_Execute);
            GetPrevious15ElementsCommand = new RelayCommand(GetPrevious15ElementsCommand_Execute, SelectedElementIsRevitElement_CanExecute);
            GetFollowing15ElementsCommand = new RelayCommand(GetFollowing15ElementsCommand_Execute, SelectedElementIsRevitElement_CanExecute);
            DeleteElementFromSequenceCommand = new RelayCommand(DeleteElementFromSequenceCommand_Execute, SelectedElementIsRevitElement_CanExecute);
            // Filtering by model selection is offered only while the available list has rows.
            FilterBySelectionInModelCommand = new RelayCommand(FilterBySelectionInModelCommand_Execute, (object o) => AvailableElements.Count != 0);
            // Enabled only while some filter, from search or from selection, is set on the view.
            ClearActiveFilterCommand = new RelayCommand(ClearActiveFilterCommand_Execute, (object o) => AvailableElementsCollectionView?.Filter != null);
            RemoveRowCommand = new RelayCommand(RemoveItemFromSelectionCommand_Execute, (object obj) => !(SelectedIndexSequenceElementsGrid == -1));
            HighlightSelectedCommand = new RelayCommand(HighlightSelectedCommand_Execute, HighlightSelectedCommand_CanExecute);
            HighlightSelectedGroupCommand = new RelayCommand(HighlightSelectedGroup_Execute, HighlightSelectedGroup_CanExecute);
            InsertStartGroupSeparatorCommand = new RelayCommand(InsertStartGroupSeparatorCommand_Execute, InsertStartGroupSeparatorCommand_CanExecute);
            InsertEndGroupSeparatorCommand = new RelayCommand(InsertEndGroupSeparatorCommand_Execute, InsertEndGroupSeparatorCommand_CanExecute);
            HighlightSelectedAvaliableElementsCommand = new RelayCommand(HighlightSelectedAvaliableElementsCommand_Execute, HighlightSelectedAvaliableElementsCommand_CanExecute);
            SearchAvailableElementsCommand = new RelayCommand(SearchAvailableElementsCommand_Execute, SearchAvailableElementsCommand_CanExecute);
        }

        /// <summary>
        /// Expects the available grid's selected items as an IList and ignores any other parameter.
        /// The ids of all selected rows go in one MultipleElements request.
        /// </summary>
        private void HighlightSelectedAvaliableElementsCommand_Execute(object obj)
        {
            if (obj is System.Collections.IList selectedItems)
            {
                IEnumerable<AssemblyElementViewModel> selectedElements = selectedItems.Cast<AssemblyElementViewModel>();
                SelectElementsEventHandler handler = new SelectElementsEventHandler(SelectionCommandType.MultipleElements,
                     selectedElements.Select(x => x.ElementId).ToList());
                if (AssemblySequenceHandler.BaseExternalEventHandler != null && AssemblySequenceHandler.ExternalEvent != null)
                {
                    AssemblySequenceHandler.BaseExternalEventHandler.ExecuteAction = handler;
                    AssemblySequenceHandler.ExternalEvent.Raise();
                }
            }
        }

        /// <summary>
        /// Only the first selected item is checked. For example, [element, separator] enables the
        /// command, while [separator, element] disables it.
        /// </summary>
        private bool HighlightSelectedAvaliableElementsCommand_CanExecute(object obj)
        {
            if (AvailableElements.Count == 0)
            {
                return false;
            }
            if (obj is System.Collections.IList selectedItems)
            {
                AssemblyElementViewModel el = selectedItems.Cast<AssemblyElementViewModel>().FirstOrDefault();
                if (el == null)
                {
                    return false;
                }
                if (el.IsSeparator)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Separators are simply dropped. A real element goes back to the top of the available
        /// list, index 0, so it is easy to find again.
        /// </summary>
        private void RemoveItemFromSelectionCommand_Execute(object obj)
        {
            if (SelectedIndexSequenceElementsGrid == -1)
            {
                return;
            }
            if (ElementsInSequence[SelectedIndexSequenceElementsGrid].IsSeparator)
            {
                ElementsInSequence.RemoveAt(SelectedIndexSequenceElementsGrid);
            }
            else
            {
                // On an empty list, Add and Insert(0) both place the row at index 0.
                if (AvailableElements.Count == 0)
                {
                    AvailableElements.Add(ElementsInSequence[SelectedIndexSequenceElementsGrid]);
                }
                else
                {
                    AvailableElements.Insert(0, ElementsInSequence[SelectedIndexSequenceElementsGrid]);
                }
                // The row is read before RemoveAt, because after removal the same index points at
                // the next row.
                ElementsInSequence.RemoveAt(SelectedIndexSequenceElementsGrid);
            }
            // The remaining rows are renumbered so the gap left by the removed row is not kept.
            ElementsInSequence.GenerateAssemblyNumbers();
        }

        /// <summary>
        /// Sends the ids of the sequence grid's selected rows as one MultipleElements request.
        /// </summary>
        private void HighlightSelectedCommand_Execute(object obj)
        {
            if (obj is System.Collections.IList selectedItems)
            {
                IEnumerable<AssemblyElementViewModel> selectedElements = selectedItems.Cast<AssemblyElementViewModel>();
                SelectElementsEventHandler handler = new SelectElementsEventHandler(SelectionCommandType.MultipleElements,
                     selectedElements.Select(x => x.ElementId).ToList());
                if (AssemblySequenceHandler.BaseExternalEventHandler != null && AssemblySequenceHandler.ExternalEvent != null)
                {
                    AssemblySequenceHandler.BaseExternalEventHandler.ExecuteAction = handler;
                    AssemblySequenceHandler.ExternalEvent.Raise();
                }
            }
        }

        /// <summary>
        /// Disabled only for an empty selection or a lone separator. A mixed selection, such as one
        /// separator and two elements, passes.
        /// </summary>
        private bool HighlightSelectedCommand_CanExecute(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is System.Collections.IList selectedItems)
            {
                IEnumerable<AssemblyElementViewModel> selectedElements = selectedItems.Cast<AssemblyElementViewModel>();
                if (!selectedElements.Any())
                {
                    return false;
                }
                if (selectedElements.Count() == 1 && selectedElements.First().IsSeparator)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts from the row after the selected group header and takes its GroupId. It then marks
        /// rows as selected until the GroupId changes or the list ends. The loop stops at Count
        /// before indexing, so the last group does not overflow. A header on the last row has no
        /// group to mark.
        /// </summary>
        private void HighlightSelectedGroup_Execute(object obj)
        {
            // The group id is taken from the row after the header, so the header row itself is
            // never marked.
            if (SelectedIndexSequenceElementsGrid + 1 >= ElementsInSequence.Count)
            {
                return;
            }
            int currentGroupId = ElementsInSequence[SelectedIndexSequenceElementsGrid + 1].GroupId;
            // Example: for rows [H, a(g1), b(g1), c(g2)] with H selected, currentGroupId is 1. The
            // loop marks a, b and c, stops at c, and c is then unmarked. Rows are only ever set to
            // selected here, so earlier selections elsewhere stay as they are.
            int index = SelectedIndexSequenceElementsGrid;
            do
            {
                index++;
                if (index == ElementsInSequence.Count)
                {
                    break;
                }
                ElementsInSequence[index].IsSelected = true;
            }
            while (index < ElementsInSequence.Count && ElementsInSequence[index].GroupId == currentGroupId);
            // The loop leaves one row past the group marked as selected, and it is unmarked again.
            if (index < ElementsInSequence.Count && ElementsInSequence[index].GroupId != currentGroupId)
            {
                ElementsInSequence[index].IsSelected = false;
            }
        }

        /// <summary>
        /// Enabled only when the parameter row is a group start, which is recognised by its
        /// FamilyTypeName.
        /// </summary>
        private bool HighlightSelectedGroup_CanExecute(object obj)
        {
            if (!(obj is AssemblyElementViewModel vm))
            {
                return false;
            }
            return vm.FamilyTypeName == groupStartText;
        }

        /// <summary>
        /// Inserting at the selected index puts the separator above the selected row. For example,
        /// [a, b, c] with b selected becomes [a, start, b, c].
        /// </summary>
        private void InsertStartGroupSeparatorCommand_Execute(object obj)
        {
            ElementsInSequence.Insert(SelectedIndexSequenceElementsGrid, AssemblySequenceHelper.GetGroupStartViewModel());
            ElementsInSequence.GenerateAssemblyNumbers();
        }

        /// <summary>
        /// Disabled on separator rows, so the row directly below a newly inserted separator is
        /// always an element.
        /// </summary>
        private bool InsertStartGroupSeparatorCommand_CanExecute(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (SelectedIndexSequenceElementsGrid < 0)
            {
                return false;
            }
            if ((obj as AssemblyElementViewModel).IsSeparator)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Works like the start separator: the end row goes above the selected row, and the
        /// sequence is renumbered.
        /// </summary>
        private void InsertEndGroupSeparatorCommand_Execute(object obj)
        {
            ElementsInSequence.Insert(SelectedIndexSequenceElementsGrid, AssemblySequenceHelper.GetGroupEndViewModel());
            ElementsInSequence.GenerateAssemblyNumbers();
        }

        private bool InsertEndGroupSeparatorCommand_CanExecute(object obj)
        {
            if (SelectedIndexSequenceElementsGrid < 0)
            {
                return false;
            }
            if (!(obj is AssemblyElementViewModel vm))
            {
                return false;
            }
            if (vm.IsSeparator)
            {
                return false;
            }
            return true;
        }

        private bool SelectedElementIsRevitElement_CanExecute(object obj)
        {
            if (SelectedIndexSequenceElementsGrid == -1)
            {
                return false;
            }
            if (!(obj is AssemblyElementViewModel vm))
            {
                return false;
            }
            if (vm.IsSeparator)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the element id to the clipboard as plain decimal text.
        /// </summary>
        private void CopyElementIdCommand_Execute(object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (!(obj is AssemblyElementViewModel vm))
            {
                return;
            }
            Clipboard.SetText(vm.ElementId.ToString());
        }

        private bool CopyElementIdCommand_CanExecute(object obj)
        {
            if (SelectedIndexSequenceElementsGrid == -1)
            {
                return false;
            }
            if (!(obj is AssemblyElementViewModel vm))
            {
                return false;
            }
            if (vm.IsSeparator)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends a single element id with ElementsOfSameType, leaving the choice of matching
        /// elements to the handler.
        /// </summary>
        private void SelectAllOfSameTypeCommand_Execute(object obj)
        {
            if (!(obj is AssemblyElementViewModel vm))
            {
                return;
            }
            SelectElementsEventHandler handler = new SelectElementsEventHandler(SelectionCommandType.ElementsOfSameType, vm.ElementId);
            if (AssemblySequenceHandler.BaseExternalEventHandler != null && AssemblySequenceHandler.ExternalEvent != null)
            {
                AssemblySequenceHandler.BaseExternalEventHandler.ExecuteAction = handler;
                AssemblySequenceHandler.ExternalEvent.Raise();
            }
        }

        /// <summary>
        /// Requires a non-empty sequence, a selected row and a row that is not a separator.
        /// </summary>
        private bool SelectAllOfSameTypeCommand_CanExecute(object obj)
        {
            if (ElementsInSequence.Count == 0)
            {
                return false;
            }
            if (SelectedIndexSequenceElementsGrid == -1)
            {
                return false;
            }
            if (!(obj is AssemblyElementViewModel vm))
            {
                return false;
            }
            if (vm.IsSeparator)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Has no CanExecute predicate, so it is always enabled, and it ignores its parameter.
        /// </summary>
        private void HighlightLastSequenceElementCommand_Execute(object obj)
        {
            SelectElementsEventHandler handler = new SelectElementsEventHandler(SelectionCommandType.LastInSequence);
            if (AssemblySequenceHandler.BaseExternalEventHandler != null && AssemblySequenceHandler.ExternalEvent != null)
            {
                AssemblySequenceHandler.BaseExternalEventHandler.ExecuteAction = handler;
                AssemblySequenceHandler.ExternalEvent.Raise();
            }
        }

        /// <summary>
        /// Only sends a delete request for the id. The row stays in ElementsInSequence;
        /// RemoveRowCommand is the local removal.
        /// </summary>
        private void DeleteElementFromSequenceCommand_Execute(object obj)
        {
            if (!(obj is AssemblyElementViewModel vm))
            {
                return;
            }

            DeleteElementFromSequenceEventHandler handler = new DeleteElementFromSequenceEventHandler(vm.ElementId);
            if (AssemblySequenceHandler.BaseExternalEventHandler != null && AssemblySequenceHandler.ExternalEvent != null)
            {
                AssemblySequenceHandler.BaseExternalEventHandler.ExecuteAction = handler;
                AssemblySequenceHandler.ExternalEvent.Raise();
            }
        }

        private void GetPrevious15ElementsCommand_Execute(object obj)
        {
            if (!(obj is AssemblyElementViewModel vm))
            {
                return;
            }

            // Differs from the following-15 command only in the signed count: -15 here and 15
            // there.
            SelectElementsEventHandler handler = new SelectElementsEventHandler(SelectionCommandType.MultipleElementsInSequence, vm.ElementId, -15);
            if (AssemblySequenceHandler.BaseExternalEventHandler != null && AssemblySequenceHandler.ExternalEvent != null)
            {
                AssemblySequenceHandler.BaseExternalEventHandler.ExecuteAction = handler;
                AssemblySequenceHandler.ExternalEvent.Raise();
            }
        }

        private void GetFollowing15ElementsCommand_Execute(object obj)
        {
            if (!(obj is AssemblyElementViewModel vm))
            {
                return;
            }

            SelectElementsEventHandler handler = new SelectElementsEventHandler(SelectionCommandType.MultipleElementsInSequence, vm.ElementId, 15);
            if (AssemblySequenceHandler.BaseExternalEventHandler != null && AssemblySequenceHandler.ExternalEvent != null)
            {
                AssemblySequenceHandler.BaseExternalEventHandler.ExecuteAction = handler;
                AssemblySequenceHandler.ExternalEvent.Raise();
            }
        }

        /// <summary>
        /// Clears whichever filter is set, because search and selection filters share the one
        /// Filter property.
        /// </summary>
        private void ClearActiveFilterCommand_Execute(object obj)
        {
            AvailableElementsCollectionView.Filter = null;
        }

        /// <summary>
        /// Only sets both flags. This class neither reads them nor resets them.
        /// </summary>
        private void FilterBySelectionInModelCommand_Execute(object obj)
        {
            IsGetAllElementsRequested = true;
            IsFilterBySelectedRequested = true;
        }

        /// <summary>
        /// An empty id set returns early and leaves any existing filter in place, rather than
        /// hiding every row.
        /// </summary>
        internal void SetFilterBySelectionList(HashSet<int> setOfIds)
        {
            // selection set is empty
            if (setOfIds.Count == 0)
            {
                return;
            }

            // Replaces any search filter. A row is shown only when its ElementId is in setOfIds.
            AvailableElementsCollectionView.Filter = x =>
            {
                if (!(x is AssemblyElementViewModel vm))
                {
                    // Items that are not AssemblyElementViewModel always pass the filter.
                    return true;
                }
                return setOfIds.Contains(vm.ElementId);
            };
        }

        private void GetModelElementsCommand_Execute(object obj)
        {
            IsGetAllElementsRequested = true;
        }

        private void SaveAssemlbySequenceCommand_Execute(object obj)
        {
            // Separators are left out of the dictionary, and each element is keyed by its id.
            Dictionary<int, SequenceElement> elements = GetSequenceElementsForUpdate();
            UpdateAssemblySequenceNrEventHandler handler = new UpdateAssemblySequenceNrEventHandler(ParentWindow, elements);
            // The confirmation is handed to the handler as a callback rather than shown here.
            handler.ExecuteActionAfterSelectingInstances = () =>
            {
                System.Windows.MessageBox.Show("Update complete!", "Sequence updated");
            };

            if (AssemblySequenceHandler.BaseExternalEventHandler != null && AssemblySequenceHandler.ExternalEvent != null)
            {
                AssemblySequenceHandler.BaseExternalEventHandler.ExecuteAction = handler;
                AssemblySequenceHandler.ExternalEvent.Raise();
            }
        }

        /// <summary>
        /// Enabled while the sequence has at least one row, even if every row is a separator.
        /// </summary>
        private bool SaveAssemlbySequenceCommand_CanExecute(object obj)
        {
            if (!HasElementsInSequence)
            {
                return false;
            }

            if (ElementsInSequence.Count > 0)
            {
                return true;
            }

            return false;
        }

        private void SearchAvailableElementsCommand_Execute(object obj)
        {
            // A null or blank search clears any filter, including a filter set from the model
            // selection.
            if (obj == null)
            {
                AvailableElementsCollectionView.Filter = null;
                return;
            }

            string searchText = obj.ToString();
            if (string.IsNullOrWhiteSpace(searchText))
            {
                AvailableElementsCollectionView.Filter = null;
                return;
            }

            // Matches a case-insensitive substring of FamilyTypeName. For example, "beam" matches
            // "Steel BEAM 200". This replaces any selection filter instead of combining with it.
            AvailableElementsCollectionView.Filter = x =>
            {
                if (!(x is AssemblyElementViewModel vm))
                {
                    return true;
                }

                return vm.FamilyTypeName.IndexOf(searchText, 0, StringComparison.OrdinalIgnoreCase) != -1;
            };
        }

        /// <summary>
        /// Requires a string parameter and a non-empty available list. An empty string passes here
        /// and then clears the filter in Execute.
        /// </summary>
        private bool SearchAvailableElementsCommand_CanExecute(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is string))
            {
                return false;
            }

            if (AvailableElements.Count == 0)
            {
                return false;
            }

            return true;
        }

        private Dictionary<int, SequenceElement> GetSequenceElementsForUpdate()
        {
            // The default view's SourceCollection is ElementsInSequence itself, so rows are read
            // in their current order.
            ObservableSelectionCollection observable = CollectionViewSource.GetDefaultView(ElementsInSequence).SourceCollection as ObservableSelectionCollection;
            Dictionary<int, SequenceElement> elements = new Dictionary<int, SequenceElement>();
            foreach (var item in observable)
            {
                if (item.IsSeparator)
                {
                    continue;
                }
                // If TryParse fails, seqNr stays 0, so an empty or non-numeric stored number
                // becomes PreviousSequenceNumber 0.
                int.TryParse(item.AssemblySequenceNumber, out int seqNr);
                // Dictionary.Add throws on a repeated key, so each ElementId may appear only once
                // among the non-separator rows.
                elements.Add(item.ElementId,
                    new SequenceElement()
                    {
                        ElementId = item.ElementId,
                        SequenceNumber = item.GeneratedAssemblySequenceNumber,
                        InGroup = item.InGroup,
                        GroupId = item.GroupId,
                        PreviousSequenceNumber = seqNr
                    });
            }
            return elements;
        }

        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            // Uses the default handler's drag feedback unchanged.
            GongSolutions.Wpf.DragDrop.DragDrop.DefaultDropHandler.DragOver(dropInfo);
        }

        /// <summary>
        /// The default handler moves the item first. Numbers are then regenerated when the
        /// sequence gains or loses rows, not for a move within the available list.
        /// </summary>
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            GongSolutions.Wpf.DragDrop.DragDrop.DefaultDropHandler.Drop(dropInfo);
            // Equals on these collections compares references, so the check holds only for the
            // ElementsInSequence instance held now. A move within the sequence also matches both
            // sides and renumbers.
            if (dropInfo.TargetCollection.Equals(ElementsInSequence) || dropInfo.DragInfo.SourceCollection.Equals(ElementsInSequence))
            {
                ElementsInSequence.GenerateAssemblyNumbers();
            }
        }

        /// <summary>
        /// Does nothing on enter or leave; all drop behaviour is in DragOver and Drop.
        /// </summary>
        public void DragEnter(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
        {
            return;
        }

        public void DragLeave(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
        {
            return;
        }
    }
}
