/*
 * Builds a connection matrix of the given elements in a DataTable: one row per element and, after
 * two fixed columns, one column per element key. GenerateTable first appends the columns and
 * records each key's column index. It then fills each row with the sequence number, the ID, the
 * subtype name in each partner's column and an asterisk in the element's own column.
 */
using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ReversibleBIMModule.UI.ViewModels.ViewModelsUC
{
    /// <summary>
    /// <c>ReportIntermediaryConnectionsUControlViewModel</c>
    /// </summary>
    public class ReportIntermediaryConnectionsUControlViewModel : ViewModelBase
    {
        /// <summary>
        /// The connection matrix between the elements.
        /// 
        /// The structure of the DataTable is as follows:<br/>
        ///
        /// | Sequence # | Element ID | element IDs 
        /// |-           | -          | 1|2|3|4|...
        /// </summary>
        public DataTable IntermediaryConnectionsTable { get; set; }

        /// <summary>
        /// Create a new instance of ReportIntermediaryConnectionsUControlViewModel
        /// </summary>
        public ReportIntermediaryConnectionsUControlViewModel() : base()
        {
            this.IntermediaryConnectionsTable = new DataTable();
            this.IntermediaryConnectionsTable.Columns.Add("Sequence no", typeof(int));
            this.IntermediaryConnectionsTable.Columns.Add("ID", typeof(int));
        }

        /// <summary>
        /// Method to generate a table of the intermeidray connections
        /// 
        /// </summary>
        public void GenerateTable(Dictionary<int, ReusePotentialElement> reusePotentialElements)
        {
            // The constructor's two columns make this 2 on a new table, so element columns start
            // at index 2 and rowData[0] and rowData[1] match "Sequence no" and "ID".
            int indexOffset = this.IntermediaryConnectionsTable.Columns.Count;
            Dictionary<int, int> elementIdColumnIndex = new Dictionary<int, int>();
            int currentColumn = indexOffset;
            foreach (var element in reusePotentialElements )
            {
                this.IntermediaryConnectionsTable.Columns.Add(element.Key.ToString());
                elementIdColumnIndex.Add(element.Key, currentColumn);
                ++currentColumn;
            }

            // Maps each ConnectionSubType value to its name so stored ints show as text; a
            // connection value with no matching member throws KeyNotFoundException.
            Dictionary<int, string> subTypes = Enum.GetValues(typeof(ConnectionSubType)).OfType<ConnectionSubType>()
                .ToDictionary(x => (int)x, y => y.ToString());

            System.Object[] rowData = new System.Object[(reusePotentialElements.Count + indexOffset)];
            foreach (var element in reusePotentialElements )
            {
                rowData[0] = element.Value.SequenceNumber;
                rowData[1] = element.Value.ElementId;
                foreach (var connection in element.Value.ElementConnections)
                {
                    // Every connection key must be one of the passed keys, or the lookup throws;
                    // with keys 5 and 9 at columns 2 and 3, element 5's link to 9 goes in column
                    // 3.
                    rowData[elementIdColumnIndex[connection.Key]] = subTypes[connection.Value];
                }
                rowData[elementIdColumnIndex[element.Key]] = "*";
                this.IntermediaryConnectionsTable.Rows.Add(rowData);
                // A fresh array keeps the previous element's subtype names out of cells that this
                // element leaves empty.
                rowData = new System.Object[(reusePotentialElements.Count + indexOffset)];
            }
        }
    }
}
