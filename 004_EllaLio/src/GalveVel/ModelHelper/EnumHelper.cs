namespace GalveVel.ModelHelper
{
    public class EnumHelper
    {
        public EnumHelper()
        {

        }
        /// <summary>
        /// The numeric order matters: values start at 0 and rise from FreeLimited to Elite; the editions added after Elite
        /// (Freemium, FreeRegistered, FreeStandard, Mini) keep those numbers unchanged.
        /// </summary>
        public enum EllaLioVersion
        {
            [System.ComponentModel.Description("FreeLimited")]
            FreeLimited = 0,
            [System.ComponentModel.Description("FreeUnlimited")]
            FreeUnlimited,
            [System.ComponentModel.Description("Basic")]
            Basic,
            [System.ComponentModel.Description("Elite")]
            Elite,
            [System.ComponentModel.Description("Freemium")]
            Freemium,
            [System.ComponentModel.Description("FreeRegistered")]
            FreeRegistered,
            [System.ComponentModel.Description("FreeStandard")]
            FreeStandard,
            [System.ComponentModel.Description("Mini")]
            Mini,

        };

        /// <summary>
        /// Scores run 0 to 2, from Low to High. Each Description repeats its member's name.
        /// </summary>
        public enum PrivacyScore
        {
            [System.ComponentModel.Description("Low")]
            Low = 0,
            [System.ComponentModel.Description("Medium")]
            Medium,
            [System.ComponentModel.Description("High")]
            High
        };
    }
}
