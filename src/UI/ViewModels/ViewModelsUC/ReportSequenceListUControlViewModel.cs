/*
 * Backs a bound list of ElementReportData rows and the index of the selected row. Each setter
 * notifies on every assignment, even when the value is unchanged. The list is a plain List, so the
 * view sees changes only when a new list is assigned to ReportElements.
 */
using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI;
using System.Collections.Generic;

namespace ReversibleBIMModule.UI.ViewModels.ViewModelsUC
{
    /// <summary>
    /// Class <c>ReportSequenceListUControlViewModel</c>
    /// </summary>
    public class ReportSequenceListUControlViewModel : ViewModelBase
    {
        private int selectedIndexProperty;

        private List<ElementReportData> reportElements = new List<ElementReportData>();

        public List<ElementReportData> ReportElements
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
