/*
 * Abstracts spreadsheet access for code that reads and writes workbooks. Callers first choose or
 * create a worksheet, then read whole rows by column count or write single cells. They can also
 * shape the sheet with column styles, named ranges, allowed-value lists and visibility, and they
 * persist changes by calling Save.
 */
namespace EvlaFen.Common.ExcelFiles
{
    public interface IExcelReader
    {
        void SetWorksheet(string worksheetName);
        void SetWorksheet(string worksheetName, bool isCreateNew);
        bool IsWorksheetExists(string worksheetName);
        void SetColumnStyle(int column, ExcelStyle style);
        object[] GetValues(int row, int numColumns);
        void Save();
        void SetValue(int row, int column, object value);
        void SetSheetVisibility(bool visible);
        void SetName(string range, string name);
        void SetAllowedValues(string range, string allowedValuesRangeName);
    }
}
