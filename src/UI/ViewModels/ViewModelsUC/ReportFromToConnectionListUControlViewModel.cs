/*
 * Backs a bound list of ReusePotentialElement items and the index of the selected row. Both
 * setters notify on every assignment, with no equality check. The list is a plain List, so the
 * view learns of changes only when a new list is assigned.
 */
using RbmCommon.Models;
using RbmCommon.UI;
using System.Collections.Generic;

namespace ReversibleBIMModule.UI.ViewModels.ViewModelsUC
{
    /// <summary>
    /// <c>ReportFromToConnectionListUControlViewModel</c>
    /// </summary>
    public class ReportFromToConnectionListUControlViewModel : ViewModelBase
    {
        private int selectedIndexProperty;

        private List<ReusePotentialElement> reportElements = new List<ReusePotentialElement>();

        public List<ReusePotentialElement> ReportElements
        {
            get
            {
                return reportElements;
            }
            set
            {
                reportElements = value;
                OnPropertyChanged("ReportElements");
            }
        }

        public int SelectedIndexProperty
        {
            get
            {
                return selectedIndexProperty;
            }
            set
            {
                selectedIndexProperty = value;
                OnPropertyChanged("SelectedIndexProperty");
            }
        }
    }
}
