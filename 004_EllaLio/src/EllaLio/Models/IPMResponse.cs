/*
 * Data shapes for an IPM message, giving its display options, size, HTML body and delay before the
 * next message, and for an action with one parameter.
 */
using System;

namespace EllaLio.Models
{
    public class IPMResponse
    {
        public string Action { get; set; }
        public bool ShowAlwaysOnTop { get; set; }
        public bool IsDraggable { get; set; }
        /// <summary>
        /// Lifetime is nullable, so a missing lifetime can be told apart from zero.
        /// </summary>
        public int? Lifetime { get; set; }
        public string Location { get; set; }
        public double height { get; set; }
        public double width { get; set; }
        public string HTML { get; set; }
        public double secondsUntilNextIPM { get; set; }
    }

    public class IPMDataAction
    {
        public string action { get; set; }
        public string param { get; set; }
    }
}
