/*
 * Drives the dialog that creates, edits or deletes a connection between two elements. The
 * constructor turns the previous connection into its non-hazardous form, builds a three-level tree
 * of category, type and subtype nodes with that subtype pre-checked, and derives the title, button
 * text and initial validity from it. Checkbox clicks go through CheckConnectionType so the old
 * choice is unchecked, then recompute IsValidForUpdate, which together with DeleteConnection gates
 * the action command. CheckedSubType reads the choice back from the tree and re-applies the
 * hazardous mapping when that flag is set.
 */
using System.Linq;
using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI;
using System.Collections.Generic;
using System.Windows.Input;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class ConnectionTypeDialogViewModel : ViewModelBase
    {
        private ElementInfo revitElementA;
        private ElementInfo revitElementB;
        private ConnectionSubTypeVM currentConnectionType;
        private List<ConnectionCategoryVM> categories;
        private List<string> colorPalette;
        /// <summary>
        /// Remembers the button text shown before delete mode so it can be put back when delete
        /// mode is switched off.
        /// </summary>
        private string previousActionButtonContent = null;
        private bool deleteConnection;
        private bool isValidForUpdate;

        /// <summary>
        /// Checks if current connection is valid for update
        /// </summary>
        public bool IsValidForUpdate
        {
            get => isValidForUpdate;
            set
            {
                isValidForUpdate = value;
                OnPropertyChanged("IsValidForUpdate");
            }
        }

        /// <summary>
        /// Set to true or false if connection will delete after initiation
        /// </summary>
        public bool DeleteConnection
        {
            get => deleteConnection; set
            {
                deleteConnection = value;
                OnPropertyChanged("DeleteConnection");
                // Switching on stores the current text and shows the delete label; switching off
                // restores the stored text. The action command's can-execute check also reads this
                // flag.
                if (deleteConnection)
                {
                    previousActionButtonContent = ActionButtonContent;
                    ActionButtonContent = "Delete connection";
                }
                else
                {
                    ActionButtonContent = previousActionButtonContent;
                }
            }
        }


        private bool isHazardousConnection = false;

        public bool IsHazardousConnection
        {
            get => isHazardousConnection; set
            {
                isHazardousConnection = value;
                OnPropertyChanged("IsHazardousConnection");
            }
        }

        private string actionButtonContent = "Connect elements";
        /// <summary>
        /// Text of button which execute command: Connect elements, Update connection
        /// </summary>
        public string ActionButtonContent {
            get => actionButtonContent; set
            {
                actionButtonContent = value;
                OnPropertyChanged("ActionButtonContent");
            }
        }

        /// <summary>
        /// Tree view of categories with connections
        /// </summary>
        public List<ConnectionCategoryVM> Categories
        {
            get => categories;
            set
            {
                categories = value;
                OnPropertyChanged("Categories");
            }
        }

        /// <summary>
        /// Choosed connection
        /// </summary>
        public ConnectionSubType CheckedSubType
        {
            get
            {
                // Returns the first checked leaf found in category, type, subtype order, so the
                // result comes from the tree rather than from CurrentConnectionType; Categories
                // must already be built.
                foreach (var category in Categories)
                {
                    foreach (var connectionType in category.ConnectionTypeVM)
                    {
                        foreach (var connectionSubtype in connectionType.ConnectionSubTypesVM)
                        {
                            if (connectionSubtype.IsChecked)
                            {
                                // With the hazardous flag set, the checked subtype is mapped to
                                // its hazardous equivalent, the reverse of the mapping done in the
                                // constructor.
                                return IsHazardousConnection
                                    ? ConnectionSubTypeMapper.GetEquivalentHazardousConnection(connectionSubtype.ConnectionSubType)
                                    : connectionSubtype.ConnectionSubType;
                            }
                        }
                    }
                }
                // When no leaf is checked the result is Unchecked.
                return ConnectionSubType.Unchecked;
            }
        }

        /// <summary>
        /// First element to connect
        /// </summary>
        public ElementInfo SelectedElement1
        {
            get => revitElementA;
            set
            {
                revitElementA = value;
                OnPropertyChanged("SelectedElement1");
            }
        }

        /// <summary>
        /// Second element to connect
        /// </summary>
        public ElementInfo SelectedElement2
        {
            get => revitElementB;
            set
            {
                revitElementB = value;
                OnPropertyChanged("SelectedElement2");
            }
        }

        /// <summary>
        /// Choosed <see cref="ConnectionSubTypeVM"/>
        /// </summary>
        public ConnectionSubTypeVM CurrentConnectionType
        {
            get => currentConnectionType;
            private set
            {
                currentConnectionType = value;
                OnPropertyChanged("CurrentConnectionType");
            }
        }

        /// <summary>
        /// Set current connection and uncheck previous connection checkbox
        /// </summary>
        /// <param name="connectionSubTypeVM"></param>
        public void CheckConnectionType(ConnectionSubTypeVM connectionSubTypeVM)
        {
            // When the clicked node is now unchecked, the current connection becomes a new
            // Unchecked placeholder that is not part of the tree.
            if (!connectionSubTypeVM.IsChecked)
            {
                CurrentConnectionType = new ConnectionSubTypeVM(ConnectionSubType.Unchecked);
            }
            else
            {
                // The previously current node is unchecked before the new one is checked, so the
                // earlier choice loses its check mark; CurrentConnectionType is never null here
                // because the constructor assigns it before the tree is built.
                CurrentConnectionType.IsChecked = false;
                connectionSubTypeVM.IsChecked = true;
                CurrentConnectionType = connectionSubTypeVM;
            }
        }

        /// <summary>
        /// List with color structure
        /// </summary>
        public List<string> ColorPalette
        {
            get => colorPalette;
            set
            {
                colorPalette = value;
                OnPropertyChanged("ColorPalette");
            }
        }

        public ICommand ButtonUpdateClickCommand { get; set; }
        public ICommand CheckBoxClickCommand { get; set; }

        public ConnectionTypeDialogViewModel(ElementInfo firstElement, ElementInfo secondElement, ConnectionSubType previousConnection, bool isEditMode)
        {
            // A hazardous previous connection is replaced by its non-hazardous equivalent for the
            // tree, and the hazardous flag records the difference; an unchanged value leaves the
            // flag false.
            var nonHazardousConnection = ConnectionSubTypeMapper.GetEquivalentNonHazardousConnection(previousConnection);
            if (nonHazardousConnection != previousConnection)
            {
                IsHazardousConnection = true;
                previousConnection = nonHazardousConnection;
            }

            SelectedElement1 = firstElement;
            SelectedElement2 = secondElement;
            // The first two colours of the mapping are left out of the palette.
            ColorPalette = ConnectionSubTypesColors.ConnectionColorAsRGBString.Values.Skip(2).ToList();

            // The title reads "Connect elements" only outside edit mode and when the previous
            // subtype lies below ConnectionsNotCreatedInProject; every other case is treated as
            // editing.
            if (!isEditMode && previousConnection < ConnectionSubType.ConnectionsNotCreatedInProject)
            {
                WindowTitle = "Connect elements";
            }
            else
            {
                WindowTitle = "Edit connection between elements";
            }

            // The action needs a checked subtype unless the connection is deleted.
            ButtonUpdateClickCommand = new RelayCommand(OnUpdateConnectionButtonClick, o => IsValidForUpdate || DeleteConnection);
            CheckBoxClickCommand = new RelayCommand(OnCheckBoxClick);

            // Assigned before the tree is built so CheckConnectionType always has a current node
            // to uncheck; CreateCategoriesTree replaces it with the tree's own node when the
            // previous subtype is found there.
            CurrentConnectionType = new ConnectionSubTypeVM(previousConnection);
            CreateCategoriesTree(previousConnection);

            // Same condition as the title's edit branch, so button text and title agree.
            if (isEditMode || previousConnection >= ConnectionSubType.ConnectionsNotCreatedInProject)
            {
                ActionButtonContent = "Update connection";
            }

            // Unchecked gives true, a subtype below ConnectionsNotCreatedInProject gives false,
            // and any other subtype gives true.
            IsValidForUpdate = previousConnection == ConnectionSubType.Unchecked
                ? true
                : previousConnection < ConnectionSubType.ConnectionsNotCreatedInProject
                    ? false
                    : true;
        }

        private void OnCheckBoxClick(object obj)
        {
            // Clicks that carry no node as parameter are ignored.
            if (obj == null) return;
            CheckConnectionType(obj as ConnectionSubTypeVM);
            // After a click, validity depends only on where the new current subtype lies relative
            // to ConnectionsNotCreatedInProject; after an uncheck that is the Unchecked
            // placeholder.
            IsValidForUpdate = CurrentConnectionType.ConnectionSubType >= ConnectionSubType.ConnectionsNotCreatedInProject
                ? true : false;
        }

        private void OnUpdateConnectionButtonClick(object obj)
        {
            // Only closes the dialog with a positive result; the choice itself stays in
            // CheckedSubType, DeleteConnection and IsHazardousConnection.
            DialogResult = true;
        }

        /// <summary>
        /// Create tree view structure to mapped to <see cref="Categories"/>
        /// </summary>
        /// <param name="choosedConnectionType">connection type have to be marked in categories</param>
        private void CreateCategoriesTree(ConnectionSubType choosedConnectionType)
        {
            // Set when any subtype of the current type matches the chosen one and reset after each
            // type, so only the type node holding the chosen subtype is expanded.
            var markSubTypeCategory = false;
            var categories = new List<ConnectionCategoryVM>();
            foreach (var category in ConnectionTypesByCategoryHierarchy.SubTypesByCategory)
            {
                var concreteconnectionCategory = new ConnectionCategoryVM(category.Key);
                concreteconnectionCategory.ConnectionTypeVM = new List<ConnectionTypeVM>();

                foreach (var connectionType in category.Value)
                {
                    var concreteconnectionType = new ConnectionTypeVM(connectionType.Key);
                    concreteconnectionType.ConnectionSubTypesVM = new List<ConnectionSubTypeVM>();

                    foreach (var connectionSubType in connectionType.Value)
                    {
                        var markSubType = connectionSubType == choosedConnectionType;
                        var concreteconnectionSubType = new ConnectionSubTypeVM(connectionSubType, markSubType);

                        if (markSubType)
                        {
                            // Points the current connection at the tree's own node, so a later
                            // click unchecks the node the user actually sees.
                            CurrentConnectionType = concreteconnectionSubType;
                        }

                        concreteconnectionType.ConnectionSubTypesVM.Add(concreteconnectionSubType);
                        markSubTypeCategory |= markSubType;
                    }

                    concreteconnectionType.IsNodeExpanded = markSubTypeCategory;
                    markSubTypeCategory = false;
                    concreteconnectionCategory.ConnectionTypeVM.Add(concreteconnectionType);
                }

                categories.Add(concreteconnectionCategory);
            }

            // The finished list is assigned once, raising a single Categories change.
            Categories = categories;
        }
    }
}
