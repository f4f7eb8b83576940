/*
 * Declares P/Invoke signatures for the Windows CE registry functions exported by coredll.dll, so
 * managed code can open, create, read, write, enumerate and delete keys and values. Each returns a
 * Win32 status code where zero means success. Handles come back through ref IntPtr parameters and
 * stay open until RegCloseKey releases them.
 */
namespace Microsoft.WindowsMobile.SharedSource.Utilities
{
    using System;
    using System.Text;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Most the library functions are system registry related.
    /// </summary>
    public sealed class SafeNativeMethods
    {
        /// <summary>
        /// On success phkResult receives the opened handle, which the caller must later pass to
        /// RegCloseKey.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern int RegOpenKeyEx(IntPtr hKey, string lpSubKey, int ulOptions, int samDesired, ref IntPtr phkResult);

        [DllImport("coredll.dll")]
        public static extern int RegCloseKey(IntPtr hKey);

        [DllImport("coredll.dll")]
        public static extern int RegDeleteKey(IntPtr hKey, string lpSubKey);

        [DllImport("coredll.dll")]
        public static extern int RegCreateKeyEx(IntPtr hKey, string lpSubKey, int reserved, string lpClass, int dwOptions, int samDesired, IntPtr lpSecurityAttributes, ref IntPtr phkResult, ref IntPtr lpdwDisposition);

        [DllImport("coredll.dll")]
        public static extern int RegSetValueEx(IntPtr hKey, string lpValueName, int reserved, int dwType, byte[] lpData, int dbData);

        /// <summary>
        /// lpcbData carries the buffer size in and the number of bytes written out.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern int RegQueryValueEx(IntPtr hKey, string lpValueName, int reserved, ref int dwType, byte[] lpData, ref int lpcbData);

        [DllImport("coredll.dll")]
        public static extern int RegEnumKeyEx(IntPtr hKey, int dwIndex, StringBuilder lpName, ref int lpcName, IntPtr lpReserved, IntPtr lpClass, IntPtr lpcbClass, IntPtr lpftLastWriteTime);

        /// <summary>
        /// lpcchValueName counts characters, not bytes, and must be reset to the buffer capacity
        /// before each call.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern int RegEnumValue(IntPtr hKey, int dwIndex, StringBuilder lpValueName, ref int lpcchValueName, IntPtr lpReserved, ref int lpType, byte[] lpData, ref int lpcbData);

        [DllImport("coredll.dll")]
        public static extern int RegDeleteValue(IntPtr hKey, string lpValueName);
    }
}
