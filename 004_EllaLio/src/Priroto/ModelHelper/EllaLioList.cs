/*
 * Carries the same date, URL, short URL, string and parent-visibility fields as AllActivityList,
 * without Istracking and IsFG, and adds an integer Id, a tracking score and a category string; it
 * has no logic.
 */
using System;

namespace Priroto.ModelHelper
{
    public class EllaLioList
    {
        public DateTime TrackedDate { get; set; }
        public string TrackedDateLong { get; set; }
        public string SourceUrl { get; set; }
        public string ParentUrl { get; set; }
        public string ChildUrl { get; set; }
        public string ParentString { get; set; }
        public string ChildString { get; set; }
        public string SourceShortUrl { get; set; }
        public string ParentShortUrl { get; set; }
        public string ChildShortUrl { get; set; }
        public bool IsParentvisible { get; set; }
        /// <summary>
        /// Reads as 0 until set, like TrackingScore, since both are plain int auto-properties.
        /// </summary>
        public int Id { get; set; }
        public int TrackingScore { get; set; }
        public string TrackingCategory { get; set; }
    }
}
