/*
 * Declares entry points into the native smslib.dll for adding and removing a tray icon and for
 * switching a message notification on or off. It also declares a parameterless callback delegate
 * type and a managed copy of a process-information record; the constructor does nothing.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace InTextMan
{
    /// <summary>
    /// Summary description for ExternalProcess.
    /// </summary>
    public class ExternalProcess
    {
        public ExternalProcess()
        {
        }

        public delegate void NOTIFYPROC();

        // helper methods
        [DllImport("smslib.dll")]
        static public extern bool AddTrayIcon(IntPtr hWndParent);
        [DllImport("smslib.dll")]
        static public extern bool RemoveTrayIcon();
        [DllImport("smslib.dll")]
        static public extern bool ShowMessageNotification(bool bShow);

        // native data type references
        public struct PROCESS_INFORMATION
        {
            /// <summary>
            /// The fields mirror the native record in order and type, so it marshals with its
            /// default sequential layout; reordering them would break that match.
            /// </summary>
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }
    }
}
