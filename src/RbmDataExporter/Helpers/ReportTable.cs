using System.Collections.Generic;

namespace RbmDataExporter.Helpers
{
    /// <summary>
    /// What a row of a report is: an element row, the title of a group, the total of a group, or
    /// the total of the whole report. The kind only changes how the row is styled.
    /// </summary>
    internal enum ReportRowKind
    {
        Data,
        Group,
        Subtotal,
        Total
    }

    /// <summary>
    /// One row of a report. Cells hold strings, ints, doubles and bools; null is an empty cell.
    /// </summary>
    internal sealed class ReportRow
    {
        internal ReportRow(ReportRowKind kind, params object[] cells)
        {
            Kind = kind;
            Cells = cells;
        }

        internal ReportRowKind Kind { get; }

        internal object[] Cells { get; }
    }

    /// <summary>
    /// The content of one worksheet: its name, its header row and its rows. It holds no Excel
    /// type, so the reports' content can be built and checked without writing a file.
    /// </summary>
    internal sealed class ReportTable
    {
        internal ReportTable(string sheetName, params string[] headers)
        {
            SheetName = sheetName;
            Headers = headers;
        }

        internal string SheetName { get; }

        internal string[] Headers { get; }

        internal List<ReportRow> Rows { get; } = new List<ReportRow>();

        internal void AddRow(ReportRowKind kind, params object[] cells)
        {
            Rows.Add(new ReportRow(kind, cells));
        }
    }
}
