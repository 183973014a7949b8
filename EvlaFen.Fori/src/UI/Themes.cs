using System.Drawing;

namespace EvlaFen.UI
{
    /// <summary>
    /// The colours of the program's forms and controls. The main form sets CurrentTheme before any
    /// control is created.
    /// </summary>
    public static class Themes
    {
        public static EvlaFenThemeData CurrentTheme { get; set; } = new EvlaFenThemeData();

        public class EvlaFenThemeData
        {
            public Color FontColor { get; set; } = SystemColors.ControlText;
            public Color ContrastFontColor { get; set; } = SystemColors.ControlText;
            public Color BackgroundColor { get; set; } = SystemColors.Control;
            public Color BackgroundTextboxColor { get; set; } = SystemColors.Window;
            public Color BackgroundButtonColor { get; set; } = SystemColors.Control;
        }
    }
}
