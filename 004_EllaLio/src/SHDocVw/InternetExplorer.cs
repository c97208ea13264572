using System.Runtime.InteropServices;

namespace SHDocVw
{
    // Stands in for the "Microsoft Internet Controls" (SHDocVw) COM interop types that MainWindow
    // names: declarations only, shaped as an interop assembly gives them. There is no COM here;
    // on Windows the CLSIDs below name the shell's own classes.

    /// <summary>
    /// The shell's collection of open Explorer and Internet Explorer windows. Item returns the
    /// window as a late-bound object, as the embedded interop type does.
    /// </summary>
    [ComImport, Guid("85CB6900-4D95-11CF-960C-0080C7F4EE85"), CoClass(typeof(ShellWindowsClass))]
    public interface ShellWindows : IShellWindows
    {
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        new dynamic Item([In][Optional][MarshalAs(UnmanagedType.Struct)] object index);
    }

    /// <summary>
    /// The ShellWindows class object (CLSID 9BA05972-F6A8-11CF-A442-00A0C90A8F39).
    /// </summary>
    [ComImport, Guid("9BA05972-F6A8-11CF-A442-00A0C90A8F39"), ClassInterface(ClassInterfaceType.None)]
    public class ShellWindowsClass
    {
    }

    /// <summary>
    /// The browser object's automation interface: the members MainWindow calls.
    /// </summary>
    [ComImport, Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebBrowser2
    {
        [DispId(500)]
        void Navigate2([In][MarshalAs(UnmanagedType.Struct)] ref object URL, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Flags, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object TargetFrameName, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object PostData, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object Headers);

        [DispId(402)]
        bool Visible { get; set; }
    }

    /// <summary>
    /// An Internet Explorer window (CLSID 0002DF01-0000-0000-C000-000000000046).
    /// </summary>
    [ComImport, Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    public interface InternetExplorer : IWebBrowser2
    {
    }
}
