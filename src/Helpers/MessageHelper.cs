/*
 * Wraps CustomMessageBox so every dialog from the module carries the same title and an icon
 * matching its severity. Each message kind comes in two overloads, one taking a WPF Window owner
 * and one a native window handle, so WPF views and code holding only a window handle show the same
 * dialog. The error variants differ only in how much of an exception goes into the text.
 */
using System;
using System.Windows;
using RbmCommon.UI.Dialogs;

namespace ReversibleBIMModule.Helpers
{
    internal class MessageHelper
    {
        internal static readonly string ApplicationName = "Reversible BIM Module";
        /// <summary>
        /// Computed once, when the class is first used, from the module's caption constant and the
        /// running Revit version, and shared by all overloads.
        /// </summary>
        private static readonly string MessageTitle = $"{ReversibleBIMModuleInfo.MESSAGE_DIALOG_CAPTION} {RevitClientInfo.RevitVersion}";

        internal static void ShowInformation(Window owner, string info) =>
            CustomMessageBox.Show(owner, info, MessageTitle, MessageBoxImage.Information);
        internal static void ShowInformation(IntPtr owner, string info) =>
            CustomMessageBox.Show(owner, info, MessageTitle, MessageBoxImage.Information);
        internal static void ShowWarning(Window owner, string info) =>
            CustomMessageBox.Show(owner, info, MessageTitle, MessageBoxImage.Warning);
        internal static void ShowWarning(IntPtr owner, string info) =>
            CustomMessageBox.Show(owner, info, MessageTitle, MessageBoxImage.Warning);

        /// <summary>
        /// Puts the caller's context text on the first line and the exception message on the next;
        /// the stack trace is left out, unlike ShowFullError.
        /// </summary>
        internal static void ShowError(IntPtr owner, string errorInfo, Exception e) => 
            CustomMessageBox.Show(owner, $"{errorInfo}\n{e.Message}", MessageTitle, MessageBoxImage.Error);
        internal static void ShowError(Window owner, string errorInfo, Exception e) => 
            CustomMessageBox.Show(owner, $"{errorInfo}\n{e.Message}", MessageTitle, MessageBoxImage.Error);
        /// <summary>
        /// Appends the stack trace after the message, one part per line, for cases where the full
        /// details must appear in the dialog itself.
        /// </summary>
        internal static void ShowFullError(IntPtr owner, string errorInfo, Exception e) =>
            CustomMessageBox.Show(owner, $"{errorInfo}\n{e.Message}\n{e.StackTrace}", MessageTitle, MessageBoxImage.Error);
        internal static void ShowFullError(Window owner, string errorInfo, Exception e) =>
            CustomMessageBox.Show(owner, $"{errorInfo}\n{e.Message}\n{e.StackTrace}", MessageTitle, MessageBoxImage.Error);
        internal static void ShowError(IntPtr owner, Exception e) =>
            CustomMessageBox.Show(owner, $"{e.Message ?? ""}", MessageTitle, MessageBoxImage.Error);
        internal static void ShowError(Window owner, Exception e) =>
            CustomMessageBox.Show(owner, $"{e.Message ?? ""}", MessageTitle, MessageBoxImage.Error);
        internal static void ShowFullError(IntPtr owner, Exception e) =>
            CustomMessageBox.Show(owner, $"{e.Message}\n{e.StackTrace}", MessageTitle, MessageBoxImage.Error);
        internal static void ShowFullError(Window owner, Exception e) =>
            CustomMessageBox.Show(owner, $"{e.Message}\n{e.StackTrace}", MessageTitle, MessageBoxImage.Error);
        internal static void ShowError(IntPtr owner, string errorInfo) =>
            CustomMessageBox.Show(owner, $"{errorInfo ?? ""}", MessageTitle, MessageBoxImage.Error);
        internal static void ShowError(Window owner, string errorInfo) =>
            CustomMessageBox.Show(owner, $"{errorInfo ?? ""}", MessageTitle, MessageBoxImage.Error);

        /// <summary>
        /// Shows a question dialog with a warning icon and hands back the nullable result of
        /// CustomMessageBox.ShowQuestion unchanged.
        /// </summary>
        internal static bool? ShowQuestion(IntPtr owner, string info) => 
            CustomMessageBox.ShowQuestion(owner, info, MessageTitle, MessageBoxImage.Warning);
    }
}
