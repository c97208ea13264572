/*
 * Wraps a native update library, calling either the 32-bit or the 64-bit DLL on each call
 * according to the process's pointer size, and reads the INI files that library produces. A caller
 * builds an UpdateCheck with key and program identifiers and opens the service with OpenUpdateSrv,
 * which can also register background checking. It then drives the service with SetAction,
 * SetUserID and DoString, and closes it with CloseUpdateSrv. Each native call stores its result
 * code in ErrCode and the library's text for that code in ErrStr, while a caught exception becomes
 * ERR_EXCEPTION plus the exception message. Results come back through one static native callback,
 * which records the Status.ini and Settings.ini paths on the initialize notification and then
 * raises a static event to the caller's handler.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.Runtime.InteropServices;

namespace Upd
{
    /// <summary>
    /// Keeps per-instance identifiers and the last error, but the native callback delegate and the
    /// result event are static, so every instance shares them.
    /// </summary>
    public class UpdateCheck
    {
        // 基本定義

        public const string EKCDLL32 = "Ekc3220.dll";
        /// <summary>
        /// Because DllImport resolves a library on its first call, only the DLL matching the
        /// running bitness is ever loaded.
        /// </summary>
        public const string EKCDLL64 = "Ekc6420.dll";

        /// <summary>
        /// Passed as the service type argument on every native call made by this class.
        /// </summary>
        public const ushort SRV_UPDATER = 3;
        /// <summary>
        /// Native calls return this code on success; any other value makes the wrapper methods
        /// return false.
        /// </summary>
        public const int RES_SUCCESS = 0;
        // Library error
        public const int ERR_EXCEPTION = 90;     // 内部エラー（例外の発生）

        //*** Status.iniのセクション定義
        public const string SECTION_UPDATE = "Update";
        //*** Settings.iniのセクション定義
        public const string SECTION_AUTOUPDATE = "AutoUpdate";
        /// <summary>
        /// Settings.ini sits one folder above Status.ini; see ResultProcUpd for how both paths are
        /// built.
        /// </summary>
        public const string SECTION_PROMPT = "Prompt";

        // SetBackgroundCheck：dwCmd
        public const int CMD_IMMEDIATELY_BACKGROUND_CHECK = 0x0001;
        /// <summary>
        /// These are bit flags combined with |; for example CMD_FORCE_TO_TERMINATE |
        /// CMD_IMMEDIATELY_BACKGROUND_CHECK is 0x1000 | 0x0001 = 0x1001. Each value fits in 16
        /// bits, so the UInt16 cast made before the native call keeps all of them.
        /// </summary>
        public const int CMD_CALLBACK_ALL_RESULTS = 0x0002;
        public const int CMD_CALLBACK_WHEN_DOWNLOAD = 0x0010;
        public const int CMD_CALLBACK_WHEN_INSTALL = 0x0020;
        public const int CMD_CALLBACK_WHEN_UPTODATE = 0x0040;
        public const int CMD_SILENT_MODE = 0x0400;
        public const int CMD_ADMIN_MODE = 0x0200;
        public const int CMD_PERMISSION_MODE = 0x0800;
        public const int CMD_FORCE_TO_TERMINATE = 0x1000;

        // SetAction：Action
        public const int ACTION_CHECK_FOR_UPDATE = 1;
        /// <summary>
        /// Values for the dwAction argument of SetAction.
        /// </summary>
        public const int ACTION_DOWNLOAD_UPDATE_FILE = 2;
        public const int ACTION_EXECUTE_UPDATE_FILE = 3;
        public const int ACTION_CANCEL_DOWNLOAD = 4;

        // SetBackgroundCheck：nMode
        public const int MODE_INITIALIZE = 0;
        /// <summary>
        /// Values arriving as nMode in ResultProcUpd; only MODE_INITIALIZE is handled inside this
        /// class, and every mode is passed on to the event.
        /// </summary>
        public const int MODE_UP_TO_DATE = 1;
        public const int MODE_READY_TO_DOWNLOAD = 2;
        public const int MODE_READY_TO_INSTALL = 3;
        public const int MODE_DOWNLOAD_PROGRESS = 4;
        public const int MODE_DOWNLOAD_SUCCESS = 5;
        public const int MODE_FORCE_TO_TERMINATE = 6;
        public const int MODE_ERROR = 7;
        public const int MODE_DOWNLOAD_FAIL = 8;
        public const int MODE_DOWNLOAD_ABORT = 9;

        // SetString
        public const int DO_SET_OPTIONS = 1;
        /// <summary>
        /// Values for the dwCmd argument of DoString.
        /// </summary>
        public const int DO_SET_EXEC_PARAM = 2;
        public const int DO_SET_EXEC_CMDLINE = 3;
        public const int DO_SET_CAPTION_PREFIX = 4;

        /// <summary>
        /// Signature the native library calls back with; ResultProcUpd widens both UInt16 arguments
        /// to int before forwarding them as evResultProcUpd.
        /// </summary>
        public delegate void cbResultProcUpd(UInt16 nType, UInt16 nMode, string strParameter);
        public delegate void evResultProcUpd(int nType, int nMode, string strParameter);
        /// <summary>
        /// Each constructor replaces this with a delegate bound to the new instance, so callbacks
        /// go to the instance constructed most recently.
        /// </summary>
        private static cbResultProcUpd fnCallBackUpd;
        // Every delegate handed to the native library stays referenced here for the life of the process.
        private static readonly List<cbResultProcUpd> passedCallBacks = new List<cbResultProcUpd>();
        /// <summary>
        /// The handler this instance last added to OnResultUpd, kept so that the next
        /// SetBackgroundCheck call can remove it before adding a new one.
        /// </summary>
        private evResultProcUpd LastResultProcUpd;

        /// <summary>
        /// Set by the constructors or the properties; KeyID and ProgramID are used when opening the
        /// service, and KeyIDEx1 is passed on every later call.
        /// </summary>
        private UInt32 m_lKeyID;
        private int m_nProgramID;
        private UInt32 m_lKeyIDEx1;
        protected string m_strAppPath;
        private string m_strUpdaterStartup;
        private int m_nErrCode;
        private string m_strErrStr;
        /// <summary>
        /// Both are empty until a MODE_INITIALIZE callback supplies their folder.
        /// </summary>
        private string m_strStatusFile;
        private string m_strSettingsFile;

        // DLLインポート

        // Updateライブラリ 32bit用
        [DllImport(EKCDLL32, CharSet = CharSet.Ansi, EntryPoint = "H33")]
        private static extern UInt16 fncOpenUpdateSrv32(UInt16 sType, UInt32 KeyID, UInt16 ProgramID);

        /// <summary>
        /// Each import below has a twin bound to the 64-bit DLL with the same entry point and
        /// signature; the wrappers pick one with isProcess64.
        /// </summary>
        [DllImport(EKCDLL32, CharSet = CharSet.Ansi, EntryPoint = "H34")]
        private static extern UInt16 fncCloseUpdateSrv32(UInt16 sType);

        /// <summary>
        /// The library writes a NUL-terminated ANSI string into the caller's buffer; GetErrStr
        /// supplies 128 bytes.
        /// </summary>
        [DllImport(EKCDLL32, CharSet = CharSet.Ansi, EntryPoint = "H35")]
        private static extern void fncGetErrStr32(UInt16 sType, UInt16 ErrCode, Byte[] ErrStr);

        /// <summary>
        /// The four reserved arguments are always passed as 0, 0, 0 and -5 by this class; the last
        /// argument is the callback, or null when no results are wanted.
        /// </summary>
        [DllImport(EKCDLL32, CharSet = CharSet.Ansi, EntryPoint = "H37")]
        private static extern UInt16 fncSetBackgroundCheck32(UInt16 sType, UInt32 KeyIDEx1, UInt16 Reserved1, UInt16 Reserved2, UInt16 Reserved3, int Reserved4, UInt16 wCmd, cbResultProcUpd CallBackUpd);

        [DllImport(EKCDLL32, CharSet = CharSet.Ansi, EntryPoint = "HFA")]
        private static extern UInt16 fncSetAction32(UInt16 sType, UInt32 KeyIDEx1, UInt32 Action);

        [DllImport(EKCDLL32, CharSet = CharSet.Ansi, EntryPoint = "HFB")]
        private static extern UInt16 fncSetUserID32(UInt16 sType, UInt32 KeyIDEx1, string UserID, UInt16 Flag);

        [DllImport(EKCDLL32, CharSet = CharSet.Ansi, EntryPoint = "HFE")]
        private static extern UInt16 fncDoString32(UInt16 sType, UInt32 KeyIDEx1, string Str, UInt16 Cmd);

        [DllImport(EKCDLL32, CharSet = CharSet.Ansi, EntryPoint = "H9D")]
        private static extern void fncSetUpdaterStartup32(string StartupParam);

        [DllImport(EKCDLL32, CharSet = CharSet.Ansi, EntryPoint = "H9A")]
        private static extern void fncSetAppPath32(string AppPath);
        // Updateライブラリ 64bit用
        [DllImport(EKCDLL64, CharSet = CharSet.Ansi, EntryPoint = "H33")]
        private static extern UInt16 fncOpenUpdateSrv64(UInt16 sType, UInt32 KeyID, UInt16 ProgramID);

        [DllImport(EKCDLL64, CharSet = CharSet.Ansi, EntryPoint = "H34")]
        private static extern UInt16 fncCloseUpdateSrv64(UInt16 sType);

        [DllImport(EKCDLL64, CharSet = CharSet.Ansi, EntryPoint = "H35")]
        private static extern void fncGetErrStr64(UInt16 sType, UInt16 ErrCode, Byte[] ErrStr);

        [DllImport(EKCDLL64, CharSet = CharSet.Ansi, EntryPoint = "H37")]
        private static extern UInt16 fncSetBackgroundCheck64(UInt16 sType, UInt32 KeyIDEx1, UInt16 Reserved1, UInt16 Reserved2, UInt16 Reserved3, int Reserved4, UInt16 wCmd, cbResultProcUpd CallBackUpd);

        [DllImport(EKCDLL64, CharSet = CharSet.Ansi, EntryPoint = "HFA")]
        private static extern UInt16 fncSetAction64(UInt16 sType, UInt32 KeyIDEx1, UInt32 Action);

        [DllImport(EKCDLL64, CharSet = CharSet.Ansi, EntryPoint = "HFB")]
        private static extern UInt16 fncSetUserID64(UInt16 sType, UInt32 KeyIDEx1, string UserID, UInt16 Flag);

        [DllImport(EKCDLL64, CharSet = CharSet.Ansi, EntryPoint = "HFE")]
        private static extern UInt16 fncDoString64(UInt16 sType, UInt32 KeyIDEx1, string Str, UInt16 Cmd);

        [DllImport(EKCDLL64, CharSet = CharSet.Ansi, EntryPoint = "H9D")]
        private static extern void fncSetUpdaterStartup64(string StartupParam);

        [DllImport(EKCDLL64, CharSet = CharSet.Ansi, EntryPoint = "H9A")]
        private static extern void fncSetAppPath64(string AppPath);

        // Windows API
        [DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "GetPrivateProfileString")]
        private static extern UInt32 fncGetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault, Byte[] lpReturnedString, UInt32 nSize, string lpFileName);

        /// <summary>
        /// GetPrivateProfileInt returns the supplied default, 0 here, when the key is missing.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "GetPrivateProfileInt")]
        private static extern UInt32 fncGetPrivateProfileInt(string lpApplicationName, string lpKeyName, Int32 nDefault, string lpFileName);

        [DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "WritePrivateProfileString")]
        private static extern bool fncWritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpString, string lpFileName);

        /// <summary>
        /// Static, so handlers added through any instance receive every callback.
        /// </summary>
        private static event evResultProcUpd OnResultUpd;

        /// <summary>
        /// Leaves all identifiers at zero; set KeyID, ProgramID and KeyIDEx1 before calling
        /// OpenUpdateSrv.
        /// </summary>
        public UpdateCheck()
        {
            try
            {
                InitProp();
                InitResProp();

                LastResultProcUpd = null;
                // Binds the shared static callback to this instance; a constructor failure is only
                // logged, so the object can still be returned partly set up.
                fnCallBackUpd = new cbResultProcUpd(ResultProcUpd);

                GC.KeepAlive(fnCallBackUpd);
                GC.KeepAlive(this);
            }


            catch (Exception e)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(e, "UpdateCheck", "Error");
            }
        }

        /// <summary>
        /// Assigning AppPath here calls into the native DLL during construction; if that call
        /// throws, the setter swallows it and AppPath stays null.
        /// </summary>
        public UpdateCheck(UInt32 lKeyID, int nProgramID, UInt32 lKeyIDEx1, string strAppPath)
        {
            try
            {
                InitProp();
                InitResProp();

                KeyID = lKeyID;
                ProgramID = nProgramID;
                KeyIDEx1 = lKeyIDEx1;
                AppPath = strAppPath;

                LastResultProcUpd = null;
                fnCallBackUpd = new cbResultProcUpd(ResultProcUpd);
            }
            catch (Exception e)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(e, "UpdateCheck", "Error");
            }
        }

        /// <summary>
        /// Same as the four-argument constructor but never touches AppPath, so the library keeps
        /// whatever application path it already has.
        /// </summary>
        public UpdateCheck(UInt32 lKeyID, int nProgramID, UInt32 lKeyIDEx1)
        {
            try
            {
                InitProp();
                InitResProp();

                KeyID = lKeyID;
                ProgramID = nProgramID;
                KeyIDEx1 = lKeyIDEx1;

                LastResultProcUpd = null;
                fnCallBackUpd = new cbResultProcUpd(ResultProcUpd);
            }
            catch (Exception e)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(e, "UpdateCheck", "Error");
            }
        }

        //********************************************
        // ソフトウェアキーおよびプロテクトドライバのオープン
        public bool OpenUpdateSrv()
        {
            return (OpenUpdateSrv(CMD_FORCE_TO_TERMINATE | CMD_IMMEDIATELY_BACKGROUND_CHECK));
        }
        /// <summary>
        /// Passes the startup parameter to the library before opening, and unlike the UInt32
        /// overload it does not register background checking afterwards.
        /// </summary>
        public bool OpenUpdateSrv(string strUpdaterParam)
        {
                try
                {
            // The UpdaterStartup setter makes the native call itself, so this must come before the
            // open call.
            UpdaterStartup = strUpdaterParam;
            InitResProp();
            if (isProcess64())
            {
                m_nErrCode = fncOpenUpdateSrv64(SRV_UPDATER, m_lKeyID, (UInt16)m_nProgramID);
            }
            else
            {
                m_nErrCode = fncOpenUpdateSrv32(SRV_UPDATER, m_lKeyID, (UInt16)m_nProgramID);    // ソフトウェアキーおよびプロテクトドライバのオープン
            }

            // The error text is fetched for every code, including success, so ErrStr always
            // matches ErrCode after the call.
            m_strErrStr = GetErrStr(m_nErrCode);
            if (m_nErrCode == RES_SUCCESS)
            {
                return (true);
            }
            else
            {
                return (false);
            }
            }
                catch (Exception e)
                {
                    HandleException(e.Message);
                    return (false);
                }
        }
        /// <summary>
        /// Returns true only when the open succeeds and the following SetBackgroundCheck without a
        /// callback also succeeds; a failed open skips the background-check call.
        /// </summary>
        public bool OpenUpdateSrv(UInt32 dwCmd)
        {
            try
            {
                // Clears the previous error so that ErrCode and ErrStr describe only this call.
                InitResProp();
                if (isProcess64())
                {
                    m_nErrCode = fncOpenUpdateSrv64(SRV_UPDATER, m_lKeyID, (UInt16)m_nProgramID);
                }
                else
                {
                    m_nErrCode = fncOpenUpdateSrv32(SRV_UPDATER, m_lKeyID, (UInt16)m_nProgramID);    // ソフトウェアキーおよびプロテクトドライバのオープン
                }

                m_strErrStr = GetErrStr(m_nErrCode);
                if (m_nErrCode == RES_SUCCESS)
                {
                    // When this fails, ErrCode and ErrStr hold the background-check result,
                    // replacing the open result.
                    if (SetBackgroundCheck(dwCmd))
                    {
                        return (true);
                    }
                }
                return (false);

            }
            catch (Exception e)
            {
                HandleException(e.Message);
                return (false);
            }

        }

        /// <summary>
        /// The int constant 0x0003 converts implicitly to UInt32, so this binds to the (UInt32,
        /// evResultProcUpd) overload.
        /// </summary>
        public ReturnStatus OpenUpdateSrv(evResultProcUpd EventProcUpd)
        {
            return (OpenUpdateSrv(CMD_IMMEDIATELY_BACKGROUND_CHECK | CMD_CALLBACK_ALL_RESULTS, EventProcUpd));
        }


        /// <summary>
        /// ErrorMessage always holds the text for the open result or the exception message, and
        /// ErrorStatus is true only when both the open and the callback registration succeed. When
        /// the open fails, ErrorStatus keeps its default of false and SetBackgroundCheck is not
        /// called.
        /// </summary>
        public ReturnStatus OpenUpdateSrv(UInt32 dwCmd, evResultProcUpd EventProc)

        {
            ReturnStatus retData = new ReturnStatus();

            try
            {
                InitResProp();
                if (isProcess64())
                {
                    m_nErrCode = fncOpenUpdateSrv64(SRV_UPDATER, m_lKeyID, (UInt16)m_nProgramID);
                }
                else
                {
                    m_nErrCode = fncOpenUpdateSrv32(SRV_UPDATER, m_lKeyID, (UInt16)m_nProgramID);    // ソフトウェアキーおよびプロテクトドライバのオープン
                }

                m_strErrStr = GetErrStr(m_nErrCode);
                // Set from the open result, before SetBackgroundCheck may overwrite m_strErrStr;
                // read ErrStr for the later message.
                retData.ErrorMessage = m_strErrStr;
                if (m_nErrCode == RES_SUCCESS)
                {
                    if (SetBackgroundCheck(dwCmd,EventProc))
                    {
                        retData.ErrorStatus = true;
                    }
                    else
                    {
                        retData.ErrorStatus = false;
                    }
                }

            }
            catch (Exception e)
            {
                HandleException(e.Message);
                retData.ErrorMessage = e.Message;
                retData.ErrorStatus = false;
            }
            return (retData);
        }

        // ソフトキーおよびプロテクトドライバのクローズ
        public void CloseUpdateSrv()
        {
            // No return value, so callers must read ErrCode or ErrStr to learn whether the close
            // succeeded.
            try
            {
                InitResProp();
                if (isProcess64())
                {
                    m_nErrCode = fncCloseUpdateSrv64(SRV_UPDATER);
                }
                else
                {
                    m_nErrCode = fncCloseUpdateSrv32(SRV_UPDATER);       // ソフトキーおよびプロテクトドライバのクローズ
                }

                m_strErrStr = GetErrStr(m_nErrCode);
            }
            catch (Exception e)
            {
                HandleException(e.Message);
            }
        }

        /// <summary>
        /// Sends one ACTION_ value using KeyIDEx1 and returns true only for RES_SUCCESS.
        /// </summary>
        public bool SetAction(UInt32 dwAction)
        {
            try
            {
                InitResProp();
                if (isProcess64())
                {
                    m_nErrCode = fncSetAction64(SRV_UPDATER, m_lKeyIDEx1, dwAction);
                }
                else
                {
                    m_nErrCode = fncSetAction32(SRV_UPDATER, m_lKeyIDEx1, dwAction);
                }

                m_strErrStr = GetErrStr(m_nErrCode);
                if (m_nErrCode == RES_SUCCESS)
                    return (true);
                return (false);

            }
            catch (Exception e)
            {
                HandleException(e.Message);
                return (false);
            }

        }

        public bool SetUserID(string strUserID)
        {
            return (SetUserID(strUserID, 0));
        }

        /// <summary>
        /// The one-argument overload passes 0 as the flag.
        /// </summary>
        public bool SetUserID(string strUserID, UInt16 wFlage)
        {
            try
            {
                InitResProp();
                if (isProcess64())
                {
                    m_nErrCode = fncSetUserID64(SRV_UPDATER, m_lKeyIDEx1, strUserID, wFlage);
                }
                else
                {
                    m_nErrCode = fncSetUserID32(SRV_UPDATER, m_lKeyIDEx1, strUserID, wFlage);
                }

                m_strErrStr = GetErrStr(m_nErrCode);
                if (m_nErrCode == RES_SUCCESS)
                    return (true);
                return (false);

            }
            catch (Exception e)
            {
                HandleException(e.Message);
                return (false);
            }
        }

        /// <summary>
        /// Passes a null callback, so no results from this check reach OnResultUpd.
        /// </summary>
        public bool SetBackgroundCheck(UInt32 dwCmd)
        {
            try
            {
                InitResProp();
                if (isProcess64())
                {
                    m_nErrCode = fncSetBackgroundCheck64(SRV_UPDATER, m_lKeyIDEx1, 0, 0, 0, -5, (UInt16)dwCmd, null);
                }
                else
                {
                    m_nErrCode = fncSetBackgroundCheck32(SRV_UPDATER, m_lKeyIDEx1, 0, 0, 0, -5, (UInt16)dwCmd, null);
                }

                m_strErrStr = GetErrStr(m_nErrCode);
                if (m_nErrCode == RES_SUCCESS)
                    return (true);
                return (false);

            }
            catch (Exception e)
            {
                HandleException(e.Message);
                return (false);
            }
        }

        /// <summary>
        /// Swaps this instance's handler on the shared event, pins the native callback delegate,
        /// then registers it with the library. The handler is in place before the library is given
        /// the callback.
        /// </summary>
        public bool SetBackgroundCheck(UInt32 dwCmd, evResultProcUpd Event)
        {
            try
            {
                // Removes only the handler this instance added before, so handlers added by other
                // instances stay subscribed.
                if (LastResultProcUpd != null)
                    OnResultUpd -= LastResultProcUpd;
                LastResultProcUpd = Event;
                OnResultUpd += Event;

                GC.KeepAlive(OnResultUpd);
                // The list is static, so a lock guards it across instances, and Contains keeps a
                // delegate from being added twice.
                lock (passedCallBacks)
                {
                    if (fnCallBackUpd != null && !passedCallBacks.Contains(fnCallBackUpd))
                        passedCallBacks.Add(fnCallBackUpd);
                }

                InitResProp();
                if (isProcess64())
                {
                    // The upper 16 bits of dwCmd are dropped by the cast; all the CMD_ flags fit
                    // below that.
                    m_nErrCode = fncSetBackgroundCheck64(SRV_UPDATER, m_lKeyIDEx1, 0, 0, 0, -5, (UInt16)dwCmd, fnCallBackUpd);
                }
                else
                {
                    m_nErrCode = fncSetBackgroundCheck32(SRV_UPDATER, m_lKeyIDEx1, 0, 0, 0, -5, (UInt16)dwCmd, fnCallBackUpd);
                }

                m_strErrStr = GetErrStr(m_nErrCode);
                if (m_nErrCode == RES_SUCCESS)
                    return (true);
                return (false);

            }
            catch (Exception e)
            {
                HandleException(e.Message);
                return (false);
            }
        }

        /// <summary>
        /// Unlike the other wrappers this does not reset the error fields first, but both are
        /// overwritten by the call result or by HandleException.
        /// </summary>
        public bool DoString(string str, UInt32 dwCmd)
        {
            try
            {
                if (isProcess64())
                {
                    m_nErrCode = fncDoString64(SRV_UPDATER, m_lKeyIDEx1, str, (UInt16)dwCmd);
                }
                else
                {
                    m_nErrCode = fncDoString32(SRV_UPDATER, m_lKeyIDEx1, str, (UInt16)dwCmd);
                }

                m_strErrStr = GetErrStr(m_nErrCode);
                if (m_nErrCode == RES_SUCCESS)
                    return (true);
                return (false);
            }
            catch (Exception e)
            {
                HandleException(e.Message);
                return (false);
            }
        }

        /// <summary>
        /// Asks the library for the text of a result code; the code is cast to UInt16, and any
        /// exception gives an empty string instead of an error.
        /// </summary>
        public string GetErrStr(int nErrCode)
        {
            try
            {
                // Fixed 128-byte buffer; CStrToStr stops at the first NUL the library writes.
                Byte[] bsErrStr = new byte[128];

                if (isProcess64())
                {
                    fncGetErrStr64(SRV_UPDATER, (UInt16)nErrCode, bsErrStr);
                }
                else
                {
                    fncGetErrStr32(SRV_UPDATER, (UInt16)nErrCode, bsErrStr);
                }

                return (CStrToStr(bsErrStr));
            }
            catch
            {
                return ("");
            }
        }

        /// <summary>
        /// Runs on whatever thread the native library calls back on, so handlers must marshal to
        /// the UI thread themselves if they need it. Any exception, including one from a handler,
        /// is logged and not passed back into native code.
        /// </summary>
        private void ResultProcUpd(UInt16 sType, UInt16 nMode, string strParameter)
        {
            try
            {

                if (nMode == MODE_INITIALIZE)
                {
                    // For a folder parameter such as dir\sub, Status.ini is dir\sub\Status.ini and
                    // Settings.ini is dir\sub\..\Settings.ini, which resolves to dir\Settings.ini.
                    m_strStatusFile = strParameter + "\\Status.ini";
                    m_strSettingsFile = strParameter + @"\..\Settings.ini";
                }

                // Invokes every handler subscribed through any instance.
                OnResultUpd((int)sType, (int)nMode, strParameter);
            }
            catch (Exception e)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(e, "UpdateCheck => ResultProcUpd", "Error");
            }
        }

        public UInt32 KeyID
        {
            get { return (m_lKeyID); }
            set { m_lKeyID = value; }
        }

        public int ProgramID
        {
            get { return (m_nProgramID); }
            set { m_nProgramID = value; }
        }

        public UInt32 KeyIDEx1
        {
            get { return (m_lKeyIDEx1); }
            set { m_lKeyIDEx1 = value; }
        }

        /// <summary>
        /// The setter hands the path to the native library first and stores it only if that call
        /// returns; an exception leaves the old value and is swallowed.
        /// </summary>
        public string AppPath
        {
            get { return (m_strAppPath); }
            set
            {
                try
                {
                    if (isProcess64())
                    {
                        fncSetAppPath64(value);
                    }
                    else
                    {
                        fncSetAppPath32(value);
                    }

                    m_strAppPath = value;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Same pattern as AppPath: the native call first, then the field, with failures ignored.
        /// </summary>
        public string UpdaterStartup
        {
            get { return (m_strUpdaterStartup); }
            set
            {
                try
                {
                    if (isProcess64())
                    {
                        fncSetUpdaterStartup64(value);
                    }
                    else
                    {
                        fncSetUpdaterStartup32(value);
                    }

                    m_strUpdaterStartup = value;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Holds the code of the last native call, or ERR_EXCEPTION (90) after a caught exception.
        /// </summary>
        public int ErrCode
        {
            get { return (m_nErrCode); }
        }

        public string ErrStr
        {
            get { return (m_strErrStr); }
        }

        // ステータス
        public int Status
        {
            // Every status property rereads Status.ini on each access, so its value follows the
            // library's latest write without any caching here.
            get { return (ReadProfileInteger(SECTION_UPDATE, "Status", m_strStatusFile)); }
        }

        // タイトル
        public string Title
        {
            get { return (ReadProfileString(SECTION_UPDATE, "Title", m_strStatusFile)); }
        }

        // バージョン
        public string VersionStr
        {
            get { return (ReadProfileString(SECTION_UPDATE, "Version", m_strStatusFile)); }
        }

        // リリース日の文字列
        public string ReleaseDateStr
        {
            get { return (ReadProfileString(SECTION_UPDATE, "ReleaseDate", m_strStatusFile)); }
        }

        // 説明文書URL
        public string DescriptionURL
        {
            get { return (ReadProfileString(SECTION_UPDATE, "DescriptionURL", m_strStatusFile)); }
        }

        // ダウンロードURL
        public string DownloadURL
        {
            get { return (ReadProfileString(SECTION_UPDATE, "DownloadURL", m_strStatusFile)); }
        }

        // ダウンロードサイズ
        public double DownloadSize
        {
            // Read as an integer and widened to double, so any fractional part in the file is not
            // kept.
            get { return (ReadProfileInteger(SECTION_UPDATE, "DownloadSize", m_strStatusFile)); }
        }

        // ダウンロードサイズの文字列
        public string DownloadSizeStr
        {
            get { return (ReadProfileString(SECTION_UPDATE, "DownloadSizeStr", m_strStatusFile)); }
        }

        // 更新ファイル名
        public string UpdateFile
        {
            get { return (ReadProfileString(SECTION_UPDATE, "UpdateFile", m_strStatusFile)); }
        }

        // コンポーネントアップデート
        public bool DisabledAutoUpdate
        {
            // Any nonzero Disabled value reads as true; the setter writes 1 or 0 to Settings.ini.
            get { return (ReadProfileBoolean(SECTION_AUTOUPDATE, "Disabled", m_strSettingsFile)); }
            set { WriteProfileBoolean(SECTION_AUTOUPDATE, "Disabled", value, m_strSettingsFile); }
        }

        // アップデート通知ダイアログ間隔
        public int PromptInterval
        {
            // A missing key reads as 0; the setter writes the decimal text of the value.
            get { return (ReadProfileInteger(SECTION_PROMPT, "Interval", m_strSettingsFile)); }
            set { WriteProfileInteger(SECTION_PROMPT, "Interval", value, m_strSettingsFile); }
        }

        /// <summary>
        /// Decodes bytes up to the first NUL, or the whole array if it has none, as ASCII; in
        /// .NET's ASCIIEncoding a byte above 0x7F becomes '?'. For example, bytes 0x4F 0x4B 0x00
        /// 0x41 give "OK".
        /// </summary>
        private string CStrToStr(Byte[] CStr)
        {
            try
            {

                System.Text.ASCIIEncoding sjisEnc = new System.Text.ASCIIEncoding();

                int i = 0;
                // After the loop, i is the index of the first zero byte, or CStr.Length when there
                // is none, which is exactly the byte count to decode.
                for (i = 0; i < CStr.Length; i++)
                {
                    if (CStr[i] == 0)
                    {
                        break;
                    }
                }
                return (sjisEnc.GetString(CStr, 0, i));
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "UpdateCheck => CStrToStr", "Error");
                return (string.Empty);
            }
        }

        /// <summary>
        /// Decodes exactly nCount bytes without looking for a NUL; a count past the array end
        /// throws and is logged, and the result is empty.
        /// </summary>
        private string CStrToStr(Byte[] CStr, int nCount)
        {
            try
            {
                System.Text.ASCIIEncoding sjisEnc = new System.Text.ASCIIEncoding();

                return (sjisEnc.GetString(CStr, 0, nCount));
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "UpdateCheck => CStrToStr", "Error");
                return (string.Empty);
            }
        }

        /// <summary>
        /// Produces ASCII bytes with no trailing NUL; characters outside ASCII become '?'.
        /// </summary>
        private Byte[] StrToCStr(string str)
        {
            try
            {
                System.Text.ASCIIEncoding sjisEnc = new System.Text.ASCIIEncoding();

                return (sjisEnc.GetBytes(str));
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "UpdateCheck => StrToCStr", "Error");
                return (new byte[0]);
            }
        }

        /// <summary>
        /// Marks the last operation as failed with ERR_EXCEPTION and keeps the exception message as
        /// the error text.
        /// </summary>
        private void HandleException(string strMessage)
        {
            m_nErrCode = ERR_EXCEPTION;
            m_strErrStr = strMessage;
        }

        /// <summary>
        /// Resets the identifiers and INI paths but not AppPath or UpdaterStartup, whose setters
        /// call native code.
        /// </summary>
        private void InitProp()
        {
            m_lKeyID = 0;
            m_nProgramID = 0;
            m_lKeyIDEx1 = 0;
            m_strStatusFile = "";
            m_strSettingsFile = "";
        }

        /// <summary>
        /// Called before most native calls so that a stale error never outlives the call that
        /// follows.
        /// </summary>
        private void InitResProp()
        {
            m_nErrCode = 0;
            m_strErrStr = "";
        }

        /// <summary>
        /// A pointer size of 8 bytes means a 64-bit process and selects Ekc6420.dll; otherwise
        /// Ekc3220.dll is used.
        /// </summary>
        private bool isProcess64()
        {
            if (IntPtr.Size == 8)
                return (true);
            else
                return (false);
        }

        /// <summary>
        /// Reads one key into a 256-byte buffer; longer values are cut off by
        /// GetPrivateProfileString, and a missing key gives "".
        /// </summary>
        private string ReadProfileString(string strSectionName, string strKeyName, string strFileName)
        {

            try
            {
                UInt32 nRetData;
                Byte[] bsRetData = new Byte[256];


                // The return value is the number of characters copied, so 0 covers both a missing
                // key and an empty value.
                nRetData = fncGetPrivateProfileString(strSectionName, strKeyName, "", bsRetData, (UInt32)bsRetData.Length, strFileName);
                if (nRetData != 0)
                    return (CStrToStr(bsRetData));
                return ("");
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "UpdateCheck => ReadProfileString", "Error");
                return ("");
            }
        }

        private int ReadProfileInteger(string strSectionName, string strKeyName, string strFileName)
        {
            // The unsigned result is cast to int, so a negative value stored in the file comes
            // back negative.
            return ((int)fncGetPrivateProfileInt(strSectionName, strKeyName, 0, strFileName));
        }

        private bool ReadProfileBoolean(string strSectionName, string strKeyName, string strFileName)
        {
            // A missing key uses the default 0, so it reads as false.
            if (fncGetPrivateProfileInt(strSectionName, strKeyName, 0, strFileName) == 0)
                return (false);
            return (true);
        }

        /// <summary>
        /// Returns the Win32 result, which is false when the write fails.
        /// </summary>
        private bool WriteProfileString(string strSectionName, string strKeyName, string strString, string strFileName)
        {
            return (fncWritePrivateProfileString(strSectionName, strKeyName, strString, strFileName));
        }

        private bool WriteProfileInteger(string strSectionName, string strKeyName, int nValue, string strFileName)
        {
            // Writes the decimal text of the value, so 30 is stored as "30".
            return (fncWritePrivateProfileString(strSectionName, strKeyName, nValue.ToString(), strFileName));
        }

        /// <summary>
        /// Stores true as "1" and false as "0", which ReadProfileBoolean reads back as nonzero and
        /// zero.
        /// </summary>
        private bool WriteProfileBoolean(string strSectionName, string strKeyName, bool bValue, string strFileName)
        {
            try
            {
                int nValue;
                if (bValue)
                    nValue = 1;
                else
                    nValue = 0;

                return (fncWritePrivateProfileString(strSectionName, strKeyName, nValue.ToString(), strFileName));
            }
            catch (Exception e)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(e, "UpdateCheck => WriteProfileBoolean", "Error");
                return false;
            }
        }
    }


    /// <summary>
    /// Result of the callback overloads of OpenUpdateSrv, pairing an outcome flag with a message.
    /// </summary>
    public class ReturnStatus
    {
        public string ErrorMessage { get; set; }
        /// <summary>
        /// True means success here: OpenUpdateSrv sets it only when the open and the callback
        /// registration both succeed.
        /// </summary>
        public bool ErrorStatus { get; set; }
    }

}
