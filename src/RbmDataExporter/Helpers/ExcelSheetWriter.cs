using System;

using ClosedXML.Excel;

namespace RbmDataExporter.Helpers
{
    /// <summary>
    /// Writes report tables into ClosedXML worksheets, either into a new workbook or into the first
    /// sheet of a template workbook.
    /// </summary>
    internal static class ExcelSheetWriter
    {
        private const string DecimalFormat = "0.00";
        private const int MinColumnWidth = 8;
        private const int MaxColumnWidth = 60;

        private static readonly XLColor HeaderFill = XLColor.FromHtml("#D9D9D9");
        private static readonly XLColor GroupFill = XLColor.FromHtml("#DDEBF7");
        private static readonly XLColor TotalFill = XLColor.FromHtml("#F2F2F2");

        /// <summary>
        /// Writes the tables into a new workbook, one sheet each, and saves it at filePath. An
        /// existing file is overwritten.
        /// </summary>
        internal static void SaveAsNewWorkbook(string filePath, params ReportTable[] tables)
        {
            using (var workbook = new XLWorkbook())
            {
                foreach (var table in tables)
                {
                    WriteTable(workbook.Worksheets.Add(table.SheetName), table);
                }

                workbook.SaveAs(filePath);
            }
        }

        /// <summary>
        /// Opens the template, writes the table into its first sheet below the header row and saves
        /// the result at filePath; the template itself is not changed. The template's header cells
        /// are kept; only empty header cells get the table's header.
        /// </summary>
        internal static void SaveFromTemplate(string templateFilePath, string filePath, ReportTable table)
        {
            using (var workbook = new XLWorkbook(templateFilePath))
            {
                WriteTable(workbook.Worksheet(1), table);
                workbook.SaveAs(filePath);
            }
        }

        /// <summary>
        /// Header in row 1 (only where the cell is empty), rows from row 2, the header row frozen and
        /// the column widths fitted to the text.
        /// </summary>
        internal static void WriteTable(IXLWorksheet sheet, ReportTable table)
        {
            int columnCount = table.Headers.Length;
            var widths = new int[columnCount];

            for (int column = 0; column < columnCount; column++)
            {
                var cell = sheet.Cell(1, column + 1);
                if (cell.IsEmpty())
                {
                    cell.Value = table.Headers[column];
                    cell.Style.Font.Bold = true;
                    cell.Style.Fill.BackgroundColor = HeaderFill;
                }

                widths[column] = cell.GetString().Length;
            }

            int rowNumber = 2;
            foreach (var row in table.Rows)
            {
                for (int column = 0; column < row.Cells.Length; column++)
                {
                    var cell = sheet.Cell(rowNumber, column + 1);
                    SetCellValue(cell, row.Cells[column]);

                    // Group titles may run over the next empty cells, so they do not widen their
                    // column.
                    if (row.Kind != ReportRowKind.Group)
                        widths[column] = Math.Max(widths[column], cell.GetFormattedString().Length);
                }

                StyleRow(sheet.Range(rowNumber, 1, rowNumber, columnCount), row.Kind);
                rowNumber++;
            }

            for (int column = 0; column < columnCount; column++)
            {
                sheet.Column(column + 1).Width = Math.Min(MaxColumnWidth, Math.Max(MinColumnWidth, widths[column] + 2));
            }

            sheet.SheetView.FreezeRows(1);
        }

        /// <summary>
        /// Numbers stay numbers (doubles shown with two decimals), bools become "Yes"/"No" and null
        /// leaves the cell empty.
        /// </summary>
        internal static void SetCellValue(IXLCell cell, object value)
        {
            switch (value)
            {
                case null:
                    break;
                case string text:
                    cell.Value = text;
                    break;
                case int number:
                    cell.Value = (double)number;
                    break;
                case double number:
                    cell.Value = number;
                    cell.Style.NumberFormat.Format = DecimalFormat;
                    break;
                case bool flag:
                    cell.Value = flag ? "Yes" : "No";
                    break;
            }
        }

        private static void StyleRow(IXLRange range, ReportRowKind kind)
        {
            switch (kind)
            {
                case ReportRowKind.Group:
                    range.Style.Font.Bold = true;
                    range.Style.Fill.BackgroundColor = GroupFill;
                    break;
                case ReportRowKind.Subtotal:
                    range.Style.Font.Bold = true;
                    break;
                case ReportRowKind.Total:
                    range.Style.Font.Bold = true;
                    range.Style.Fill.BackgroundColor = TotalFill;
                    range.Style.Border.TopBorder = XLBorderStyleValues.Thin;
                    break;
            }
        }
    }
}
