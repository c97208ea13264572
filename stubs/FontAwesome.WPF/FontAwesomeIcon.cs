// Stand-in for FontAwesome.WPF's FontAwesomeIcon: the glyphs of the Font Awesome font, each valued by its code
// point. Only the browser glyphs are carried, the ones a browser card (GalveVel BrowserControl.BrowserIcon) shows.
namespace FontAwesome.WPF
{
    /// <summary>
    /// A Font Awesome glyph.
    /// </summary>
    public enum FontAwesomeIcon
    {
        /// <summary>No glyph.</summary>
        None = 0x0,
        /// <summary>Google Chrome.</summary>
        Chrome = 0xf268,
        /// <summary>Mozilla Firefox.</summary>
        Firefox = 0xf269,
        /// <summary>Opera.</summary>
        Opera = 0xf26a,
        /// <summary>Internet Explorer.</summary>
        InternetExplorer = 0xf26b,
        /// <summary>Microsoft Edge.</summary>
        Edge = 0xf282,
    }
}
