/*
 * Represents one selectable leaf of the connection tree: a connection subtype with its description
 * text, a checked state and, from the first constructor, a colour string looked up by the enum's
 * name. The dialog's CheckConnectionType keeps IsChecked in step across leaves when the user
 * clicks.
 */
using RbmCommon.Helpers.Description;
using RbmCommon.Models;
using RbmCommon.UI;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class ConnectionSubTypeVM : ViewModelBase
    {
        private string connectionSubTypeName;
        private bool isChecked;
        private string connectionColor;

        public string ConnectionSubTypeName
        {
            get => connectionSubTypeName;
            set { connectionSubTypeName = value; }
        }

        public ConnectionSubType ConnectionSubType { get; }

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public string ConnectionColor
        {
            get => connectionColor;
            set
            {
                connectionColor = value;
                OnPropertyChanged("ConnectionColor");
            }
        }

        public ConnectionSubTypeVM(ConnectionSubType connectionSubType, bool checkNode = false)
        {
            // The flag can only switch the box on; when false, IsChecked keeps its default of
            // false.
            if (checkNode)
            {
                IsChecked = true;
            }

            ConnectionColor = ConnectionSubTypesColors.ConnectionColorAsRGBString[connectionSubType.ToString()];
            ConnectionSubType = connectionSubType;
            ConnectionSubTypeName = SystemEnumDescription.GetSystemEnumDescription(connectionSubType);
        }

        /// <summary>
        /// A call with a single argument binds to this constructor rather than the one with the
        /// optional flag, so ConnectionColor stays unset here; the dialog uses this form for its
        /// placeholder current connection.
        /// </summary>
        public ConnectionSubTypeVM(ConnectionSubType connectionSubType)
        {
            IsChecked = false;
            ConnectionSubType = connectionSubType;
            ConnectionSubTypeName = SystemEnumDescription.GetSystemEnumDescription(connectionSubType);
        }
    }
}
