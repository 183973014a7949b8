/*
 * Implements IExcelReader over an EPPlus ExcelPackage for .xlsx workbooks. Open loads a file and
 * selects its first worksheet; New starts an empty package with no worksheet selected, so
 * SetWorksheet must run before any cell, column or sheet method, all of which act on _Ws. Cell
 * addresses come from 1-based row and column numbers through the static Columns letter table.
 * SetFormat applies only the CellFormatInfo fields that are set, and both Save overloads protect
 * the selected sheet first when _IsLocked is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.DataValidation;
using OfficeOpenXml.Style;
using OfficeOpenXml.Drawing;

namespace EvlaFen.Common.ExcelFiles
{
    public class Excel : IExcelReader
    {
        public static Excel Open(string fileName)
        {
            return new Excel(fileName);
        }

        public static Excel New()
        {
            return new Excel();
        }

        private string FileName { get; set; }

        private Excel()
        {
            this._IsLocked = false;
            this._Pck = new ExcelPackage();
        }
        private Excel(string fileName)
        {
            this._IsLocked = false;
            this.FileName = fileName;
            this._Pck = new ExcelPackage(new FileInfo(fileName));
            // A workbook with no sheets leaves _Ws null.
            if (this._Pck.Workbook.Worksheets.Count > 0)
            {
                this.SetWorksheet(this._Pck.Workbook.Worksheets.First().Name);
            }
        }

        public void SetWorksheet(string worksheetName)
        {
            this.SetWorksheet(worksheetName, false);
        }

        public void SetWorksheet(string worksheetName, bool isCreateIfNew)
        {
            try
            {
                // The sheet being left is protected before _Ws moves, because the flag is cleared
                // for the new sheet.
                if (this._IsLocked && this._Ws != null)
                {
                    this._Ws.Protection.IsProtected = true;
                }

                if (isCreateIfNew && !this.IsWorksheetExists(worksheetName))
                    this._Pck.Workbook.Worksheets.Add(worksheetName);

                // Without isCreateIfNew a missing name makes First throw, which surfaces as
                // InvalidOperationException carrying the name.
                this._Ws = this._Pck.Workbook.Worksheets.First(w => w.Name == worksheetName);
                this._IsLocked = false;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(String.Format(
                    "Invalid worksheet name: {0}",
                    worksheetName), ex);
            }
        }

        public bool IsWorksheetExists(string worksheetName)
        {
            return this._Pck.Workbook.Worksheets.Count(w => w.Name == worksheetName) > 0;
        }

        /// <summary>
        /// column is the 1-based EPPlus number and the width goes in as given, unlike ExcelOpen,
        /// which scales it by 255.
        /// </summary>
        public void SetColumnStyle(int column, ExcelStyle style)
        {
            if (style.Width.HasValue)
            {
                this._Ws.Column(column).Width = style.Width.Value;
            }
            if (style.ReadOnly.HasValue)
            {
            }
            if (style.BackColor.HasValue)
            {
            }
        }

        public string DefaultFontName { get; set; }

        public void Save(string fileName)
        {
            if (_IsLocked)
            {
                this._Ws.Protection.IsProtected = true;
            }
            this._Pck.SaveAs(new FileInfo(fileName));
        }

        public void Save()
        {
            if (_IsLocked)
            {
                this._Ws.Protection.IsProtected = true;
            }
            this._Pck.Save();
        }

        public object[] GetValues(int row, int numColumns)
        {
            List<object> vals = new List<object>();

            for (int column = 0; column < numColumns; column++)
            {
                // The loop index is 0-based and Columns[0] is empty, hence +1: row 5 with
                // numColumns 3 reads A5, B5 and C5.
                var cell = this._Ws.Cells[String.Format("{0}{1}", Columns[column + 1], row)];

                vals.Add(cell.Value);
            }

            return vals.ToArray();
        }

        public void SetValue(int row, int column, object value)
        {
            this.SetValue(row, column, value, null);
        }

        public void SetValue(int row, int column, object value, CellFormatInfo format)
        {
            // column is 1-based here: column 28 gives "AB", so row 4 becomes "AB4".
            var address = String.Format("{0}{1}", Columns[column], row);

            this._Ws.Cells[address].Value = value;
            if (format != null)
            {
                this.SetFormat(address, format);
            }
        }

        public void SetFormat(int row, int column, CellFormatInfo format)
        {
            var address = String.Format("{0}{1}", Columns[column], row);

            this.SetFormat(address, format);
        }

        public void SetSheetVisibility(bool visible)
        {
            // VeryHidden is a state the Excel user interface cannot undo, unlike plain Hidden.
            if (visible)
                _Ws.Hidden = eWorkSheetHidden.Visible;
            else
                _Ws.Hidden = eWorkSheetHidden.VeryHidden;
        }

        public void SetName(string range, string name)
        {
            var excelRange = this._Ws.Cells[range];

            // The name is added to the workbook and refers to range on the selected sheet.
            this._Pck.Workbook.Names.Add(name, excelRange);
        }
        public void SetAllowedValues(string range, string allowedValuesRangeName)
        {
            var excelRange = this._Ws.Cells[range];
            var val = excelRange.DataValidation.AddListDataValidation();
            // The list draws its choices from a named range, e.g. name "Chemicals" gives the
            // formula "=Chemicals".
            val.Formula.ExcelFormula = "=" + allowedValuesRangeName;
        }

        public void SetFormat(string range, CellFormatInfo format)
        {
            OfficeOpenXml.Style.ExcelStyle style = this._Ws.Cells[range].Style;

            // The default font goes first so that a FontName in format can override it.
            if (!string.IsNullOrWhiteSpace(this.DefaultFontName))
            {
                style.Font.Name = this.DefaultFontName;
            }

            if (!string.IsNullOrWhiteSpace(format.FontName))
            {
                style.Font.Name = format.FontName;
            }
            if (format.FontSize.HasValue)
            {
                style.Font.Size = format.FontSize.Value;
            }
            if (format.IsBold.HasValue)
            {
                style.Font.Bold = format.IsBold.Value;
            }
            if (format.BackgroundColor.HasValue)
            {
                style.Fill.PatternType = ExcelFillStyle.Solid;
                style.Fill.BackgroundColor.SetColor(format.BackgroundColor.Value);
            }
            if (format.TextColor.HasValue)
            {
                style.Font.Color.SetColor(format.TextColor.Value);
            }
            if (format.HorizontalAlignment.HasValue)
            {
                switch (format.HorizontalAlignment.Value)
                {
                    case CellFormatInfo.TextAlignmentTypes.Justify:
                        style.HorizontalAlignment = ExcelHorizontalAlignment.Justify;
                        break;
                    case CellFormatInfo.TextAlignmentTypes.Center:
                        style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        break;
                    case CellFormatInfo.TextAlignmentTypes.Right:
                        style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                        break;
                    // Any alignment other than Justify, Center and Right ends up Left.
                    default:
                        style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        break;
                }
            }
            if (format.NumberFormat != null)
            {
                style.Numberformat.Format = format.NumberFormat;
            }
        }

        public void SetColumnWidth(int column, double width)
        {
            this._Ws.Column(column).Width = width;
        }

        private ExcelPackage _Pck;
        private ExcelWorksheet _Ws;
        private bool _IsLocked;
        /// <summary>
        /// Index 0 holds "" so a 1-based column number indexes the letters directly; 1 + 10 × 26 =
        /// 261 entries cover A through Z and then AA through IZ, so columns above 260 fall outside
        /// the array.
        /// </summary>
        private static string[] Columns;
        static Excel()
        {
            var columns = new List<string>();
            columns.Add("");
            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 26; j++)
                {
                    if (i == 0)
                        columns.Add(String.Format("{0}", (char)('A' + j)));
                    else
                        columns.Add(String.Format("{0}{1}", (char)('A' + i - 1), (char)('A' + j)));
                }
            }

            Columns = columns.ToArray();
        }

    }
}
