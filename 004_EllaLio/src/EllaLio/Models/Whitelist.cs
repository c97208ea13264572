/*
 * Pairs a domain string with an action string; both start null.
 */
namespace EllaLio.Models
{
    public class Whitelist
    {
        public string domain { get; set; }
        public string action { get; set; }
    }
}
