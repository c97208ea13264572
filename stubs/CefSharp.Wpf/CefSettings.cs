// Stand-in for CefSharp.Wpf's CefSettings: the engine settings a WPF program passes to Cef.Initialize.
namespace CefSharp.Wpf
{
    /// <summary>
    /// Engine settings for WPF browsers.
    /// </summary>
    public class CefSettings : CefSettingsBase
    {
    }
}
