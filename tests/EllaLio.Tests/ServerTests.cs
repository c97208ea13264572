using System;
using System.IO;
using System.Net;
using EllaLio.AppHelper;
using EllaLio.Models;
using Xunit;
using Core = PrivacyCore.PrivacyCore;

namespace EllaLio.Tests
{
    /// <summary>
    /// The program's server callers (dark-web scan and verification, feedback IPM) against the
    /// server stand-in that the fixture starts on the loopback address the test config names.
    /// </summary>
    [Collection("ServerStandIn")]
    public class ServerTests
    {
        private readonly ServerStandInFixture server;

        public ServerTests(ServerStandInFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void DarkWebScan_ReturnsTheBreachesOfAListedAddressAndNoneOfAnUnlistedOne()
        {
            DWSHelper helper = new DWSHelper();
            DarkWebScanResult listed = helper.DarkWebScanCallout(" alice@example.com ", null, "guid-scan");
            Assert.Equal(2, listed.count);
            Assert.Equal("Example Games", listed.company);
            Assert.Contains(listed.latestBreach, b => b.category == "password_plaintext");

            DarkWebScanResult unlisted = helper.DarkWebScanCallout("nobody@example.net", null, "guid-scan");
            Assert.Equal(0, unlisted.count);
            Assert.Empty(unlisted.latestBreach);
        }

        [Fact]
        public void EmailStatus_IsVerifiedOnlyOnceTheConfirmationAddressIsRequested()
        {
            DWSHelper helper = new DWSHelper();
            Assert.Equal("EmailNotFound", helper.DarkWebScanEmailStatus("bob@example.org", "", "guid-verify").status);
            // The send goes out here with DarkWebScanVerifyEmail's form: that method first runs the
            // internet check, whose outside address has no setting yet.
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                client.UploadString(DWSConstants.DWSUri + "email/verification", "Email=bob%40example.org&ActivationKey=&GUID=guid-verify");
            }
            Assert.Equal("AwaitingVerification", helper.DarkWebScanEmailStatus("bob@example.org", "", "guid-verify").status);

            string mail = server.WaitForLine("mail to bob@example.org");
            using (WebClient client = new WebClient())
            {
                client.DownloadString(mail.Substring(mail.IndexOf("http", StringComparison.Ordinal)));
            }
            Assert.Equal("Verified", helper.DarkWebScanEmailStatus("bob@example.org", "", "guid-verify").status);
        }

        [Fact]
        public void ServerError_GivesTheEmptyResultTheCallersTreatAsAFailedScan()
        {
            string breaches = Path.Combine(server.DataFolder, "breaches.json");
            string kept = File.ReadAllText(breaches);
            File.WriteAllText(breaches, "{ broken");
            try
            {
                DarkWebScanResult result = new DWSHelper().DarkWebScanCallout("alice@example.com", "", "guid-error");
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
            Core.Instance.RegistryHelper.SaveHKCUKeyValue("GUID", "guid-feedback");
            double now = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            double epoch;
            Assert.True(Core.Instance.APIHelper.ConfirmFeedbackIPM("Free", out epoch));
            // Data\ipm.json asks a free licence again after 14 days.
            Assert.InRange(epoch, now + 1209600, now + 1209600 + 60);
            Assert.NotNull(server.WaitForLine("feedback ipm for guid-feedback"));
        }
    }
}
