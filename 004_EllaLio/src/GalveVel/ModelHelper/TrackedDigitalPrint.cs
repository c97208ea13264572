namespace GalveVel.ModelHelper
{
    /// <summary>
    /// A digital fingerprint record. MainWindow and the settings window each keep one; neither
    /// reads or sets a member of it yet.
    /// </summary>
    public class TrackedDigitalPrint
    {
    }
}
