/*
 * Declares COM views of the Windows URL history store and its enumerator; the EnumUrls result is
 * cast to IEnumSTATURL and read through Next into STATURL records.
 */
using System.Runtime.InteropServices;

namespace GalveVel.ModelHelper
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("3C374A42-BAE4-11CF-BF7D-00AA006946EE")]
    public interface IEnumSTATURL
    {
        /// <summary>
        /// Because rgelt refers to a single STATURL, celt must be 1; pceltFetched reports how many
        /// records were written, which is 0 at the end.
        /// </summary>
        [PreserveSig]
        void Next(
            uint celt,
            ref STATURL rgelt,
            ref uint pceltFetched);

        [PreserveSig]
        void Skip(
            uint celt);

        [PreserveSig]
        void Reset();

        [PreserveSig]
        void Clone(
            [MarshalAs(UnmanagedType.IUnknown)] out object ppenum);

        [PreserveSig]
        void SetFilter(
            [MarshalAs(UnmanagedType.LPWStr)] string poszFilter,
            uint dwFlags);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("3C374A41-BAE4-11CF-BF7D-00AA006946EE")]
    public interface IUrlHistoryStg
    {
        [PreserveSig]
        void AddUrl(
            [MarshalAs(UnmanagedType.LPWStr)] string pocsUrl,
            [MarshalAs(UnmanagedType.LPWStr)] string pocsTitle,
            uint dwFlags);

        [PreserveSig]
        void DeleteUrl(
            [MarshalAs(UnmanagedType.LPWStr)] string pocsUrl,
            uint dwFlags);

        /// <summary>
        /// Unlike the other members, QueryUrl hands back the raw HRESULT, so the caller checks it
        /// instead of catching an exception.
        /// </summary>
        [PreserveSig]
        int QueryUrl(
            [MarshalAs(UnmanagedType.LPWStr)] string pocsUrl,
            uint dwFlags,
            ref STATURL lpSTATURL);

        [PreserveSig]
        void BindToObject(
            [MarshalAs(UnmanagedType.LPWStr)] string pocsUrl,
            System.IntPtr riid,
            [MarshalAs(UnmanagedType.IUnknown)] out object ppvOut);

        /// <summary>
        /// Cast the returned object to IEnumSTATURL before use.
        /// </summary>
        [PreserveSig]
        void EnumUrls(
            [MarshalAs(UnmanagedType.IUnknown)] out object ppEnum);
    }

    public struct STATURL
    {
        /// <summary>
        /// Fields are marshaled in declaration order to match the native layout, and each FILETIME
        /// is split into low and high 32-bit halves.
        /// </summary>
        private uint cbSize;

        [MarshalAs(UnmanagedType.LPWStr)] private string pwcsUrl;

        [MarshalAs(UnmanagedType.LPWStr)] private string pwcsTitle;

        private uint ftLastVisiteddwLowDateTime;

        private uint ftLastVisiteddwHighDateTime;

        private uint ftLastUpdateddwLowDateTime;

        private uint ftLastUpdateddwHighDateTime;

        private uint ftExpiresdwLowDateTime;

        private uint ftExpiresdwHighDateTime;

        private uint dwFlags;
    }
}
