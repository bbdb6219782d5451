/*
 * Holds the flat list of RBIM name and value pairs shown in a pane. The setter skips the change
 * notice when the same list instance is assigned again, so showing new values needs a new list
 * rather than edits to the old one.
 */
using RbmCommon.UI;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Models;
using System.Collections.Generic;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class RbimPaneViewModel : ViewModelBase
    {
        private List<RbimParameter> rbimProperties;

        public List<RbimParameter> RbimProperties
        {
            get => rbimProperties;
            set
            {
                if (rbimProperties == value)
                {
                    return;
                }
                rbimProperties = value;
                OnPropertyChanged("RbimProperties");
            }
        }
    }

    /// <summary>
    /// Representation of a flat RBIM parameter for UI binding
    /// </summary>
    public class RbimParameter
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
