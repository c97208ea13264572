namespace PrivacyCore.Helper
{
    /// <summary>
    /// How often the user is told about blocked tracking attempts (CONFIG TrackingAttemptInterval,
    /// stored by name). Values below 1000 are hours between timed alerts (0 = never); values of
    /// 1000 and more mean "after value/1000 new attempts". Names that share a value are aliases;
    /// the first of each is the one String() writes. Low is the setting given to Free licences.
    /// </summary>
    public enum TrackingAttemptFrequency
    {
        never = 0,
        NOALERT = never,
        onehour = 1,
        HOURLY = onehour,
        fourhour = 4,
        EVERY4HRS = fourhour,
        sixhour = 6,
        EVERY6HRS = sixhour,
        Low = sixhour,
        oneattempt = 1000,
        tenattempts = 10000,
        twentyattempts = 20000,
        thirtyattempts = 30000,
        fiftyattempts = 50000,
        hundredattempts = 100000
    }
}
