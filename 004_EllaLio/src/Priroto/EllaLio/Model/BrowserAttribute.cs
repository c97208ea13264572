namespace Priroto.EllaLio.Model
{
    /// <summary>
    /// A kind of data a browser stores that the GalveVel dashboard clears. The upper-case and
    /// the mixed-case names are two spellings callers use for the same kinds.
    /// </summary>
    public enum BrowserAttribute
    {
        COOKIES,
        Cookies = COOKIES,
        EVERCOOKIES,
        ETAGS,
        SESSIONHISTORY,
        DOWNLOADHISTORY,
        INDEXEDDB,
        IndexedDB = INDEXEDDB,
        FILESYSTEM,
        FileSystem = FILESYSTEM,
        LOCALSTORAGE,
        LocalStorage = LOCALSTORAGE,
        LowLocalStorage,
        MediaLicenses,
        APPCACHE,
        WebSQL
    }
}
