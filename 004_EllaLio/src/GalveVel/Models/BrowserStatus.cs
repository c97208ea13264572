namespace GalveVel.Models
{
    /// <summary>
    /// One flag per browser: true when the browser's fingerprint is protected (or, where a caller
    /// asks for it, when the browser or its extension is installed).
    /// </summary>
    public class BrowserStatus
    {
        public bool IE { get; set; }
        public bool Firefox { get; set; }
        public bool Chrome { get; set; }
        public bool Edge { get; set; }
        public bool Opera { get; set; }
    }
}
