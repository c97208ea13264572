/*
 * Static utilities shared across the app: a connectivity probe, NLog wrappers, reads from the
 * uninstall registry key with a Wow64 fallback, a connection string built from that key, enum
 * lookups, per-language date formatting, an NTP time query and an email pattern check. Most
 * methods catch their own exceptions, log them through WriteLogEntries and return a fallback
 * instead of throwing: false, an empty string, null or local time. GoogleAnalyticsHelper depends
 * on the connectivity check and the logging methods.
 */
using Microsoft.Win32;
using Priroto.EllaLio.Helper;
using System;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;

namespace GalveVel.ModelHelper
{
    public static class Helper
    {
        #region Network Functions

        /// <summary>
        /// To check internet connection in demand. appSettings ConnectivityCheckUrl may point the
        /// check at another address.
        /// </summary>
        /// <returns></returns>
        public static bool CheckForInternetConnection()
        {
            try
            {
                // Returns true as soon as the stream opens; the using blocks then close it and
                // dispose the client. Any exception, such as DNS, timeout or an HTTP error status,
                // yields false. An empty or missing ConnectivityCheckUrl falls back to the
                // built-in address.
                using (var client = new WebClient())
                using (client.OpenRead(System.Configuration.ConfigurationManager.AppSettings["ConnectivityCheckUrl"] is string url && url.Length > 0 ? url : "http://clients3.google.com/generate_204"))
                    return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Logging
        public static void WriteLogEntries(Exception ex, string FunctionName, string type = "Error")
        {
            // Only the exact string "Error" logs at error level; any other type logs as a warning.
            // If NLogHelper.Logger is null, nothing is logged.
            if(type == "Error")
                NLogHelper.Logger?.Error(ex, FunctionName);
            else
                NLogHelper.Logger?.Warn(ex, FunctionName);
        }
        public static void WriteLog(string message, string FunctionName)
        {
            NLogHelper.Logger?.Info(message, FunctionName);
        }
        #endregion

        #region RegistryFunctions

        /// <summary>
        /// Reads the database path from the registry and trims surrounding double quotes. For
        /// example, "\"C:\\db\\x.db\"" becomes C:\db\x.db. An empty path gives a Data Source with
        /// no value.
        /// </summary>
        public static string GetConnectionString()
        {
            string connectionString = string.Empty;
            try
            {
                string path = ReadRegistryKey("DBRelativePath");
                path = string.IsNullOrEmpty(path) ? path : path.Trim('"');
                connectionString = $"Data Source={path};Persist Security Info=True;Password=DB_PASSWORD_PLACEHOLDER";
            }
            catch (Exception ex)
            {
                WriteLogEntries(ex, "GetConnectionString");
                // If anything in the try throws, the process ends with exit code 0 right after
                // logging.
                Environment.Exit(0);
            }
            return connectionString;
        }

        /// <summary>
        /// Looks under the local-machine uninstall path first, then the Wow64 path. If neither
        /// exists, the error is logged and an empty string is returned. If the key exists but the
        /// value does not, GetValue gives null, so null is returned. A non-string value fails the
        /// cast and also returns an empty string.
        /// </summary>
        public static string ReadRegistryKey(string key)
        {
            try
            {
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallEllaLioPath);
                if (registryKey == null)
                {
                    registryKey = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallEllaLioPathWow64); //For 64 bit OS
                    if (registryKey == null)
                    {
                        throw new Exception("Registry key not found");
                    }
                }
                string promptValue = (string)registryKey.GetValue(key);
                return promptValue;
            }
            catch (Exception ex)
            {
                WriteLogEntries(ex, "ReadRegistryKey");
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the member whose Int32 form equals value. If nothing matches, it returns the
        /// first entry Enum.GetValues yields. An enum with no members throws at the [0] index.
        /// </summary>
        public static T GetEnumValue<T>(object value) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new Exception("T must be an Enumeration type.");
            }

            T val = ((T[])Enum.GetValues(typeof(T)))[0];
            foreach (T enumValue in (T[])Enum.GetValues(typeof(T)))
            {
                // Dynamic dispatch picks int.Equals(int) only when value's runtime type converts
                // implicitly to int, such as an int or short. A long, string or boxed enum goes to
                // Equals(object) and never matches.
                if (Convert.ToInt32(enumValue).Equals((dynamic)value))
                {
                    val = enumValue;
                    break;
                }
            }
            return val;
        }
        /// <summary>
        /// Case-sensitive comparison against each member's ToString name. A null or unknown name
        /// falls back to the first value from Enum.GetValues.
        /// </summary>
        public static T GetEnumValueFromString<T>(string value) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new Exception("T must be an Enumeration type.");
            }

            T val = ((T[])Enum.GetValues(typeof(T)))[0];
            foreach (T enumValue in (T[])Enum.GetValues(typeof(T)))
            {
                if (enumValue.ToString().Equals(value))
                {
                    val = enumValue;
                    break;
                }
            }
            return val;
        }

        /// <summary>
        /// Opens the uninstall key with write access rather than writing anything, using the same
        /// Wow64 fallback as ReadRegistryKey. The caller owns the returned key and must dispose it.
        /// Failure is logged and returns null.
        /// </summary>
        public static RegistryKey WriteRegistryKey()
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallEllaLioPath, true);
                if (key == null)
                {
                    key = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallEllaLioPathWow64, true); //For 64 bit OS
                    if (key == null)
                    {
                        throw new Exception("Registry key not found");
                    }
                }
                return key;
            }
            catch (Exception ex)
            {
                WriteLogEntries(ex, "WriteRegistryKey");
                return null;
            }
        }
        #endregion

        #region Language helper
        /// <summary>
        /// isToShowDate true gives the date only; false appends 24-hour time. In custom formats,
        /// '/' and ':' take the current culture's separators, while '.' and '-' stay literal.
        /// Languages without a case use the month-first English layout. If formatting throws, an
        /// empty string is returned.
        /// </summary>
        public static string GetLocalizedDate(bool isToShowDate, DateTime dateTime, EllaLioLanguages language)
        {
            string date = string.Empty;
            try
            {
                switch (language)
                {
                    case EllaLioLanguages.German:
                        date = isToShowDate ? dateTime.ToString("dd.MM.yyyy") : dateTime.ToString("dd.MM.yyyy HH:mm:ss");
                        break;
                    case EllaLioLanguages.English:
                        date = isToShowDate ? dateTime.ToString("MM-dd-yyyy") : dateTime.ToString("MM-dd-yyyy HH:mm:ss");
                        break;
                    case EllaLioLanguages.Spanish:
                        date = isToShowDate ? dateTime.ToString("dd/MM/yyyy") : dateTime.ToString("dd/MM/yyyy HH:mm:ss");
                        break;
                    case EllaLioLanguages.French:
                        date = isToShowDate ? dateTime.ToString("dd/MM/yyyy") : dateTime.ToString("dd/MM/yyyy HH:mm:ss");
                        break;
                    case EllaLioLanguages.Italian:
                        date = isToShowDate ? dateTime.ToString("dd/MM/yyyy") : dateTime.ToString("dd/MM/yyyy HH:mm:ss");
                        break;
                    case EllaLioLanguages.Japanese:
                        date = isToShowDate ? dateTime.ToString("yyyy-MM-dd") : dateTime.ToString("yyyy-MM-dd HH:mm:ss");
                        break;
                    case EllaLioLanguages.Dutch:
                        date = isToShowDate ? dateTime.ToString("dd-MM-yyyy") : dateTime.ToString("dd-MM-yyyy HH:mm:ss");
                        break;
                    case EllaLioLanguages.Russian:
                        date = isToShowDate ? dateTime.ToString("dd.MM.yyyy") : dateTime.ToString("dd.MM.yyyy HH:mm:ss");
                        break;
                    case EllaLioLanguages.Chinese:
                        date = isToShowDate ? dateTime.ToString("yyyy-MM-dd") : dateTime.ToString("yyyy-MM-dd HH:mm:ss");
                        break;
                    default:
                        date = isToShowDate ? dateTime.ToString("MM-dd-yyyy") : dateTime.ToString("MM-dd-yyyy HH:mm:ss");
                        break;
                }
            }
            catch (Exception ex)
            {
                WriteLogEntries(ex, "EllaLioDashboard => GetLocalizedDate");
            }
            return date;
        }
        #endregion
        #region "NTP Server Time functions"

        public static DateTime GetNetworkTime()
        { //Optimized function to get time from network server
            //default Windows time server
            try
            {
                // The 48-byte buffer serves as both the request packet and the reply buffer.
                var ntpData = new byte[48];
                ntpData[0] = 0x1B; //LeapIndicator = 0 (no warning), VersionNum = 3 (IPv4 only), Mode = 3 (Client Mode)
                var addresses = Dns.GetHostEntry("time.windows.com").AddressList;

                //The UDP port number assigned to NTP is 123
                var ipEndPoint = new IPEndPoint(addresses[0], 123);

                //NTP uses UDP
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.Connect(ipEndPoint);

                    //Stops code hang if NTP is blocked
                    socket.ReceiveTimeout = 3000;

                    socket.Send(ntpData);
                    // The reply overwrites the request in place. If no reply arrives within the
                    // timeout, Receive throws and the method falls back to local time.
                    socket.Receive(ntpData);
                    socket.Close();
                }

                //Offset to get to the "Transmit Timestamp" field (time at which the reply 
                //departed the server for the client, in 64-bit timestamp format."
                const byte serverReplyTime = 40;

                //Get the seconds part
                ulong intPart = BitConverter.ToUInt32(ntpData, serverReplyTime);

                //Get the seconds fraction
                ulong fractPart = BitConverter.ToUInt32(ntpData, serverReplyTime + 4);

                //Convert From big-endian to little-endian
                intPart = SwapEndianness(intPart);
                fractPart = SwapEndianness(fractPart);

                // The seconds are scaled to milliseconds. The fraction is a 32-bit binary fraction
                // of a second, so multiplying by 1000 and dividing by 2^32 gives milliseconds. For
                // example, a fraction of 0x80000000 adds 500 ms.
                var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

                //**UTC** time
                var networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);

                // The NTP epoch starts in 1900 UTC; the result is converted to the machine's local
                // time zone.
                return networkDateTime.ToLocalTime();
            }
            catch (Exception ex)
            {
                // Any failure, including DNS, socket or timeout errors, returns the local clock
                // unlogged.
                return DateTime.Now;
            }
        }
        /// <summary>
        /// Reverses the four low bytes, turning the big-endian network value into host order. For
        /// example, 0x11223344 becomes 0x44332211. Bits above 32 are discarded.
        /// </summary>
        private static uint SwapEndianness(ulong x)
        {
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }
        #endregion

        #region Email validation
        public static bool IsEmailValid(string email)
        {
            if (string.IsNullOrEmpty(email)) return false;
            try
            {
                string pattern = @"^[\w\-_]+(\.[\w\-_]+)*@((([\-\w]+\.)+[a-zA-Z]{2,})|(([0-9]{1,3}\.){3}[0-9]{1,3}))$";
                bool status = System.Text.RegularExpressions.Regex.IsMatch(email, pattern);
                return status;
            }
            catch (Exception ex)
            {
                WriteLogEntries(ex, "Helper => IsEmailKeyValid");
                return false;
            }
        }
        #endregion
    }
}
