// Stand-in for CefSharp.Enums.DragOperationsMask: the drag operations a drop allows (values as CEF's).
using System;

namespace CefSharp.Enums
{
    /// <summary>
    /// Drag operations, combinable.
    /// </summary>
    [Flags]
    public enum DragOperationsMask : uint
    {
        /// <summary>No operation.</summary>
        None = 0,
        /// <summary>Copy.</summary>
        Copy = 1,
        /// <summary>Link.</summary>
        Link = 2,
        /// <summary>Generic.</summary>
        Generic = 4,
        /// <summary>Private.</summary>
        Private = 8,
        /// <summary>Move.</summary>
        Move = 16,
        /// <summary>Delete.</summary>
        Delete = 32,
        /// <summary>Every operation.</summary>
        Every = uint.MaxValue,
    }
}
