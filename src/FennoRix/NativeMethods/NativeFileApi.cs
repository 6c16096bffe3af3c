/*
 * Declares the Win32 CreateFile function from kernel32 for opening files and devices through a
 * native handle.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace FennoRix.NativeMethods
{
    internal static class NativeFileApi
    {
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a call failed; the returned
        /// SafeFileHandle is then invalid.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);
    }
}
