using System.Windows.Forms;

namespace EvlaFen.UI.Controls
{
    /// <summary>
    /// Menu strip in the theme colours. With IsContrastColor the items use the contrast font
    /// colour.
    /// </summary>
    public class EvlaFenMenustrip : MenuStrip
    {
        private bool _IsContrastColor;

        public EvlaFenMenustrip()
        {
            ApplyTheme();
        }

        public bool IsContrastColor
        {
            get { return _IsContrastColor; }
            set
            {
                _IsContrastColor = value;
                ApplyTheme();
            }
        }

        private void ApplyTheme()
        {
            BackColor = Themes.CurrentTheme.BackgroundColor;
            ForeColor = _IsContrastColor ? Themes.CurrentTheme.ContrastFontColor : Themes.CurrentTheme.FontColor;
        }
    }
}
