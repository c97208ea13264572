using System.Runtime.InteropServices;

namespace Priroto.ModelHelper
{
    /// <summary>
    /// Loads and unloads font files for the session through gdi32, as MainWindow's font timer
    /// does. Each call returns the number of fonts added or removed; 0 means it failed.
    /// </summary>
    public static class FontHelper
    {
        [DllImport("gdi32.dll", EntryPoint = "AddFontResourceW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int AddFontResourceW(string lpFileName);

        [DllImport("gdi32.dll", EntryPoint = "RemoveFontResourceW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int RemoveFontResourceW(string lpFileName);

        /// <summary>
        /// Adds the font file at fontPath to the system font table.
        /// </summary>
        public static int AddFontResource(string fontPath)
        {
            return AddFontResourceW(fontPath);
        }

        /// <summary>
        /// Removes the font file at fontPath from the system font table.
        /// </summary>
        public static int RemoveFontResource(string fontPath)
        {
            return RemoveFontResourceW(fontPath);
        }
    }
}
