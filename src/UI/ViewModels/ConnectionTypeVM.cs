/*
 * Middle node of the connection tree: one connection type with its description text, its list of
 * subtype leaves and an expanded flag. The dialog's tree builder fills the leaves and expands only
 * the type holding the pre-selected subtype.
 */
using System.Collections.Generic;
using RbmCommon.Helpers.Description;
using RbmCommon.Models;
using RbmCommon.UI;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class ConnectionTypeVM : ViewModelBase
    {
        private bool isExpanded;
        private string connectionTypeName;
        private List<ConnectionSubTypeVM> connectionSubTypes;

        public List<ConnectionSubTypeVM> ConnectionSubTypesVM
        {
            get => connectionSubTypes;
            set
            {
                connectionSubTypes = value;
                OnPropertyChanged("ConnectionSubTypesVM");
            }
        }

        public string ConnectionTypeName
        {
            get => connectionTypeName;
            // No change notification is raised; the name comes from the enum description in the
            // constructor.
            set { connectionTypeName = value; }
        }

        public bool IsNodeExpanded
        {
            get => isExpanded;
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsNodeExpanded");
            }
        }

        public ConnectionType ConnectionType { get; }

        public ConnectionTypeVM(ConnectionType connectionType)
        {
            ConnectionTypeName = SystemEnumDescription.GetSystemEnumDescription(connectionType);
            ConnectionType = connectionType;
        }
    }
}
