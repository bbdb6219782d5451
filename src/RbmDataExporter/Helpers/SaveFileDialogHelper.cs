using System;
using System.Windows.Forms;

namespace RbmDataExporter.Helpers
{
    /// <summary>
    /// The file and folder dialogs of the Excel exports.
    /// </summary>
    public static class SaveFileDialogHelper
    {
        /// <summary>
        /// A save dialog for one .xlsx file, proposing defaultFileName. The caller shows it and reads
        /// FileName when ShowDialog returns true.
        /// </summary>
        public static Microsoft.Win32.SaveFileDialog GetSaveFileDialog(string defaultFileName)
        {
            return new Microsoft.Win32.SaveFileDialog
            {
                Title = "Save Excel report",
                Filter = "Excel workbook (*.xlsx)|*.xlsx",
                DefaultExt = ".xlsx",
                FileName = defaultFileName
            };
        }

        /// <summary>
        /// Lets the user pick a folder, with the window of ownerHandle as owner. Returns the folder,
        /// or null when the user cancels.
        /// </summary>
        public static string GetDirectoryPicker(IntPtr ownerHandle)
        {
            using (var dialog = new FolderBrowserDialog { Description = "Select the folder for the Excel reports" })
            {
                return dialog.ShowDialog(new OwnerWindow(ownerHandle)) == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        /// <summary>
        /// Wraps a native window handle (Revit's main window) as a WinForms owner.
        /// </summary>
        private sealed class OwnerWindow : IWin32Window
        {
            internal OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
