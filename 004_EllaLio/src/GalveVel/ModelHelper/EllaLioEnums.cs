namespace GalveVel.ModelHelper
{
    /// <summary>
    /// How often a potential tracking attempt is announced: by time (a timer), on every Nth
    /// attempt, or never. Stored in Config TrackingAttemptInterval by name. The per-attempt
    /// options are the attempt count times 1000 (DashboardViewModel divides by 1000 for the count).
    /// </summary>
    public enum TrackingAttemptFrequency
    {
        EveryThirtySeconds,
        EveryHour,
        EveryFourHours,
        EverySixHours,
        EveryOneAttempt = 1000,
        EveryTenAttempts = 10000,
        EveryTwentyAttempts = 20000,
        EveryThirtyAttempts = 30000,
        EveryFiftyAttempts = 50000,
        EveryHundredAttempts = 100000,
        Never
    }

    /// <summary>
    /// The onboarding's steps in order; stored in Config OnBoardingSteps by name.
    /// </summary>
    public enum OnboardingSteps
    {
        BeginSetup,
        TrackingDetection,
        BrowserProtection,
        CookieClear,
        CompleteSetup,
        Done
    }

    /// <summary>
    /// Per-browser cookie clearing schedule; stored in Config CookieClearInterval* as its number,
    /// so the values must not move.
    /// </summary>
    public enum SchedulerOptions
    {
        Never = 0,
        EveryHour = 1
    }

    /// <summary>
    /// The type texts Helper.WriteLogEntries writes before a log entry.
    /// </summary>
    public static class LogType
    {
        public const string ERROR = "Error";
        public const string WARN = "Warning";
    }

    /// <summary>
    /// The same type texts under the names the settings code uses.
    /// </summary>
    public static class LogLevel
    {
        public const string Error = LogType.ERROR;
        public const string Warning = LogType.WARN;
    }
}
