/*
 * Briefly moves the Windows foreground to Revit's main window and back to whichever window had it,
 * using user32 calls. This class never raises an external event itself.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;

namespace ReversibleBIMModule.Handlers
{
    /// <summary>
    /// Raise external event as soon as possible
    /// </summary>
    internal class RaiseExternalEventASAP
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public static void RaiseExternalEvent2018()
        {
            IntPtr foregroundWindowHandle = GetForegroundWindow();
        }

        public static void RaiseExternalEvent(UIApplication uIApplication)
        {
            {
                IntPtr foregroundWindowHandle = GetForegroundWindow();

                // The previous foreground handle is captured first, so focus can be returned to it
                // right after Revit's window is activated.
                SetForegroundWindow(uIApplication.MainWindowHandle);
                SetForegroundWindow(foregroundWindowHandle);
            }
        }
    }
}
