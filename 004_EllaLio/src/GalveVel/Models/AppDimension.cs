namespace GalveVel.Models
{
    /// <summary>
    /// The window size a language needs.
    /// </summary>
    public class AppDimension
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
