// Stand-in for CefSharp.Enums.DragOperationsMask: the drag operations a drop allows (no value is named by EllaLio).
using System;

namespace CefSharp.Enums
{
    /// <summary>
    /// Drag operations, combinable.
    /// </summary>
    [Flags]
    public enum DragOperationsMask : uint
    {
    }
}
