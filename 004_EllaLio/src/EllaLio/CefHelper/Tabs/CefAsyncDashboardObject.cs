/*
 * Builds the dashboard view for the page and handles two dashboard actions. UpdateDashboardTab
 * first recounts the tracking attempts, then reads the counters, top trackers, top websites,
 * tracking ID details and the any-browser protection flag. It sends them as one JSON argument to
 * DashboardDataUpdate, then refreshes the notification (unless onboarding) and the cards.
 * LooseTrackersNow passes the work to cefCommon, and LearnMore only records a tab choice for the
 * reports object.
 */
using CefSharp;
using Newtonsoft.Json;
using PrivacyCore;
using PrivacyCore.Models;
using PrivacyCore.Models.Constants;
using PrivacyCore.Models.Enum;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace EllaLio.CefHelper.Tabs
{
    /// <summary>
    /// Page JavaScript calls these methods; each one catches and logs its own exceptions.
    /// </summary>
    public class CefAsyncDashboardObject
    {
        Index MainForm;
        public CefAsyncDashboardObject(Index _mainForm)
        {
            this.MainForm = _mainForm;
        }

        /// <summary>
        /// Call the dashboard header part to update function and call HTML function
        /// </summary>
        public void UpdateDashboardTab()
        {

            try
            {
                // Asks the tracking helper for 10 trackers. If PrivacyCore or the helper is
                // missing, this is null and is serialized as null.
                var topTrackers = PrivacyCore.PrivacyCore.Instance?.TrackingHelper?.GetNTrackers(10);
                var topFiveTrackingWebsite = EllaLio.AppHelper.AppHelper.GetTopFiveTrackingWebsites();
                // Recounts the filter's rows, so the counters below follow them as they come.
                PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.ResetTrackingAttempt();
                // Convert.ToInt32 turns a null value into 0 but throws on non-numeric text. In
                // that case the catch logs it and no dashboard update is sent.
                int totalBlockedToday = Convert.ToInt32(
                                            PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.TrackingAttemptsBlocked_Today));
                int totalBlockedMonth = Convert.ToInt32(
                                            PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.TrackingAttemptsBlocked_Month));
                int totalBlocked = Convert.ToInt32(
                                            PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.TrackingAttemptsBlocked_Total));
                int totalCookiesCleared = Convert.ToInt32(
                                            PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.TotalCookiesCleared));
                // PartialCookies is null when the whitelist cannot be read, and is otherwise the
                // count of whitelist entries.
                var headerDetails = new
                {
                    TotalBlockedToday = totalBlockedToday,
                    TotalBlockedMonth = totalBlockedMonth,
                    TotalBlocked = totalBlocked,
                    TotalCookiesCleared = totalCookiesCleared,
                    PartialCookies = PrivacyCore.PrivacyCore.Instance?.WhitelistHelper?.GetCookieWhitelistFromFile()?.Count()
                };
                string trackingIdAutomatic = PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(
                                                    ConfigKey.TrackignDetailsAutomatic);
                int automaticChangeTimeLeft = EllaLio.AppHelper.AppHelper.GetTimeLeftToChangeTrackingId();
                // A missing or unparsable counter gives currentTrackerId 0.
                int.TryParse(PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(
                                ConfigKey.TrackingAttemptsBlocked_CurrentID),
                                out int currentTrackerId);
                string[] keys = { ConfigKey.GlobalFGChangesCH, ConfigKey.GlobalFGChangesEDGE, ConfigKey.GlobalFGChangesFF, ConfigKey.GlobalFGChangesIE, ConfigKey.GlobalFGChangesOPERA };
                var keyValues = PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValues(keys);
                bool isAnyTrue = keyValues?.Any(a => a.Value?.ToLower()?.Trim() == "true") ?? false;
                this.MainForm.RootBrowser.ExecuteScriptAsync("DashboardDataUpdate", JsonConvert.SerializeObject(new
                {
                    Tracers = topTrackers,
                    AutoProtection = isAnyTrue,
                    TopFiveData = topFiveTrackingWebsite,
                    HeaderDetails = headerDetails,
                    TrackingIdAutomatic = trackingIdAutomatic,
                    AutomaticChangeTimeLeft = automaticChangeTimeLeft,
                    CurrentTrackerId = currentTrackerId
                }));

                // Skipped during onboarding. Otherwise the notification refresh runs on a
                // background task, outside this try block.
                if (!Index.Onboarding)
                {
                    Task.Factory.StartNew(() => { this.MainForm.cefCommon.ShowTrackingAttemptNotification("refresh"); });
                }
                // Card data is sent after the dashboard data on the calling thread, so a failure
                // here is still caught and logged.
                this.MainForm.RootBrowser.ExecuteScriptAsync("UpdateCardDetails", JsonConvert.SerializeObject(this.MainForm.cefCommon.GetCardsAndPrivacyStrengthsData()));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Function to obfuscate the all added tracker
        /// </summary>
        /// <returns>-1 if error else 0 </returns>
        public int LooseTrackersNow()
        {
            try
            {
                this.MainForm.cefCommon.ObfuscateProtection("lose_trackers");
                return 0;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// Function to change tab to privacy point when "learn more" triggered from js
        /// </summary>
        public void LearnMore()
        {
            try
            {
                // Only records the choice in a static field of CefAsyncReportsObject; nothing is
                // sent to the page from here.
                CefAsyncReportsObject.InternalTabSelected = "privacyscore";
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }
    }
}
