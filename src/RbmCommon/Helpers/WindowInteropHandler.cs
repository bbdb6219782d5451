using System;
using System.Windows;
using System.Windows.Interop;

namespace RbmCommon.Helpers
{
    public static class WindowInteropHandler
    {
        /// <summary>
        /// Makes the native window behind ownerHandle (the Revit main window) the owner of a WPF
        /// window, so the window stays above it and ShowDialog blocks it.
        /// </summary>
        public static void SetOwnerOfWpfWindow(Window window, IntPtr ownerHandle)
        {
            new WindowInteropHelper(window).Owner = ownerHandle;
        }
    }
}
