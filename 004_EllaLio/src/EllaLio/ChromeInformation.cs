/*
 * Plain data holder: each of ten private fields is read and written only through one matching
 * property, with no validation, defaults or derived values, so string fields stay null and bool
 * fields stay false until a caller sets them.
 */
using System;

namespace EllaLio
{
    public class ChromeInformation
    {
        /// <summary>
        /// Backs UA; the fields below pair off in declaration order with PN, PFN, PD, MD, MS, MT,
        /// PR, IM and IMUA.
        /// </summary>
        private String user_agent;
        private String platform_name;
        private String platform_friendly_name;
        private String platform_description;
        private String model_device;
        private String model_screen;
        private String model_type;
        private String personal_ad_network;
        /// <summary>
        /// IM and IMUA are independent flags; nothing here sets either one from the other or from
        /// the UA string.
        /// </summary>
        private bool is_mobile;
        private bool isUA;
        public String UA
        {
            get { return this.user_agent; }
            set { this.user_agent = value; }
        }
        public string PN
        {
            get
            {
                return platform_name;
            }
            set
            {
                platform_name = value;
            }
        }
        public string PFN
        {
            get { return platform_friendly_name; }
            set { platform_friendly_name = value; }
        }
        public string PD
        {
            get { return platform_description; }
            set { platform_description = value; }
        }
        public string MD
        {
            get { return model_device; }
            set { model_device = value; }
        }
        public string MS
        {
            get { return model_screen; }
            set { model_screen = value; }
        }
        public string MT
        {
            get { return model_type; }
            set { model_type = value; }
        }
        public string PR
        {
            get { return personal_ad_network; }
            set { personal_ad_network = value; }
        }
        public bool IM
        {
            get { return is_mobile; }
            set { is_mobile = value; }
        }
        public bool IMUA
        {
            get { return isUA; }
            set { isUA = value; }
        }
    }
}
