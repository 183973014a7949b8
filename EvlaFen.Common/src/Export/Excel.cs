/*
 * Builds a results workbook. CreateResultsExcel deletes any existing file, creates a new workbook,
 * lets ResultsExport.Export call ExportCallback once per results section, then saves. Each
 * callback records the section's location, result type, section type, subslab and offsite flags in
 * the Current fields, opens a new worksheet named from them, and writes a bold header row and one
 * row per item. A cell gets a green background when the export result highlights its item, and red
 * bold text when the column's error condition holds. ExportCallback uses _Excel, which only
 * CreateResultsExcel sets, so it has to run inside that call.
 */
using System;
using EvlaFen.Common.BL.BO;
using EvlaFen.Common.ExcelFiles;
using EvlaFen.Common.ExportResults;
using static EvlaFen.Common.BL.BO.SimulationResults;

namespace EvlaFen.Common.Export
{
  public class Excel
  {
    /// <summary>
    /// Workbook being filled; null until CreateResultsExcel creates it.
    /// </summary>
    private EvlaFen.Common.ExcelFiles.Excel _Excel;

    /// <summary>
    /// Nullable filters handed unchanged to ResultsExport.Export.
    /// </summary>
    private LocationTypes? _Location;
    private ResultsTypes? _ResultType;
    private Simulation _Simulation;

    /// <summary>
    /// Overwritten by every ExportCallback and read by GetNewSheetName to build the sheet name.
    /// </summary>
    private LocationTypes CurrentLocation;
    private ResultsTypes CurrentResultsType;
    private ResultsSectionTypes CurrentResultsSectionType;
    private bool CurrentOffsite;
    private bool? CurrentIsSubslab;
    private IExportResult _IExportResult;

    public Excel(LocationTypes? location, ResultsTypes? resultType, Simulation simulation, IExportResult iExportResult)
    {
      _Location = location;
      _ResultType = resultType;
      _Simulation = simulation;
      _IExportResult = iExportResult;
    }

    public void ExportCallback(SimulationResultSectionDataItem[] items, LocationTypes loopLocation, EnvironmentTypes environment, bool loopOffsite, ResultsTypes loopResultType, ResultsSectionTypes resultsSectionType, bool loopSubslab, IResultsFormat resultsFormat)
    {
      CurrentLocation = loopLocation;
      CurrentResultsType = loopResultType;
      CurrentResultsSectionType = resultsSectionType;
      CurrentIsSubslab = loopSubslab;
      CurrentOffsite = loopOffsite;
      // The sheet name is built from the Current fields, so they must be assigned before this
      // call.
      _Excel.SetWorksheet(GetNewSheetName(), true);

      // Passed by ref and left null, it is set to the first item's own type by GetValue.
      Type type = null;
      //********** columns setting ***********
      ColumnFormat[] columnFormats = resultsFormat.GetFormat(environment, loopResultType).Columns;
      // Row 1 holds the headers and item rows start at 2, because row is incremented before each
      // item. Worksheet columns are 1-based, so format index 0 goes to column 1.
      int row = 1;
      for (int i = 0; i < columnFormats.Length; i++)
      {
        ColumnFormat format = columnFormats[i];
        var headerTextFormat = new CellFormatInfo() { IsBold = true };
        _Excel.SetValue(row, i + 1, format.HeaderText, headerTextFormat);
      }
      //********** rows setting ***********
      for (int i = 0; i < items.Length; i++)
      {
        row++;
        SimulationResultSectionDataItem item = items[i];
        for (int c = 0; c < columnFormats.Length; c++)
        {
          ColumnFormat format = columnFormats[c];
          var textFormat = new CellFormatInfo();
          if (_IExportResult.GetIsHighlight(item))
          {
            textFormat.BackgroundColor = System.Drawing.Color.LightGreen;
          }
          // The same type variable serves every column and item. After the first call it holds the
          // first item's type, which is then used to look up the first path segment for all later
          // items.
          if (format.GetIsError(item, ref type))
          {
            textFormat.TextColor = System.Drawing.Color.Red;
            textFormat.IsBold = true;
          }
          _Excel.SetValue(row, c + 1, format.GetValue(item, ref type), textFormat);
        }
      }
    }

    public void CreateResultsExcel(string fileName, 
      EvlaFen.Common.BL.BO.ISimulationCalculator simulationCalculator,
      IResultsFormat resultsFormat,
      string docTitle, string firstPageLine1, string firstPageLine2,
      FilterData filters)
    {
      // Any existing file is removed first, so the saved workbook holds only this export.
      if (System.IO.File.Exists(fileName))
      {
        System.IO.File.Delete(fileName);
      }
      _Excel = ExcelFiles.Excel.New();

      //***** Getting results ******
      ResultsExport.Export(_Simulation, simulationCalculator, _Location, _ResultType,
          ExportCallback, resultsFormat, filters);

      //********** saving ***********
      _Excel.Save(fileName);
    }

    /// <summary>
    /// Builds the name from three parts: location, result type and an optional section suffix. With
    /// texts A, B and C it gives "A_B_C". A Generic section, or a section type not listed, leaves
    /// off the "_C" part. When the name is taken, a counter is appended: "A_B", then "A_B1",
    /// "A_B2".
    /// </summary>
    private string GetNewSheetName()
    {
      //if area current sheet is Indoor or Outdoor. 
      //If results is soil will be Outdoor_CAcc; If results is Risk will be Outdoor_Risk
      string sheetBaseName = "";
      switch (CurrentResultsSectionType)
      {
        case ResultsSectionTypes.DepthRelated:
          sheetBaseName = Texts.Get("ExcelSheets.DepthRelated");
          break;
        case ResultsSectionTypes.LithologyRelated:
          sheetBaseName = Texts.Get("ExcelSheets.LithologyRelated");
          break;
        case ResultsSectionTypes.Subslab:
          sheetBaseName = Texts.Get("ExcelSheets.Subslab");
          break;
        case ResultsSectionTypes.BiodegradationSoil:
        case ResultsSectionTypes.BiodegradationSubslab:
          // Both biodegradation section types choose their text from the subslab flag of the
          // callback, not from which of the two section types arrived.
          if (CurrentIsSubslab.HasValue && CurrentIsSubslab.Value)
            sheetBaseName = Texts.Get("ExcelSheets.BiodegradationSubslab");
          else
            sheetBaseName = Texts.Get("ExcelSheets.BiodegradationSoil");
          break;
        case ResultsSectionTypes.Generic:
          sheetBaseName = "";
          break;
      }
      // The offsite flag matters only for locations other than Indoor.
      string sheetName = string.Format("{0}_{1}{2}",
              CurrentLocation == LocationTypes.Indoor ? Texts.Get("ExcelSheets.Indoor") : CurrentOffsite ? Texts.Get("ExcelSheets.OutdoorOff") : Texts.Get("ExcelSheets.Outdoor"),
              CurrentResultsType == ResultsTypes.Risk ? Texts.Get("ExcelSheets.Risk") : Texts.Get("ExcelSheets.CAcc"),
              string.IsNullOrWhiteSpace(sheetBaseName) ? "" : "_" + sheetBaseName);
      string name = sheetName;
      int j = 1;
      while (_Excel.IsWorksheetExists(name))
      {
        name = sheetName + j.ToString();
        j++;
      }
      return name;
    }

  }
}
