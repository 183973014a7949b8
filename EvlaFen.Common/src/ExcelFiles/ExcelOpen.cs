/*
 * Implements IExcelReader for .xls files through NPOI's HSSFWorkbook, taking 1-based row and
 * column numbers and turning them into NPOI's 0-based indexes. The constructor reads an existing
 * file or starts an empty workbook and selects the first sheet if there is one; all other members
 * act on the selected sheet. _LockedColumns holds 0-based column indexes: before SetWorksheet
 * leaves a sheet and before Save writes, LockColumns sets each cell's locked flag from that list
 * and protects the sheet. Save overwrites the file the reader was opened with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using NPOI.XSSF.Util;

namespace EvlaFen.Common.ExcelFiles
{
    public class ExcelOpen : IExcelReader
    {
        /// <summary>
        /// Matches a range with single-letter columns such as b2:D10, in either case.
        /// </summary>
        private Regex _RxRange = new Regex("(?i)(?<C1>[A-Z])(?<R1>[0-9]+)\\:(?<C2>[A-Z])(?<R2>[0-9]+)", RegexOptions.Compiled);

        public ExcelOpen(string fileName)
        {
            this._LockedColumns = new List<int>();
            this._FileName = fileName;
            if (File.Exists(fileName))
            {
                // The stream is closed once the workbook has been read into memory; Save later
                // writes through a new stream.
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite))
                {
                    this.hssfwb = new HSSFWorkbook(fs);
                }
            }
            else
            {
                this.hssfwb = new HSSFWorkbook();
            }
            if (this.hssfwb.NumberOfSheets > 0)
            {
                this.sheet = this.hssfwb.GetSheetAt(0);
            }
        }

        public void SetWorksheet(string worksheetName)
        {
            // The sheet being left gets its locks applied first, and the list is then cleared for
            // the new sheet.
            if (this._LockedColumns.Count() > 0 && sheet != null)
            {
                this.LockColumns();
            }
            this.sheet = this.hssfwb.GetSheet(worksheetName);
            this._LockedColumns.Clear();
        }

        public void SetWorksheet(string worksheetName, bool isCreateNew)
        {
            if (this._LockedColumns.Count() > 0 && sheet != null)
            {
                this.LockColumns();
            }
            if (!this.IsWorksheetExists(worksheetName) & isCreateNew)
            {
                this.hssfwb.CreateSheet(worksheetName);
            }
            this.sheet = this.hssfwb.GetSheet(worksheetName);
            this._LockedColumns.Clear();
        }

        public bool IsWorksheetExists(string worksheetName)
        {
            for (int i = 0; i < this.hssfwb.NumberOfSheets; i++)
            {
                if (this.hssfwb.GetSheetAt(i).SheetName == worksheetName)
                    return true;
            }
            return false;
        }

        public void SetColumnStyle(int column, ExcelStyle style)
        {
            if (style.Width.HasValue)
            {
                // NPOI widths are in 1/256 of a character; a width of 10 becomes 2550.
                this.sheet.SetColumnWidth(column - 1, style.Width.Value * 255);
            }
            if (style.ReadOnly.HasValue)
            {
            }
            if (style.BackColor.HasValue)
            {
            }
        }
        /// <summary>
        /// When a column has no default style, one is created and assigned, so later new cells in
        /// that column reuse that one style.
        /// </summary>
        private ICellStyle GetColumnStyle(int column)
        {
            var columnStyle = this.sheet.GetColumnStyle(column);
            if (columnStyle == null)
            {
                columnStyle = this.hssfwb.CreateCellStyle();
                this.sheet.SetDefaultColumnStyle(column, columnStyle);
            }

            return columnStyle;
        }

        public object[] GetValues(int row, int numColumns)
        {
            var r = this.sheet.GetRow(row - 1);

            // A missing row yields numColumns nulls, the same shape as a row of empty cells.
            if (r == null)
                return new object[numColumns];

            // Each column keeps its index, and a missing cell yields null.
            return Enumerable.Range(0, numColumns).Select(i => r.GetCell(i)).Select(c => c == null ? null : this.GetValue(c)).ToArray();
        }

        private object GetValue(ICell cell)
        {
            object ret;

            // Numeric cells give a double and boolean cells a bool; all other types are read as
            // StringCellValue.
            switch (cell.CellType)
            {
                case CellType.Numeric:
                    ret = cell.NumericCellValue;
                    break;
                case CellType.Boolean:
                    ret = cell.BooleanCellValue;
                    break;
                case CellType.Formula:
                    // A formula's result is read as number, then bool, date, string and rich text,
                    // keeping the first read that does not throw; a date result comes back as its
                    // serial-number double because the numeric read succeeds first.
                    try { ret = cell.NumericCellValue; }
                    catch { try { ret = cell.BooleanCellValue; }
                            catch { try { ret = cell.DateCellValue; }
                                    catch { try { ret = cell.StringCellValue; }
                                            catch { ret = cell.RichStringCellValue; } } } }
                    break;
                default:
                    ret = cell.StringCellValue;
                    break;
            }

            return ret;
        }

        private CellRangeAddress GetRange(string range)
        {
            CellRangeAddress ret;

            var m = this._RxRange.Match(range);
            if (!m.Success)
            {
                throw new InvalidOperationException("Invalid cell range: " + range);
            }
            // Letters and rows become 0-based indexes: "B2:D10" gives columns 1 to 3 and rows 1 to
            // 9.
            var c1 = char.Parse(m.Groups["C1"].Value.ToUpper()) - 'A';
            var r1 = int.Parse(m.Groups["R1"].Value) - 1;
            var c2 = char.Parse(m.Groups["C2"].Value.ToUpper()) - 'A';
            var r2 = int.Parse(m.Groups["R2"].Value) - 1;
            ret = new CellRangeAddress(r1, r2, c1, c2);

            return ret;
        }

        public void SetSheetVisibility(bool visible)
        {
            // The sheet's hidden flag is the opposite of visible.
            this.hssfwb.SetSheetHidden(this.hssfwb.GetSheetIndex(this.sheet), !visible);
        }

        public void SetName(string range, string name)
        {
            var hssfName = this.hssfwb.CreateName();
            hssfName.NameName = name;
            // The sheet name is quoted so names with spaces work: sheet "Lists" and "$A$1:$A$5"
            // give "'Lists'!$A$1:$A$5".
            hssfName.RefersToFormula = "'" + this.sheet.SheetName + "'!" + range;
        }

        public void SetAllowedValues(string range, string allowedValuesRangeName)
        {
            var dvhelper = new HSSFDataValidationHelper(this.sheet as HSSFSheet);

            CellRangeAddress rng = this.GetRange(range);
            CellRangeAddressList addressList = new CellRangeAddressList(rng.FirstRow, rng.LastRow, rng.FirstColumn, rng.LastColumn);

            // The list constraint's formula is the range name, so the drop-down offers that named
            // range's cells.
            var dvConstraint = dvhelper.CreateFormulaListConstraint(allowedValuesRangeName); 

            HSSFDataValidation validation = new HSSFDataValidation(addressList, dvConstraint);

            this.sheet.AddValidationData(validation);
        }

        public void SetValue(int row, int column, object value)
        {
            // Rows and cells are created on demand; row 3, column 2 writes to index (2, 1).
            var r = this.sheet.GetRow(row - 1);
            if (r == null)
            {
                r = this.sheet.CreateRow(row - 1);
            }

            var cell = r.GetCell(column - 1);
            if (cell == null)
            {
                // New cells share their column's style, so a column's cells cost the workbook
                // one style, whose number the format limits to about 4000.
                cell = r.CreateCell(column - 1);
                cell.CellStyle = this.GetColumnStyle(column - 1);
            }

            // bool stays bool, and int, double and decimal are stored as double; anything else is
            // written as its ToString text, so a null value throws NullReferenceException.
            if (value is bool)
                cell.SetCellValue((bool)value);
            else if (value is double)
                cell.SetCellValue((double)value);
            else if (value is int)
                cell.SetCellValue((double)(int)value);
            else if (value is decimal)
                cell.SetCellValue((double)(decimal)value);
            else cell.SetCellValue(value.ToString());
        }

        private void LockColumns()
        {
            // Protection is lifted first so the cell styles can be changed.
            if (this.sheet.Protect)
                this.sheet.ProtectSheet(null);

            // Rows are walked from the top until the first missing row, at most 10000, and cells
            // in each row until the first missing cell, at most 1000, so cells after a gap keep
            // their current lock.
            for (int i = 0; i < 10000; i++)
            {
                var r = this.sheet.GetRow(i);
                if (r == null)
                {
                    break;
                }
                for (int j = 0; j < 1000; j++)
                {
                    var c = r.GetCell(j);
                    if (c == null)
                    {
                        break;
                    }
                    // Styles can be shared by cells of other columns, so the cell takes a style
                    // with the lock it needs instead of changing the one it has.
                    CellUtil.SetCellStyleProperty(c, this.hssfwb, CellUtil.LOCKED, this._LockedColumns.Contains(j));
                }
            }
            // Protects the sheet again with an empty password.
            this.sheet.ProtectSheet("");
        }

        public void Save()
        {
            // Only the selected sheet gets its locks applied here; sheets left earlier had theirs
            // applied in SetWorksheet.
            if (this._LockedColumns.Count() > 0)
            {
                this.LockColumns();
            }

            // FileMode.Create replaces any existing file's contents.
            FileStream file = new FileStream(this._FileName, FileMode.Create, FileAccess.Write);
            this.hssfwb.Write(file);
            file.Close();
        }

        private string _FileName;
        private HSSFWorkbook hssfwb;
        private ISheet sheet;
        private List<int> _LockedColumns;
    }
}
