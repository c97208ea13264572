using System;
using System.Linq;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// Reduces an address to the site it belongs to, for grouping tracking sources.
    /// </summary>
    public static class GetDomain
    {
        /// <summary>
        /// Second-level labels under which a country code's sites register (example.co.uk).
        /// </summary>
        private static readonly string[] SecondLevel = { "co", "com", "net", "org", "gov", "edu", "ac", "or", "ne" };

        /// <summary>
        /// The registrable domain of the address's host, lower case and without "www.": the last
        /// two labels, or three under a country code's second level. An IP address or a one-label
        /// host comes back whole.
        /// </summary>
        public static string GetDomainFromUrl(Uri url)
        {
            string host = url.Host.ToLowerInvariant().TrimEnd('.');
            if (url.HostNameType != UriHostNameType.Dns)
            {
                return host;
            }
            string[] labels = host.Split('.');
            if (labels.Length <= 2)
            {
                return host.StartsWith("www.") ? host.Substring(4) : host;
            }
            int take = 2;
            if (labels[labels.Length - 1].Length == 2 && SecondLevel.Contains(labels[labels.Length - 2]))
            {
                take = 3;
            }
            return string.Join(".", labels.Skip(labels.Length - take));
        }
    }
}
