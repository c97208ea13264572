/*
 * Declares the IDispatch-based collection of open shell windows, usable with foreach or by index
 * through Item.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SHDocVw {
    using global::System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// TypeIdentifier lets this embedded copy stand for the COM type with the same GUID.
    /// </summary>
    [ComImport, Guid("85CB6900-4D95-11CF-960C-0080C7F4EE85"), TypeIdentifier]
    [DefaultMember("Item")]
    public interface IShellWindows : System.Collections.IEnumerable {

        int Count {
            [DispId(1610743808)]
            get;
        }

        [DispId(0)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Item([In][Optional][MarshalAs(UnmanagedType.Struct)] object index);
    }
}
