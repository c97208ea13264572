/*
 * Declares native interop pieces for the window's other partial parts: callback delegate shapes
 * that native code can call with the C calling convention, a set of navigation flag values, and a
 * cached missing-argument placeholder.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace EllaLio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// A delegate handed to native code must stay referenced while native code may call it, or
        /// the garbage collector can reclaim it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackDelegate1(IntPtr pParam);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackDelegate3(IntPtr pParam1, IntPtr pParam2, IntPtr pParam3);

        /// <summary>
        /// Each member is one bit, so flags combine with bitwise OR, for example navNoHistory |
        /// navNoReadFromCache gives 0x0006.
        /// </summary>
        private enum BrowserNavConstants
        {
            navOpenInNewWindow = 0x0001,
            navNoHistory = 0x0002,
            navNoReadFromCache = 0x0004,
            navNoWriteToCache = 0x0008,
            navAllowAutosearch = 0x0010,
            navBrowserBar = 0x0020,
            navHyperlink = 0x0040,
            navEnforceRestricted = 0x0080,
            navNewWindowsManaged = 0x0100,
            navUntrustedForDownload = 0x0200,
            navTrustedForActiveX = 0x0400,
            navOpenInNewTab = 0x0800,
            navOpenInBackgroundTab = 0x1000,
            navKeepWordWheelText = 0x2000,
        }
        /// <summary>
        /// Type.Missing is the value COM interop accepts in place of an omitted optional argument.
        /// </summary>
        private static Object m = System.Type.Missing;
    }
}
