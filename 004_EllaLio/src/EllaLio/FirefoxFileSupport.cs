/*
 * Holds two strings, UA and IsUAAuto, with plain get/set and no checks; IsUAAuto is typed as a
 * string, not a bool, so callers compare its text.
 */
using System;

namespace EllaLio
{
    public class FirefoxFileSupport
    {
        private String user_agent;
        private String isUAAuto;
        public String UA
        {
            get { return this.user_agent; }
            set { this.user_agent = value; }
        }

        public String IsUAAuto
        {
            get { return isUAAuto; }
            set { this.isUAAuto = value; }
        }
    }
}
