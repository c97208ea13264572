// Stand-in for Xceed's namespace Xceed.Wpf.Toolkit.Theming. EllaLio imports it but uses none of its types, so
// it holds no public type; this internal marker only makes the namespace exist for the using directive.
namespace Xceed.Wpf.Toolkit.Theming
{
    /// <summary>
    /// Makes the namespace exist; not used.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
