/*
 * Chooses an IExcelReader by file extension, ignoring case: .xlsx opens through the EPPlus-based
 * Excel and .xls through the NPOI-based ExcelOpen. Any other extension, including none or a null
 * file name, throws InvalidOperationException naming it.
 */
using System;
using System.IO;

namespace EvlaFen.Common.ExcelFiles
{
    public static class ExcelReaderManager
    {
        public static IExcelReader GetReader(string fileName)
        {
            // "Report.XLSX" becomes "xlsx"; a null name becomes "" and lands on the throw.
            string extension = fileName == null ? "" : Path.GetExtension(fileName).Replace(".", "").ToLower();

            switch (extension)
            {
                case "xlsx":
                    return Excel.Open(fileName);
                case "xls":
                    return new ExcelOpen(fileName);
            }

            throw new InvalidOperationException(String.Format(
                "ExcelReaderManager: {0} is a not supported extension.",
                extension));
        }
    }
}
