using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.UI.Dialogs;
using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI;
using RbmDataExporter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ReversibleBIMModule.UI.ViewModels
{
    /// <summary>
    /// Class <c>ViewRBModuleDataViewModel</c> displays the element's connections
    /// </summary>
    public class ViewRBModuleDataViewModel : ViewModelBase
    {
        /// <summary>
        /// Dictionary storing the connections of the selected element
        /// The dictionary consists of a pair of an element Id and the connection type
        /// Example: Column Id 1 - connection type 0
        /// </summary>
        private Dictionary<int, int> elementConnections = new Dictionary<int, int>();

        /// <summary>
        /// The information of the element to display
        /// </summary>
        private ElementInfo elementBasicInfo;

        /// <summary>
        /// Represents the index of the selected data grid row
        /// </summary>
        private int selectedIndexProperty;

        /// <summary>
        /// Hazard type of the selected element's material
        /// </summary>
        private string hazard;

        /// <summary>
        /// RevitModeldata containing all the relevant data about the model, project, app etc.
        /// </summary>
        private readonly RevitModelData revitModelData;

        /// <summary>
        /// List of the selected data grid rows, supporting multiselect
        /// </summary>
        public List<SingleConnectionViewModel> SelectedRows { get; set; } = new List<SingleConnectionViewModel>();

        /// <summary>
        /// Connections of the selected element
        /// </summary>
        public ObservableCollection<SingleConnectionViewModel> SingleElementConnections { get; set; } = new ObservableCollection<SingleConnectionViewModel>();

        /// <summary>
        /// Header of the connection list
        /// </summary>
        public string ElementConnectionGroupHeader { get; private set; }

        /// <summary>
        /// Controls the visibility of command buttons part of the view
        /// </summary>
        public Visibility ShowCommandButtons { get; set; }

        /// <summary>
        /// Dictionary storing the connections of the selected element
        /// The dictionary consists of a pair of an element Id and the connection type
        /// Example: Column Id 1 - connection type 0
        /// </summary>
        public Dictionary<int, int> ElementConnections { get { return elementConnections; } }

        /// <summary>
        /// The information of the element to display
        /// </summary>
        public ElementInfo ElementBasicInfo
        {
            get
            { 
                return elementBasicInfo;
            }
            set 
            { 
                elementBasicInfo = value;
                OnPropertyChanged("ElementBasicInfo");
            }
        }

        /// <summary>
        /// Hazard type of the selected element's material
        /// </summary>
        public string Hazard
        {
            get { return hazard; }
            set
            {
                hazard = value;
                OnPropertyChanged("Hazard");
            }
        }

        /// <summary>
        /// Represents the index of the selected data grid row
        /// </summary>
        public int SelectedIndexProperty
        {
            get { return selectedIndexProperty; }
            set 
            {
                selectedIndexProperty = value;
                OnPropertyChanged("SelectedIndexProperty");
            }
        }

        public RelayCommand EditConnectionCommand { get; private set; }

        /// <summary>
        /// Command for sending the selected elements to Revit UI
        /// </summary>
        public ICommand SelectElementCommand { get; private set; }

        public ICommand CancelButtonClickCommand { get; private set; }

        public ICommand OkButtonClickCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the class <see cref="ViewRBModuleDataViewModel"/>
        /// </summary>
        /// <param name="elementBasicInfo">Basic information about the selected element</param>
        /// <param name="connections">Collection holding the connections</param>
        /// <param name="visibility">Sets the visibility of the command buttons: Ok and Cancel</param>
        public ViewRBModuleDataViewModel(RevitModelData revitModelData, ElementInfo elementBasicInfo, List<SingleConnectionViewModel> connections, Visibility visibility = Visibility.Collapsed)
        {
            // The header defaults to the read-only title and switches to the copy title whenever
            // the Ok/Cancel buttons are shown, so one view serves both the viewer and the copy
            // dialog.
            ElementConnectionGroupHeader = "Element connections";
            this.ShowCommandButtons = visibility;
            if (visibility != Visibility.Collapsed)
            {
                ElementConnectionGroupHeader = "Select connections for copying";
            }
            this.revitModelData = revitModelData;
            this.ElementBasicInfo = elementBasicInfo;

            foreach (SingleConnectionViewModel connection in connections)
            {
                // Any connection type at or above FromConnection marks the element's hazard as
                // "Connection"; a hazardous material checked below overwrites this.
                if (connection.ConnectionType >= (int)ConnectionType.FromConnection)
                {
                    this.Hazard = "Connection";
                }

                // NoConnection entries are dropped from both the grid and the dictionary, so
                // ElementConnections only ever holds real connections.
                if (connection.ConnectionType != (int)ConnectionType.NoConnection)
                {
                    SingleElementConnections.Add(connection);
                    // Dictionary.Add throws if two connections share an element Id, so the input
                    // list must hold each connected element once.
                    elementConnections.Add(connection.ElementBasicInfo.ElementId, connection.ConnectionType);
                }
            }

            // Material hazard is applied last so it takes precedence over the "Connection" hazard
            // set in the loop.
            if (this.ElementBasicInfo.Material != null && this.ElementBasicInfo.Material.IsHazardousMaterial)
            {
                this.Hazard = this.ElementBasicInfo.Material.GetMaterialHazardTypeString();
            }

            // Editing shares the select command's CanExecute, so both need a selected row and a
            // SingleConnectionViewModel parameter.
            this.EditConnectionCommand = new RelayCommand(EditConnectionHandler, SelectElementCommand_CanExecute);
            this.SelectElementCommand = new RelayCommand(SelectElementCommand_Execute, SelectElementCommand_CanExecute);

            // Without a material RemainingLifecycle stays 0.
            if (ElementBasicInfo.Material != null)
            {
                // A non-zero renovation year replaces the project build date as the start of the
                // service life. Example: lifecycle 50, renovated 2000, current year 2030 gives 50
                // - 2030 + 2000 = 20; the result goes negative once the life is exceeded.
                if (ElementBasicInfo.RenovationYear != 0)
                {
                    this.RemainingLifecycle = ElementBasicInfo.Material.TechnicalLifecycle - DateTime.Now.Year + ElementBasicInfo.RenovationYear;
                }
                else
                {
                    this.RemainingLifecycle = ElementBasicInfo.Material.TechnicalLifecycle - DateTime.Now.Year + revitModelData.ProjectBuiltDate;
                }
            }

            this.CancelButtonClickCommand = new RelayCommand(x =>
            {
                DialogResult = false;
            });

            this.OkButtonClickCommand = new RelayCommand(OkButtonClickCommand_Execute);
        }

        private void OkButtonClickCommand_Execute(object obj)
        {
            // In the plain viewer (buttons not visible) Ok just closes; the empty-selection prompt
            // only applies to the copy dialog.
            if (this.ShowCommandButtons != Visibility.Visible)
            {
                DialogResult = true;
                return;
            }
            // An empty selection in copy mode asks whether to copy everything; answering No leaves
            // the dialog open.
            if (this.SelectedRows != null && this.SelectedRows.Count == 0)
            {
                MessageBoxResult result = System.Windows.MessageBox.Show("You didn't select any connection type.\nDo you want to copy all connections?",
                                          "Empty selection",
                                          MessageBoxButton.YesNo,
                                          MessageBoxImage.Question);
                
                if (result != MessageBoxResult.Yes)
                { 
                    return;
                }
                // Filling SelectedRows with every listed connection makes the caller copy all of
                // them.
                for (int i = 0; i < this.SingleElementConnections.Count; i++)
                {
                    this.SelectedRows.Add(this.SingleElementConnections[i]);
                }
            }
            DialogResult = true;
        }

        /// <summary>
        /// Sends collected element Ids to Revit for selection
        /// </summary>
        private void SelectElementCommand_Execute(object obj)
        {
            if (!(obj is SingleConnectionViewModel))
            {
                return;
            }
            // The shown element itself is selected in Revit together with every selected row, not
            // only the clicked one.
            var elementIds = new List<int> { this.elementBasicInfo.ElementId };
            elementIds.AddRange(SelectedRows.Select(x => x.ElementBasicInfo.ElementId));
            CommonRevitAPIMethods.SelectElements(revitModelData, elementIds);
        }

        /// <summary>
        /// Determines if the user can activate the SelectElementCommand command
        /// </summary>
        private bool SelectElementCommand_CanExecute(object obj)
        {
            // -1 is the grid's index when no row is selected.
            if (SelectedIndexProperty == -1)
            {
                return false;
            }

            if (!(obj is SingleConnectionViewModel))
            {
                return false;
            }
            return true;
        }

        private void EditConnectionHandler(object obj)
        {
            if (obj == null)
            {
                return;
            }

            if (!(obj is SingleConnectionViewModel selectedElement))
            {
                return;
            }

            ConnectionSubType tempSubType = (ConnectionSubType)selectedElement.ConnectionType;

            // With several rows selected the dialog is preset with their shared subtype, or
            // Unknown when they differ; with one or none it is preset with the clicked row's.
            if (SelectedRows.Count > 1)
            {
                if(SelectedRows.TrueForAll(x => x.ConnectionType == SelectedRows[0].ConnectionType))
                {
                    tempSubType = (ConnectionSubType)SelectedRows[0].ConnectionType;
                }
                else
                {
                    tempSubType = ConnectionSubType.Unknown;
                }
            }

            ConnectionTypeDialogViewModel connectionTypeViewModel =
                new ConnectionTypeDialogViewModel(ElementBasicInfo,
                                                  selectedElement.ElementBasicInfo,
                                                  tempSubType,
                                                  true);
            using (ConnectionTypeDialog connectionTypeDialog = new ConnectionTypeDialog(connectionTypeViewModel))
            {
                // Closing or cancelling the dialog leaves every connection unchanged.
                if (connectionTypeDialog.ShowDialog() == false)
                {
                    return;
                }
            }

            // A result of DeleteConection means the connections were deleted, so the rows are
            // removed from the grid instead of updated.
            if (ConnectionTypeHelper
                .UpdateConnectionOnMultipleElements(revitModelData,
                                                   this.ElementBasicInfo.ElementId,
                                                   this.SelectedRows.Select(x => x.ElementBasicInfo.ElementId).ToList(),
                                                   connectionTypeViewModel.DeleteConnection,
                                                   connectionTypeViewModel.CheckedSubType) == ConnectionSubType.DeleteConection)
            {
                foreach (SingleConnectionViewModel item in this.SelectedRows)
                    this.SingleElementConnections.Remove(item);
            }
            else
            {
                foreach (SingleConnectionViewModel item in this.SelectedRows)
                {
                    // The hazard check reads the new connection type.
                    if ((int)connectionTypeViewModel.CheckedSubType >= (int)ConnectionType.FromConnection)
                    {
                        this.Hazard = "Connection";
                    }
                    item.ConnectionType = (int)connectionTypeViewModel.CheckedSubType;
                }
            }
        }

        /// <summary>
        /// Service years left, computed once in the constructor; it does not raise change
        /// notifications.
        /// </summary>
        public int RemainingLifecycle { get; private set; }

    }
}
