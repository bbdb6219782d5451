using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI;

namespace ReversibleBIMModule.UI.ViewModels
{
    /// <summary>
    /// Describes one connection row: an element, its connection subtype as an int, the colour
    /// looked up for that subtype and a foreground flag. Setting ConnectionType cascades into
    /// ConnectionColor and then ColorRowForeground.
    /// </summary>
    public class SingleConnectionViewModel : ViewModelBase
    {
        private bool colorRowForeground;
        private int connectionType;
        private string connectionColor;

        public RbmCommon.Models.ElementInfo ElementBasicInfo { get; set; }

        public int ConnectionType
        {
            get => connectionType;
            set
            {
                // Stored before the colour is set, because the ConnectionColor setter reads
                // ConnectionType to compute the foreground flag.
                connectionType = value;
                OnPropertyChanged("ConnectionType");

                // The int is cast to the enum and its name is used as the key, e.g. the value of
                // Class_0 looks up "Class_0".
                var connectionSubType = (ConnectionSubType)value;
                ConnectionColor = ConnectionSubTypesColors.ConnectionColorAsRGBString[connectionSubType.ToString()];
            }
        }

        public string ConnectionColor
        {
            get => connectionColor;
            set
            {
                connectionColor = value;
                OnPropertyChanged("ConnectionColor");
                // True for subtypes at or after Class_0 in enum order.
                ColorRowForeground = ConnectionType >= (int)ConnectionSubType.Class_0;
            }
        }

        public bool ColorRowForeground
        {
            get => colorRowForeground;
            set
            {
                colorRowForeground = value;
                OnPropertyChanged("ColorRowForeground");
            }
        }

        public SingleConnectionViewModel(ElementInfo elementBasicInfo, int connectionType)
        {
            ElementBasicInfo = elementBasicInfo;
            ConnectionType = connectionType;
        }
    }
}
