using System;

namespace GalveVel.Models
{
    /// <summary>
    /// One fingerprint change (EllaLioEntries row): when, and the avatar that stands for the new
    /// identity. AvatarId -1 and AvatarName "-999" mean not chosen yet.
    /// </summary>
    public class ObfuscationDetails
    {
        public int Id { get; set; }
        public DateTime ObfuscatedDateTime { get; set; }
        public string ObfuscationStatus { get; set; }
        public string Description { get; set; }
        public int AvatarId { get; set; } = -1;
        public string AvatarName { get; set; } = "-999";
        public string Avatar { get; set; }
    }
}
