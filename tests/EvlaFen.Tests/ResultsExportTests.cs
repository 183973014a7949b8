/*
 * Exports the results of a Fori and of a PellaTix simulation through the shared Excel and PDF
 * exports, each with its own calculator, result format and export helper, then reads the written
 * files back. The Excel checks open sheets by name and read cells by row; the PDF checks only
 * count pages. Filters on sample place or sample date decide which chemicals reach the output.
 */
using EvlaFen.Common.BL.BO;
using EvlaFen.Common.ExcelFiles;
using EvlaFen.Common.Export;
using PdfSharpCore.Pdf.IO;
using System.IO;
using Xunit;

namespace EvlaFen.Tests
{
  /// <summary>
  /// Results to Excel and PDF through the shared exports with each layer's format.
  /// </summary>
  public class ResultsExportTests
  {
    /// <summary>
    /// Benzene keeps the default sample place P1 and toluene moves to P2, so a filter on the place
    /// picks one of the two.
    /// </summary>
    static Simulation Fori()
    {
      TestData.UseLanguage("en-US");
      var simulation = TestData.Load(EvlaFen.Fori.BL.Units.GetDefaultUnit());
      // Indoor plus outdoor, with a different environment for indoor, outdoor and off-site, so the
      // workbook gets sheets for all three.
      simulation.Location = LocationTypes.IndoorOutdoor;
      simulation.EnvironmentIndoor = EnvironmentTypes.Residential;
      simulation.EnvironmentOutdoor = EnvironmentTypes.IndustrialCommercial;
      simulation.EnvironmentOutdoorOffsite = EnvironmentTypes.Recreational;
      simulation.AddSelectedChemical(TestData.Sample(simulation, "Benzene", 0.0000002m));
      var toluene = TestData.Sample(simulation, "Toluene", 0.01m);
      toluene.SampleLocation = "P2";
      simulation.AddSelectedChemical(toluene);
      return simulation;
    }

    [Fact]
    public void ForiResultsToExcelWithTheSampleFilter()
    {
      var simulation = Fori();
      string file = TestData.TempFile(".xlsx");
      new EvlaFen.Common.Export.Excel(null, null, simulation, new EvlaFen.Fori.BL.ExportResult())
        .CreateResultsExcel(file, new EvlaFen.Fori.BL.SimulationCalculator(), new EvlaFen.Fori.BL.ResultsFormat(simulation), "Project", "Fori", "", new FilterData { SamplePlace = "P2" });

      // Only toluene passes the P2 filter, so in each risk sheet row 2 holds it and row 3 stays
      // empty.
      IExcelReader excel = ExcelReaderManager.GetReader(file);
      excel.SetWorksheet("Indoor_Risk");
      object[] header = excel.GetValues(1, 3);
      Assert.Equal("Chemical", header[0]);
      Assert.Equal("Toluene", excel.GetValues(2, 1)[0]);
      Assert.Null(excel.GetValues(3, 1)[0]);
      excel.SetWorksheet("OutdoorOff_Risk");
      Assert.Equal("Toluene", excel.GetValues(2, 1)[0]);
      excel.SetWorksheet("Outdoor_Risk");
      Assert.Equal("Toluene", excel.GetValues(2, 1)[0]);
      // This export writes no indoor acceptable concentration sheet.
      Assert.False(excel.IsWorksheetExists("Indoor_CAcc"));
    }

    [Fact]
    public void ForiResultsToPdf()
    {
      var simulation = Fori();
      string file = TestData.TempFile(".pdf");
      var pdf = new Pdf(null, null, simulation, new EvlaFen.Fori.BL.ExportResult());
      pdf.CreateResultsPdf(file, new EvlaFen.Fori.BL.SimulationCalculator(), new EvlaFen.Fori.BL.ResultsFormat(simulation), "Project", "Fori", "Project", new FilterData());
      int allPages = PdfReader.Open(file, PdfDocumentOpenMode.Import).PageCount;
      // Unfiltered output runs to several pages; a filter on a date neither sample has leaves a
      // single page, written over the same file by the same exporter.
      Assert.True(allPages >= 4);

      pdf.CreateResultsPdf(file, new EvlaFen.Fori.BL.SimulationCalculator(), new EvlaFen.Fori.BL.ResultsFormat(simulation), "Project", "Fori", "Project", new FilterData { SampleDate = "1999-01-01" });
      Assert.Equal(1, PdfReader.Open(file, PdfDocumentOpenMode.Import).PageCount);
    }

    [Fact]
    public void PellaTixResultsToExcelAndPdf()
    {
      TestData.UseLanguage("en-US");
      var simulation = TestData.Load(EvlaFen.PellaTix.BL.Units.GetDefaultUnit());
      simulation.Location = LocationTypes.Indoor;
      simulation.EnvironmentIndoor = EnvironmentTypes.Residential;
      var benzene = TestData.Sample(simulation, "Benzene", 0.05m, outdoor: false);
      simulation.AddSelectedChemical(benzene);
      EvlaFen.PellaTix.BL.Thresholds.RefreshThresholds(benzene, simulation);

      string file = TestData.TempFile(".xlsx");
      // This export writes one sheet for each result type and section, named like
      // Indoor_Risk_Depth.
      EvlaFen.PellaTix.BL.ExcelResults.WriteResultsDataToExcel(file, null, null, simulation, new EvlaFen.PellaTix.BL.SimulationCalculator());
      IExcelReader excel = ExcelReaderManager.GetReader(file);
      excel.SetWorksheet("Indoor_Risk_Depth");
      Assert.Equal("Benzene", excel.GetValues(2, 1)[0]);
      excel.SetWorksheet("Indoor_CAcc_Lithology");
      Assert.Equal("Benzene", excel.GetValues(2, 1)[0]);
      // Benzene at 0.05 is above its acceptable concentration below the slab: YES under "exceeded".
      excel.SetWorksheet("Indoor_CAcc_Depth");
      // The column is found by its header text among the first ten cells; a value above zero shows
      // it is not the chemical column.
      int exceeded = System.Array.IndexOf(excel.GetValues(1, 10), "Acceptable concentration exceeded");
      Assert.True(exceeded > 0);
      Assert.Equal(Texts.YES, excel.GetValues(2, 10)[exceeded]);

      string pdfFile = TestData.TempFile(".pdf");
      new Pdf(null, null, simulation, new EvlaFen.PellaTix.BL.ExportResult())
        .CreateResultsPdf(pdfFile, new EvlaFen.PellaTix.BL.SimulationCalculator(), new EvlaFen.PellaTix.BL.ResultsFormat(simulation), "Project", "PellaTix", "", new FilterData { SamplePlace = "P1" });
      // Filtering on P1 keeps benzene, so every section still has a row to print.
      Assert.True(PdfReader.Open(pdfFile, PdfDocumentOpenMode.Import).PageCount >= 5);
    }
  }
}
