/*
 * Runs the program's server-calling helpers against the local server that the xUnit fixture
 * provides, and checks what each one returns or sends. All tests share one fixture instance, so a
 * test that changes the fixture's data files, the registry or the OpenVPN folder puts back what
 * later tests read, in a finally block. Some checks also wait for lines the fixture reports, which
 * shows what the server received, such as a mail or a feedback request naming a GUID. The VPN test
 * prepares the install folder, registry values and activation key before it builds any helper,
 * because the helper reads them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using EllaLio.AppHelper;
using EllaLio.Models;
using Microsoft.Win32;
using PrivacyCore.Models.Constants;
using Xunit;
using Core = PrivacyCore.PrivacyCore;

namespace EllaLio.Tests
{
    /// <summary>
    /// The program's server callers (dark-web scan and verification, feedback IPM, VPN) against the
    /// server stand-in that the fixture starts on the loopback address the test config names.
    /// </summary>
    [Collection("ServerStandIn")]
    public class ServerTests
    {
        /// <summary>
        /// xUnit passes the shared fixture in through the constructor, and the tests use it for its
        /// data folder and its reported lines.
        /// </summary>
        private readonly ServerStandInFixture server;

        public ServerTests(ServerStandInFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void DarkWebScan_ReturnsTheBreachesOfAListedAddressAndNoneOfAnUnlistedOne()
        {
            DWSHelper helper = new DWSHelper();
            // The padded address must still match the listed entry, so the scan is expected to
            // trim or ignore the surrounding spaces.
            DarkWebScanResult listed = helper.DarkWebScanCallout(" alice@example.com ", null, "guid-scan");
            Assert.Equal(2, listed.count);
            Assert.Equal("Example Games", listed.company);
            Assert.Contains(listed.latestBreach, b => b.category == "password_plaintext");

            // An unlisted address gives a count of 0 and an empty list, not a null one, which
            // separates "no breaches" from the failure case below.
            DarkWebScanResult unlisted = helper.DarkWebScanCallout("nobody@example.net", null, "guid-scan");
            Assert.Equal(0, unlisted.count);
            Assert.Empty(unlisted.latestBreach);
        }

        [Fact]
        public void EmailStatus_IsVerifiedOnlyOnceTheConfirmationAddressIsRequested()
        {
            DWSHelper helper = new DWSHelper();
            // The three status reads, taken in this order, check each step: not found, then
            // awaiting verification once it is requested, then verified once the link is opened.
            Assert.Equal("EmailNotFound", helper.DarkWebScanEmailStatus("bob@example.org", "", "guid-verify").status);
            string message;
            Assert.True(helper.DarkWebScanVerifyEmail("bob@example.org", "", "guid-verify", out message));
            Assert.Equal("AwaitingVerification", helper.DarkWebScanEmailStatus("bob@example.org", "", "guid-verify").status);

            // This blocks until the fixture reports the mail, and the link runs from the first
            // "http" to the end of the line. If the line has no "http", IndexOf returns -1 and
            // Substring throws.
            string mail = server.WaitForLine("mail to bob@example.org");
            using (WebClient client = new WebClient())
            {
                // Opening the link is what confirms the address; the body of the response is
                // thrown away.
                client.DownloadString(mail.Substring(mail.IndexOf("http", StringComparison.Ordinal)));
            }
            Assert.Equal("Verified", helper.DarkWebScanEmailStatus("bob@example.org", "", "guid-verify").status);
        }

        [Fact]
        public void ServerError_GivesTheEmptyResultTheCallersTreatAsAFailedScan()
        {
            string breaches = Path.Combine(server.DataFolder, "breaches.json");
            // The original file is kept so that the finally block can restore it, or later scans
            // would hit the broken JSON.
            string kept = File.ReadAllText(breaches);
            // Invalid JSON makes the server fail this request, while the helper call itself is
            // expected not to throw.
            File.WriteAllText(breaches, "{ broken");
            try
            {
                DarkWebScanResult result = new DWSHelper().DarkWebScanCallout("alice@example.com", "", "guid-error");
                // A null list with a count of 0 is the failure shape, unlike the empty list that
                // an unlisted address gets.
                Assert.Null(result.latestBreach);
                Assert.Equal(0, result.count);
            }
            finally
            {
                File.WriteAllText(breaches, kept);
            }
        }

        [Fact]
        public void ConfirmFeedbackIPM_ReturnsTheNextEpochTheServerSetsForTheLicence()
        {
            // The HKCU GUID is what the call sends, and the fixture's line naming it confirms the
            // server saw it.
            Core.Instance.RegistryHelper.SaveHKCUKeyValue("GUID", "guid-feedback");
            // Seconds since the Unix epoch, taken before the call, so that the returned epoch
            // can't fall below this plus the interval.
            double now = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            double epoch;
            Assert.True(Core.Instance.APIHelper.ConfirmFeedbackIPM("Free", out epoch));
            // Data\ipm.json asks a free licence again after 14 days.
            Assert.InRange(epoch, now + 1209600, now + 1209600 + 60);
            Assert.NotNull(server.WaitForLine("feedback ipm for guid-feedback"));
        }

        [Fact]
        public void VpnHelper_LoadsTheServiceEndpointsAndWritesTheChosenOnesConfigWithoutBomBeforeStartingOpenVpn()
        {
            // The install folder's OpenVPN client is a script that records how it was started.
            string install = Path.Combine(TestDatabase.Root, "Install");
            string openVpn = Path.Combine(install, "openvpn", "x86");
            Directory.CreateDirectory(openVpn);
            string started = Path.Combine(openVpn, "started.txt");
            // The fake client writes its arguments to started.txt, so the test can see that the
            // config was passed in. chmod makes it executable, which needs a Unix host.
            File.WriteAllText(Path.Combine(openVpn, "openvpn.exe"), "#!/bin/sh\necho \"$@\" > \"" + started + "\"\n");
            Process.Start("chmod", "+x \"" + Path.Combine(openVpn, "openvpn.exe") + "\"").WaitForExit();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GalveVel.ModelHelper.Constants.RegistryPath.UninstallEllaLioPath))
            {
                // DBRelativePath is the path after "Data Source=" in the first segment of the
                // connection string. It is set here together with InstallLocation so the helper
                // finds both the database and the openvpn folder.
                key.SetValue("DBRelativePath", MiroTra.Helper.GetConnectionString().Split(';')[0].Substring("Data Source=".Length));
                key.SetValue("InstallLocation", install);
            }
            // The activation key sent with the endpoint request below.
            Core.Instance.RegistryHelper.SaveHKCUKeyValue(ConfigKey.ActivationKey, "VPN-KEY-1");
            // The Cef VPN tab's helper: its endpoint list is GalveVel's (LoadVpnEndpoints also
            // reads Index, which does not load under Mono), its connect is its own.
            VPNHelper helper = new VPNHelper(null);
            try
            {
                bool upgrade;
                var endpoints = GalveVel.ModelHelper.VPNHelper.GetVPNClusters("VPN-KEY-1", true, out upgrade);
                Assert.Equal(new[] { "Amsterdam", "New York", "Singapore" }, endpoints.Select(e => e.location));

                // The third endpoint, Singapore, is chosen. The client starts without the call
                // waiting for it, so the test polls below.
                helper.ConnectToEndpointAction(endpoints[2].ip);
                // The test polls for up to 200 × 50 ms, about 10 seconds. If the file never
                // appears, the reads that follow fail.
                for (int i = 0; i < 200 && !File.Exists(started); i++)
                {
                    Thread.Sleep(50);
                }
                byte[] config = File.ReadAllBytes(Path.Combine(openVpn, "ellalio.ovpn"));
                // A first byte of 0xEF would begin a UTF-8 byte order mark.
                Assert.NotEqual(0xEF, config[0]);
                Assert.Contains("remote 203.0.113.30 443", System.Text.Encoding.UTF8.GetString(config));
                Assert.Contains("--config", File.ReadAllText(started));
                Assert.True(helper.IsVPNConnectionInProgress);
            }
            finally
            {
                // Disconnecting and dropping InstallLocation leave the registry in place for other
                // tests, while DBRelativePath stays, since the database is still in use.
                helper.DisconnectToEndpointAction(true);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GalveVel.ModelHelper.Constants.RegistryPath.UninstallEllaLioPath))
                {
                    key.DeleteValue("InstallLocation", false);
                }
            }
        }
    }
}
