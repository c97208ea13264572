/*
 * Posts form-encoded requests to a remote service rooted at DWSConstants.DWSUri, with one method
 * for each endpoint: search, email verification, email status, monitor toggle and email edit. Each
 * method turns null or blank inputs into empty strings and trims the rest. It URL-encodes them
 * into a request body, sends it with a new WebClient, and then either deserializes the JSON reply
 * or reports success as true. Exceptions are caught and logged through PrivacyCore. On failure the
 * scan returns an empty result, the status call returns null and the boolean calls return false.
 * The three boolean calls first check the internet connection. No state is kept between calls.
 */
using Newtonsoft.Json;
using PrivacyCore.Helper;
using System;
using System.Net;
using EllaLio.Models;

namespace EllaLio.AppHelper
{
    public class DWSHelper
    {
        #region Scan  
        /// <summary>
        /// Runs a scan for one email and returns the deserialized reply.
        /// </summary>
        internal DarkWebScanResult DarkWebScanCallout(string email, string activationKey, string guid)
        {
            try
            {
                email = string.IsNullOrWhiteSpace(email) ? string.Empty : email.Trim();
                activationKey = string.IsNullOrWhiteSpace(activationKey) ? string.Empty : activationKey.Trim();
                guid = string.IsNullOrWhiteSpace(guid) ? string.Empty : guid.Trim();

                string postData = "Email=" + WebUtility.UrlEncode(email) + "&ActivationKey=" + WebUtility.UrlEncode(activationKey) + "&GUID=" + WebUtility.UrlEncode(guid);

                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    // UploadString posts the body, and a non-success status code raises a
                    // WebException that lands in the catch below.
                    var responsce = client.UploadString(DWSConstants.DWSUri + "search", postData);
                    return JsonConvert.DeserializeObject<DarkWebScanResult>(responsce);
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                // Callers get a default-constructed result rather than null, so a failed call
                // looks the same as a scan with empty fields.
                return new DarkWebScanResult();
            }
        }
        #endregion Scan  

        #region VerifyEmail  
        /// <summary>
        /// Returns true once the verification request completes. The message output is only set
        /// when the failure looks like a 403.
        /// </summary>
        internal bool DarkWebScanVerifyEmail(string email, string activationKey, string guid, out string message)
        {
            message = string.Empty;
            try
            {
                email = string.IsNullOrWhiteSpace(email) ? string.Empty : email.Trim();
                guid = string.IsNullOrWhiteSpace(guid) ? string.Empty : guid.Trim();
                activationKey = string.IsNullOrWhiteSpace(activationKey) ? string.Empty : activationKey.Trim();

                string postData = "Email=" + WebUtility.UrlEncode(email) + "&ActivationKey=" + WebUtility.UrlEncode(activationKey) + "&GUID=" + WebUtility.UrlEncode(guid);

                // When there is no connection the method returns false and leaves message empty,
                // so callers cannot tell this case from other failures by the message.
                if (!PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection()) return false;
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    client.UploadString(DWSConstants.DWSUri + "email/verification", postData);
                    // The reply body is ignored, so any request that completes counts as success.
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The status is found by searching the exception text. WebClient reports a
                // forbidden reply as "(403) Forbidden", which sets a lookup key rather than
                // display text.
                if (ex.Message.Contains("403"))
                {
                    message = "err-msg-activation-key-already-been-used";
                }
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }
        #endregion

        #region EmailStatus
        /// <summary>
        /// Unlike the other inputs, activationKey is sent as given, without trimming.
        /// </summary>
        internal DarkWebScanEmailStatusResult DarkWebScanEmailStatus(string email, string activationKey, string guid)
        {
            try
            {
                email = string.IsNullOrWhiteSpace(email) ? string.Empty : email.Trim();
                guid = string.IsNullOrWhiteSpace(guid) ? string.Empty : guid.Trim();

                string postData = "Email=" + WebUtility.UrlEncode(email) + "&ActivationKey=" + WebUtility.UrlEncode(activationKey) + "&GUID=" + WebUtility.UrlEncode(guid);

                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    var responsce = client.UploadString(DWSConstants.DWSUri + "email/status", postData);
                    return JsonConvert.DeserializeObject<DarkWebScanEmailStatusResult>(responsce);
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                // Failure returns null, so callers must check for null before reading the result.
                return null;
            }
        }
        #endregion EmailStatus

        #region UpdateEmailMonitor
        /// <summary>
        /// Sends a request to turn monitoring for the email on or off. The activation key is not
        /// trimmed here either.
        /// </summary>
        internal bool DarkWebScanUpdateEmailMonitor(string email, string activationKey, string guid, bool enabled, out string message)
        {
            message = string.Empty;
            try
            {
                email = string.IsNullOrWhiteSpace(email) ? string.Empty : email.Trim();
                guid = string.IsNullOrWhiteSpace(guid) ? string.Empty : guid.Trim();
                // Only the fixed words "Enable" and "Disable" are sent, so this value is not
                // URL-encoded.
                string monitorStatus = enabled ? "Enable" : "Disable";
                string postData = "Email=" + WebUtility.UrlEncode(email) + "&ActivationKey=" + WebUtility.UrlEncode(activationKey) + "&GUID=" + WebUtility.UrlEncode(guid) + "&Monitor=" + monitorStatus;

                if (!PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection()) return false;
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    client.UploadString(DWSConstants.DWSUri + "email/monitor", postData);
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("403"))
                {
                    message = "err-msg-activation-key-already-been-used";
                }
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }
        #endregion UpdateEmailMonitor

        #region Edit Verified Email
        /// <summary>
        /// Sends both the old and the new address so the service can replace one with the other.
        /// The error handling is the same as for verification.
        /// </summary>
        internal bool DarkWebScanEditVerifiedEmail(string newEmail, string oldEmail, string activationKey, string guid, out string message)
        {
            message = string.Empty;
            try
            {
                newEmail = newEmail.NullOrWhitespace() ? string.Empty : newEmail.Trim();
                oldEmail = oldEmail.NullOrWhitespace() ? string.Empty : oldEmail.Trim();
                guid = guid.NullOrWhitespace() ? string.Empty : guid.Trim();
                activationKey = activationKey.NullOrWhitespace() ? string.Empty : activationKey.Trim();

                // The fields are in a different order from the other requests; a form body is read
                // by field name, so the order does not matter.
                string postData = "GUID=" + WebUtility.UrlEncode(guid) + "&NewEmail=" + WebUtility.UrlEncode(newEmail) + "&OldEmail=" + WebUtility.UrlEncode(oldEmail) + "&ActivationKey=" + WebUtility.UrlEncode(activationKey);

                if (!PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection()) return false;
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    client.UploadString(DWSConstants.DWSUri + "email/edit", postData);
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("403"))
                {
                    message = "err-msg-activation-key-already-been-used";
                }
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }
        #endregion Edit Verified Email
    }
}
