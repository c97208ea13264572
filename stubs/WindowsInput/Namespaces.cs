// Stand-in for InputSimulator's namespaces WindowsInput and WindowsInput.Native (keyboard and mouse simulation).
// EllaLio (GalveVel EllaLioDashboard.6) imports both but calls no member of them, so they hold no public type;
// these internal markers only make the namespaces exist for the using directives.
namespace WindowsInput
{
    /// <summary>
    /// Makes the namespace exist; not used.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace WindowsInput.Native
{
    /// <summary>
    /// Makes the namespace exist; not used.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
