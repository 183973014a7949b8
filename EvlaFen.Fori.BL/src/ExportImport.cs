/*
 * Writes a simulation's chemical configurations to an Excel workbook and reads them back in the
 * same column layout. Export fills a lookup sheet with every chemical name from the simulation and
 * with the yes/no words, and names those ranges. It then writes one row per configuration under a
 * localized header and attaches drop-down validation to the chemical, indoor and outdoor columns.
 * Import finds the same sheet under either the current or the other language's name, then
 * validates each row and turns it into a configuration.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EvlaFen.Common;
using EvlaFen.Common.BL.BO;
using EvlaFen.Common.ExcelFiles;
using EvlaFen.Common.BL;

namespace EvlaFen.Fori.BL
{
    public static class ExportImport
    {
        public static void ExportChemicalsToExcel(string fileName, List<ChemicalConfiguration> chemicals, Simulation simulation)
        {
            IExcelReader excel = ExcelReaderManager.GetReader(fileName);
            // The "Data" sheet holds the source lists that the validation rules on the visible
            // sheet refer to by name.
            excel.SetWorksheet("Data", true);
            var chemicalsAll = simulation.GetChemicals();
            for (int i = 0; i < chemicalsAll.Length; i++)
            {
                excel.SetValue(i + 1, 1, chemicalsAll[i].DisplayName);
            }
            // One row per chemical, e.g. 40 chemicals give $A$1:$A$40; the column A validation
            // below refers to this range by its name.
            excel.SetName(string.Format("$A$1:$A${0}", chemicalsAll.Length), "chemicals");
            excel.SetValue(1, 2, Texts.YES);
            excel.SetValue(2, 2, Texts.NO);
            excel.SetName("$B$1:$B$2", "YesNo");
            // Applied while "Data" is still the current worksheet, before switching to the
            // chemicals sheet.
            excel.SetSheetVisibility(false);

            excel.SetWorksheet(Texts.Get("Fori.Excel.Export.Sheet.Chemicals"), true);
            int row = 1;
            // set column widths
            excel.SetColumnStyle(1, new ExcelStyle { Width = 25 });
            excel.SetColumnStyle(2, new ExcelStyle { Width = 30 });
            excel.SetColumnStyle(5, new ExcelStyle { Width = 25 });
            excel.SetColumnStyle(6, new ExcelStyle { Width = 25 });
            excel.SetValue(row, 1, Texts.Get("Fori.ExportChemicals.ColumnChemical"));
            // The header embeds the unit description, but import never reads the header and relies
            // only on the column order written here.
            excel.SetValue(row, 2, string.Format(Texts.Get("Fori.ExportChemicals.ColumnFlux"), simulation.DefaultUnit.Description));
            excel.SetValue(row, 3, Texts.Get("Fori.ExportChemicals.ColumnIndoor"));
            excel.SetValue(row, 4, Texts.Get("Fori.ExportChemicals.ColumnOutdoor"));
            excel.SetValue(row, 5, Texts.Get("Fori.ExportChemicals.ColumnSamplePoint"));
            excel.SetValue(row, 6, Texts.Get("Fori.ExportChemicals.ColumnSampleDate"));
            foreach (ChemicalConfiguration chem in chemicals)
            {
                row++;
                excel.SetValue(row, 1, chem.Chemical.DisplayName);
                // Scientific notation with two decimals, e.g. 0.000123 is written as "1.23E-4".
                excel.SetValue(row, 2, chem.SoilGasConcentration.ToString("0.00E+0"));
                excel.SetValue(row, 3, chem.IsIndoor ? Texts.YES : Texts.NO);
                excel.SetValue(row, 4, chem.IsOutdoor ? Texts.YES : Texts.NO);
                excel.SetValue(row, 5, string.Format("{0}", chem.SampleLocation));
                excel.SetValue(row, 6, string.Format("{0}", chem.SampleDatetime));
                string cellName = string.Format("A{0}", row); 
                excel.SetAllowedValues(string.Format("{0}:{0}", cellName), "chemicals");
                cellName = string.Format("C{0}", row); 
                excel.SetAllowedValues(string.Format("{0}:{0}", cellName), "YesNo");
                cellName = string.Format("D{0}", row); 
                excel.SetAllowedValues(string.Format("{0}:{0}", cellName), "YesNo");
            }
            // Adds validation to empty rows so the user can add entries: with no configurations,
            // rows 2 to 11 get lists; with 10 or more configurations, row is already past 10 and
            // nothing is added.
            while (row <= 10)
            {
                row++;
                string cellName = string.Format("A{0}", row);
                excel.SetAllowedValues(string.Format("{0}:{0}", cellName), "chemicals");
                cellName = string.Format("C{0}", row);
                excel.SetAllowedValues(string.Format("{0}:{0}", cellName), "YesNo");
                cellName = string.Format("D{0}", row);
                excel.SetAllowedValues(string.Format("{0}:{0}", cellName), "YesNo");
            }
            excel.Save();
        }

        public static List<ChemicalConfiguration> ImportChemicalsFromExcel(string fileName, Simulation simulation)
        {
            var res = new List<ChemicalConfiguration>();

            IExcelReader excel = ExcelReaderManager.GetReader(fileName);
            string sheet = Texts.Get("Fori.Excel.Export.Sheet.Chemicals");
            // A file saved under the other UI language has a different sheet name, so that
            // language's resource name is tried; only Italian and English are handled.
            if (!excel.IsWorksheetExists(sheet))
            {
                if (Texts.IsItalian)
                {
                    sheet = Texts.GetResourcesForEnglish().GetString("Fori.Excel.Export.Sheet.Chemicals");
                }
                else if (Texts.IsEnglish)
                {
                    sheet = Texts.GetResourcesForItalian().GetString("Fori.Excel.Export.Sheet.Chemicals");
                }
            }
            excel.SetWorksheet(sheet);
            int row = 1; // prima riga header
            while (true)
            {
                row++;
                var data = excel.GetValues(row, 6);
                // Reading stops at the first row that is missing, has fewer than six cells, or has
                // no non-blank string in column A; any later rows are ignored.
                if (data == null || data.Length < 6 || string.IsNullOrWhiteSpace(data[0] as string)) break;
                if (simulation.GetChemical(data[0]as string) == null)
                    throw new Common.UserMessageException(string.Format(Texts.Get("Fori.ImportChemicals.InvalidChemical"), data[0]));
                // The flux is checked with ParseDecimal, but the stored value comes from
                // decimal.Parse with Float style and the current thread culture.
                if (data[1] == null || !data[1].ToString().ParseDecimal().HasValue)
                    throw new Common.UserMessageException(string.Format(Texts.Get("Fori.ImportChemicals.InvalidFlux"), row));
                // A non-string cell gives null from the as cast, so it fails both IsYes and IsNo
                // and throws.
                if (data[2] == null || (!IsYes(data[2] as string) && !IsNo(data[2] as string)))
                    throw new Common.UserMessageException(string.Format(Texts.Get("Fori.ImportChemicals.InvalidIndoor"), row));
                if (data[3] == null || (!IsYes(data[3] as string) && !IsNo(data[3] as string)))
                    throw new Common.UserMessageException(string.Format(Texts.Get("Fori.ImportChemicals.InvalidOutdoor"), row));

                var chem = new ChemicalConfiguration();
                chem.Chemical = simulation.GetChemical(data[0] as string);
                chem.SoilGasConcentration = decimal.Parse(data[1].ToString(), System.Globalization.NumberStyles.Float, System.Threading.Thread.CurrentThread.CurrentCulture);
                chem.IsIndoor = IsYes(data[2] as string);
                chem.IsOutdoor = IsYes(data[3] as string);
                // string.Format turns a null cell into an empty string rather than null.
                chem.SampleLocation = string.Format("{0}", data[4]);
                chem.SampleDatetime = string.Format("{0}", data[5]);
                res.Add(chem);
            }

            return res;
        }

        #region YES / NO

        /// <summary>
        /// Tries the Italian pattern, then the English pattern, then the current language's
        /// Texts.YES. The patterns allow trailing spaces only, e.g. "Sì  " matches, so leading
        /// spaces pass only through the third test, which trims the input.
        /// </summary>
        private static bool IsYes(string text)
        {
            if (text == null) return false;
            if (_rxItSI.IsMatch(text)) return true;
            else if (_rxEnYES.IsMatch(text)) return true;
            else if (text?.ToLower().Trim() == Texts.YES.ToLower()) return true;
            else return false;
        }

        /// <summary>
        /// Mirrors IsYes for the negative words; null is neither yes nor no.
        /// </summary>
        private static bool IsNo(string text)
        {
            if (text == null) return false;
            if (_rxItNO.IsMatch(text)) return true;
            else if (_rxEnNO.IsMatch(text)) return true;
            else if (text?.ToLower().Trim() == Texts.NO.ToLower()) return true;
            else return false;
        }
        /// <summary>
        /// Case-insensitive; matches "si" or "sì" followed only by spaces.
        /// </summary>
        private static System.Text.RegularExpressions.Regex _rxItSI = new System.Text.RegularExpressions.Regex("(?i)^s[iì] *$", System.Text.RegularExpressions.RegexOptions.Compiled);
        private static System.Text.RegularExpressions.Regex _rxItNO = new System.Text.RegularExpressions.Regex("(?i)^no *$", System.Text.RegularExpressions.RegexOptions.Compiled);
        private static System.Text.RegularExpressions.Regex _rxEnYES = new System.Text.RegularExpressions.Regex("(?i)^yes *$", System.Text.RegularExpressions.RegexOptions.Compiled);
        private static System.Text.RegularExpressions.Regex _rxEnNO = new System.Text.RegularExpressions.Regex("(?i)^no *$", System.Text.RegularExpressions.RegexOptions.Compiled);
        #endregion
    }
}
