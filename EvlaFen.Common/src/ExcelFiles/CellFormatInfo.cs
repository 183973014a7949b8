/*
 * Describes how one spreadsheet cell should look: background and text colour, font size, weight
 * and name, horizontal alignment and number format. Each setting is nullable or a reference, so
 * anything left unset stays null, and the constructors only fill common combinations.
 */
using System.Drawing;

namespace EvlaFen.Common.ExcelFiles
{
    public class CellFormatInfo
    {
        public enum TextAlignmentTypes 
        {
            Left,
            Justify,
            Center,
            Right
        }


        public CellFormatInfo()
        { }

        public CellFormatInfo(float fontSize)
        {
            FontSize = fontSize;
        }

        public CellFormatInfo(float fontSize, bool isBold)
            :this(fontSize)
        {
            IsBold = isBold;
        }

        /// <summary>
        /// This constructor does not chain to the font-size constructor, so it sets all three
        /// values itself.
        /// </summary>
        public CellFormatInfo(float fontSize, string fontName, bool isBold)
        {
            FontSize = fontSize;
            FontName = fontName;
            IsBold = isBold;
        }

        public CellFormatInfo(TextAlignmentTypes horizontalAlignment)
        {
            HorizontalAlignment = horizontalAlignment;
        }

        /// <summary>
        /// Chains to the alignment constructor first, then adds the number format.
        /// </summary>
        public CellFormatInfo(TextAlignmentTypes horizontalAlignment, string numberFormat)
            : this(horizontalAlignment)
        {
            NumberFormat = numberFormat;
        }


        public Color? BackgroundColor { get; set; }

        public Color? TextColor { get; set; }

        public float? FontSize { get; set; }

        public bool? IsBold { get; set; }

        public string FontName { get; set; }

        public TextAlignmentTypes? HorizontalAlignment { get; set; }

        public string NumberFormat { get; set; }
    }
}
