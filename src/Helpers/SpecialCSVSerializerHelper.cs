/*
 * Writes reuse-potential elements as a CSV connection matrix. A header row lists the element ids,
 * then one row per element follows in the same dictionary order, holding its sequence number, its
 * id and, in each column, the ConnectionSubType name linking it to that column's element, with '*'
 * in its own column and blanks elsewhere.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RbmCommon.Models;
using ReversibleBIMModule.Models;

namespace ReversibleBIMModule.Helpers
{
    internal static class SpecialCSVSerializerHelper
    {
        internal static void SerializeToIntermediaryMatrix(string filePath, Dictionary<int, ReusePotentialElement> reusePotentialElements)
        {
            var csvContent = new StringBuilder();
            var columnIndexByElementId = new Dictionary<int, int>(reusePotentialElements.Count);
            var columnIndex = 0;
            csvContent.Append("Sequence no.,ID");
            foreach (var element in reusePotentialElements)
            {
                csvContent.AppendFormat(",{0}", element.Key);
                columnIndexByElementId.Add(element.Key, columnIndex++);
            }
            csvContent.AppendLine();
            var matrixValueList = new string[reusePotentialElements.Count];
            var connectionSubTypeMappingDict = System.Enum.GetValues(typeof(ConnectionSubType)).OfType<ConnectionSubType>().ToDictionary(x => (int)x, y => y.ToString());
            using (StreamWriter stream = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                foreach (var element in reusePotentialElements)
                {
                    foreach (var connection in element.Value.ElementConnections)
                    {
                        // A connection to an id outside the dictionary, or a value that is not a
                        // defined ConnectionSubType, throws KeyNotFoundException.
                        matrixValueList[columnIndexByElementId[connection.Key]] = connectionSubTypeMappingDict[connection.Value];
                    }
                    matrixValueList[columnIndexByElementId[element.Key]] = "*";
                    csvContent.AppendFormat("{0},{1}", element.Value.SequenceNumber, element.Value.ElementId);
                    foreach (var item in matrixValueList) csvContent.AppendFormat(",{0}", item);
                    csvContent.AppendLine();
                    matrixValueList = new string[reusePotentialElements.Count];
                    // The header waits in the buffer and goes out with the first row, so an empty
                    // dictionary leaves a file without a header.
                    stream.Write(csvContent.ToString());
                    csvContent.Clear();
                }
            }
        }
    }
}
