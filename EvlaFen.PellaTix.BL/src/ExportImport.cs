/*
 * Moves chemical configurations between a simulation and an Excel workbook. Export first fills a
 * "Data" sheet with lists of chemical names, yes/no words, depth texts and lithology texts. It
 * gives each list a workbook name, then writes the chemicals sheet: a header row, one row per
 * configuration, and drop-down validation bound to those names. Import reads that sheet from row 2
 * until the first row without a chemical name, checks each row and builds a configuration from it.
 * A bad row raises a user message naming the row or chemical, and yes/no cells accept Italian or
 * English words.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EvlaFen.Common;
using EvlaFen.Common.BL.BO;
using EvlaFen.Common.ExcelFiles;
using System.Text.RegularExpressions;
using EvlaFen.Common.ExportResults;

namespace EvlaFen.PellaTix.BL
{
	public static class ExportImport
	{
		/// <summary>
		/// Esporta i chemicals verso un excel
		/// </summary>
		public static void ExportChemicalsToExcel(string fileName, List<ChemicalConfiguration> chemicals, Simulation simulation)
		{
			IExcelReader excelReader = ExcelReaderManager.GetReader(fileName);

			// The lists written here back the named ranges that the chemicals sheet's validation
			// cells refer to by name.
			excelReader.SetWorksheet("Data", true);
			var chems = simulation.GetChemicals();
			for (int c = 0; c < chems.Length; c++) 
			{
				excelReader.SetValue(c + 1, 1, chems[c].DisplayName);
			}
			// The range spans one row per chemical in column A, e.g. 12 chemicals give $A$1:$A$12.
			excelReader.SetName("$A$1:$A$" + chems.Length, "chemicals");

			excelReader.SetValue(1, 2, Texts.YES);
			excelReader.SetValue(2, 2, Texts.NO);
			excelReader.SetName("$B$1:$B$2", "YesNo");

			// Depth and lithology lists use GetEnumText, the same text written into each row's
			// columns D and E, so exported values are always members of their lists.
			excelReader.SetValue(1, 3, DepthTypes.LessThan2_5.GetEnumText());
			excelReader.SetValue(2, 3, DepthTypes.Between2_5And4.GetEnumText());
			excelReader.SetValue(3, 3, DepthTypes.Between4And9.GetEnumText());
			excelReader.SetValue(4, 3, DepthTypes.MoreThan9.GetEnumText());
			excelReader.SetName("$C$1:$C$4", "depths");

			excelReader.SetValue(1, 4, SoilLithologyTypes.Coarse.GetEnumText());
			excelReader.SetValue(2, 4, SoilLithologyTypes.VeryCoarse.GetEnumText());
			excelReader.SetValue(3, 4, SoilLithologyTypes.Fine.GetEnumText());
			excelReader.SetName("$D$1:$D$3", "soiltypes");

			// Hides the "Data" sheet, the current worksheet at this point.
			excelReader.SetSheetVisibility(false);



			// The sheet name is localized; import looks it up with the same key and falls back to
			// the other language's name.
			excelReader.SetWorksheet(Texts.Get("PellaTix.Excel.Export.Sheet.Chemicals"), true);

			// Row 1 holds the headers, so data starts at row 2, where import begins reading.
			int rowNumber = 1;

			// Columns 3, 6 and 7 hold yes/no cells and keep the default width.
			excelReader.SetColumnStyle(1, new ExcelStyle() { Width = 25 });
			excelReader.SetColumnStyle(2, new ExcelStyle() { Width = 30 });
			excelReader.SetColumnStyle(4, new ExcelStyle() { Width = 15 });
			excelReader.SetColumnStyle(5, new ExcelStyle() { Width = 15 });
			excelReader.SetColumnStyle(8, new ExcelStyle() { Width = 15 });
			excelReader.SetColumnStyle(9, new ExcelStyle() { Width = 25 });
			excelReader.SetColumnStyle(10, new ExcelStyle() { Width = 25 });

			excelReader.SetValue(rowNumber, 1, Texts.Get("PellaTix.ExportChemicals.ColumnChemical"));
			// The header carries the simulation's default unit, while the concentration value
			// itself is written as stored.
			excelReader.SetValue(rowNumber, 2, string.Format(Texts.Get("PellaTix.ExportChemicals.ColumnConcentration"), simulation.DefaultUnit.Description));
			excelReader.SetValue(rowNumber, 3, Texts.Get("PellaTix.ExportChemicals.ColumnSubslab"));
			excelReader.SetValue(rowNumber, 4, Texts.Get("PellaTix.ExportChemicals.ColumnDepth"));
			excelReader.SetValue(rowNumber, 5, Texts.Get("PellaTix.ExportChemicals.ColumnLithology"));
			excelReader.SetValue(rowNumber, 6, Texts.Get("PellaTix.ExportChemicals.ColumnIndoor"));
			excelReader.SetValue(rowNumber, 7, Texts.Get("PellaTix.ExportChemicals.ColumnOutdoor"));
			excelReader.SetValue(rowNumber, 8, Texts.Get("PellaTix.ExportChemicals.ColumnBiodegradation"));
			excelReader.SetValue(rowNumber, 9, Texts.Get("PellaTix.ExportChemicals.ColumnSamplePlace"));
			excelReader.SetValue(rowNumber, 10, Texts.Get("PellaTix.ExportChemicals.ColumnSampleDate"));

			foreach (ChemicalConfiguration chemical in chemicals)
			{
				rowNumber++;
				excelReader.SetValue(rowNumber, 1, chemical.Chemical.DisplayName);
				// Scientific text with two decimals, e.g. 1234.5 becomes "1.23E+3". Import reads
				// this text back with ParseDecimal.
				excelReader.SetValue(rowNumber, 2, chemical.SoilGasConcentration.ToString("0.00E+0"));
				excelReader.SetValue(rowNumber, 3, chemical.IsSubslab ? Texts.YES : Texts.NO);
				excelReader.SetValue(rowNumber, 4, chemical.Depth.GetEnumText());
				excelReader.SetValue(rowNumber, 5, chemical.SoilLithology.GetEnumText());
				excelReader.SetValue(rowNumber, 6, chemical.IsIndoor ? Texts.YES : Texts.NO);
				excelReader.SetValue(rowNumber, 7, chemical.IsOutdoor ? Texts.YES : Texts.NO);
				excelReader.SetValue(rowNumber, 8, chemical.IsBiodegradazione ? Texts.YES : Texts.NO);
				// Formatting through "{0}" writes an empty string for a null value.
				excelReader.SetValue(rowNumber, 9, string.Format("{0}", chemical.SampleLocation));
				excelReader.SetValue(rowNumber, 10, string.Format("{0}", chemical.SampleDatetime));

				string cellAddress = string.Format("A{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "chemicals");
				cellAddress = string.Format("C{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "YesNo");
				cellAddress = string.Format("D{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "depths");
				cellAddress = string.Format("E{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "soiltypes");
				cellAddress = string.Format("F{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "YesNo");
				cellAddress = string.Format("G{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "YesNo");
				cellAddress = string.Format("H{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "YesNo");
			}

			// Extends validation to blank rows up to row 11. With no chemicals, rows 2 to 11 get
			// it; with three, rows 5 to 11 do; from ten chemicals on, nothing is added.
			while (rowNumber <= 10)
			{
				rowNumber++;

				string cellAddress = string.Format("A{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "chemicals");
				cellAddress = string.Format("C{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "YesNo");
				cellAddress = string.Format("D{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "depths");
				cellAddress = string.Format("E{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "soiltypes");
				cellAddress = string.Format("F{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "YesNo");
				cellAddress = string.Format("G{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "YesNo");
				cellAddress = string.Format("H{0}", rowNumber);
				excelReader.SetAllowedValues(cellAddress + ":" + cellAddress, "YesNo");
			}


			excelReader.Save();
		}

		/// <summary>
		/// Importa i chemicals da un excel
		/// </summary>
		public static List<ChemicalConfiguration> ImportChemicalsFromExcel(string fileName, Simulation simulation)
		{
			IExcelReader excelReader = ExcelReaderManager.GetReader(fileName);

			string worksheetName = Texts.Get("PellaTix.Excel.Export.Sheet.Chemicals");
			// If the localized sheet is absent, the other language's name is tried, so a file
			// exported under either interface language can be imported. When neither language is
			// active, the name stays unchanged.
			if (!excelReader.IsWorksheetExists(worksheetName))
			{
				if (Texts.IsItalian)
				{
					worksheetName = Texts.GetResourcesForEnglish().GetString("PellaTix.Excel.Export.Sheet.Chemicals");
				}
				else if (Texts.IsEnglish)
				{
					worksheetName = Texts.GetResourcesForItalian().GetString("PellaTix.Excel.Export.Sheet.Chemicals");
				}
			}
			excelReader.SetWorksheet(worksheetName);

			List<ChemicalConfiguration> chemicals = new List<ChemicalConfiguration>();

			// Header row 1 is skipped because the loop increments before reading.
			int rowNumber = 1;
			while (true)
			{
				rowNumber++;

				object[] values = excelReader.GetValues(rowNumber, 10);
				// Import ends at the first row that is null, shorter than ten cells, or whose
				// column A is not a non-blank string. Later rows are ignored even if filled.
				if (values == null || values.Length < 10 || string.IsNullOrWhiteSpace(values[0] as string))
					break;

				// This error message carries the chemical name rather than the row number.
				if (simulation.GetChemical(values[0] as string) == null)
					throw new UserMessageException(string.Format(Texts.Get("PellaTix.ImportChemicals.ErrorChemical"), values[0]));

				if (values[1] == null || !values[1].ToString().ParseDecimal().HasValue)
					throw new UserMessageException(string.Format(Texts.Get("PellaTix.ImportChemicals.ErrorConcentration"), rowNumber));

				// The four yes/no columns are checked up front. Depth and lithology are checked
				// later by catching exceptions.
				if (values[2] == null || (!IsYes(values[2] as string) && !IsNo(values[2] as string)))
					throw new UserMessageException(string.Format(Texts.Get("PellaTix.ImportChemicals.ErrorSubslab"), rowNumber));

				if (values[5] == null || (!IsYes(values[5] as string) && !IsNo(values[5] as string)))
					throw new UserMessageException(string.Format(Texts.Get("PellaTix.ImportChemicals.ErrorIndoor"), rowNumber));

				if (values[6] == null || (!IsYes(values[6] as string) && !IsNo(values[6] as string)))
					throw new UserMessageException(string.Format(Texts.Get("PellaTix.ImportChemicals.ErrorOutdoor"), rowNumber));

				if (values[7] == null || (!IsYes(values[7] as string) && !IsNo(values[7] as string)))
					throw new UserMessageException(string.Format(Texts.Get("PellaTix.ImportChemicals.ErrorBiodegradation"), rowNumber));

				ChemicalConfiguration chemical = new ChemicalConfiguration();

				chemical.Chemical = simulation.GetChemical(values[0] as string);
				chemical.SoilGasConcentration = values[1].ToString().ParseDecimal().Value;
				chemical.IsSubslab = IsYes(values[2] as string);
				// Any exception here, whether from GetDepth or from reading DepthType, is replaced
				// by the row's depth message.
				try
				{
					chemical.Depth = simulation.GetDepth(values[3] as string).DepthType;
				}
				catch
				{
					throw new UserMessageException(string.Format(Texts.Get("PellaTix.ImportChemicals.ErrorDepth"), rowNumber));
				}
				try
				{
					chemical.SoilLithology = simulation.GetSoilLithology(values[4] as string).SoilLithologyType;
				}
				catch
				{
					throw new UserMessageException(string.Format(Texts.Get("PellaTix.ImportChemicals.ErrorLithology"), rowNumber));
				}
				chemical.IsIndoor = IsYes(values[5] as string);
				chemical.IsOutdoor = IsYes(values[6] as string);
				chemical.IsBiodegradazione = IsYes(values[7] as string);
				// Sample place and date stay text; an empty cell arrives as null and becomes an
				// empty string.
				chemical.SampleLocation = string.Format("{0}", values[8]);
				chemical.SampleDatetime = string.Format("{0}", values[9]);

				chemicals.Add(chemical);
			}


			return chemicals;
		}

		/// <summary>
		/// Null is not yes. Otherwise the text matches if it fits the Italian pattern (si or sì) or
		/// the English pattern (yes), ignoring case, or equals Texts.YES after lowercasing and
		/// trimming. A leading space defeats the patterns, so " Sì" passes only through that final
		/// comparison.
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
		/// Mirrors IsYes for no. The Italian and English patterns are identical because the word is
		/// the same in both languages.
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
		/// Each pattern is anchored and case-insensitive and allows only trailing spaces, not tabs
		/// or leading spaces.
		/// </summary>
		private static Regex _rxItSI = new Regex(@"(?i)^s[iì] *$", RegexOptions.Compiled);
		private static Regex _rxItNO = new Regex(@"(?i)^no *$", RegexOptions.Compiled);
		private static Regex _rxEnYES = new Regex(@"(?i)^yes *$", RegexOptions.Compiled);
		private static Regex _rxEnNO = new Regex(@"(?i)^no *$", RegexOptions.Compiled);
	}
}
