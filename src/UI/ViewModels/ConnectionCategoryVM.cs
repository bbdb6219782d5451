/*
 * Holds one top-level node of the connection tree: a connection category with its display text,
 * the list of connection-type nodes below it and an expanded flag bound to the view. The dialog's
 * tree builder fills ConnectionTypeVM after construction.
 */
using System.Collections.Generic;
using RbmCommon.Helpers.Description;
using RbmCommon.Models;
using RbmCommon.UI;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class ConnectionCategoryVM : ViewModelBase
    {
        private string categoryName;
        private List<ConnectionTypeVM> connectionTypes;
        private bool isExpanded;

        public List<ConnectionTypeVM> ConnectionTypeVM
        {
            get => connectionTypes;
            set
            {
                connectionTypes = value;
                OnPropertyChanged("ConnectionTypeVM");
            }
        }

        public string CategoryName
        {
            get => categoryName;
            // No change notification is raised; the name is set once in the constructor from the
            // enum's description.
            set { categoryName = value; }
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

        public ConnectionCategory ConnectionCategory { get; }

        public ConnectionCategoryVM(ConnectionCategory connectionCategory)
        {
            // Category nodes always start expanded; the tree builder decides expansion only for
            // the type nodes below them.
            IsNodeExpanded = true;
            CategoryName = SystemEnumDescription.GetSystemEnumDescription(connectionCategory);
            ConnectionCategory = connectionCategory;
        }
    }
}
