/*
 * Column settings passed to SetColumnStyle, where a property left null is skipped.
 */
using System.Drawing;

namespace EvlaFen.Common.ExcelFiles
{
    public class ExcelStyle
    {
        public int? Width { get; set; }
        public bool? ReadOnly { get; set; }
        public Color? BackColor { get; set; }

        public ExcelStyle()
        {

        }
    }
}
