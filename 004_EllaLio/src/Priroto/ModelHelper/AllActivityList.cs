/*
 * Holds one tracked record as a plain mutable set of auto-properties: a tracked date, source,
 * parent and child URLs with their short forms and strings, plus tracking, IsFG and
 * parent-visibility flags, with no logic or validation.
 */
using System;

namespace Priroto.ModelHelper
{
    public class AllActivityList
    {
        public DateTime TrackedDate { get; set; }
        /// <summary>
        /// Kept apart from TrackedDate, and nothing in this class derives one from the other.
        /// </summary>
        public string TrackedDateLong { get; set; }
        public string SourceUrl { get; set; }
        public string ParentUrl { get; set; }
        public string ChildUrl { get; set; }
        public string ParentString { get; set; }
        public string ChildString { get; set; }
        public bool Istracking { get; set; }
        public bool IsFG { get; set; }
        public string SourceShortUrl { get; set; }
        public string ParentShortUrl { get; set; }
        public string ChildShortUrl { get; set; }
        public bool IsParentvisible { get; set; }
    }
}
