// Stand-in for FontAwesome.WPF's FontAwesomeIcon: the glyphs of the Font Awesome font. EllaLio names none of them
// (GalveVel BrowserControl.BrowserIcon only carries the type), so no value is carried.
namespace FontAwesome.WPF
{
    /// <summary>
    /// A Font Awesome glyph.
    /// </summary>
    public enum FontAwesomeIcon
    {
    }
}
