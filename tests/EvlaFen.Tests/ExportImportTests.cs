/*
 * Round-trips chemical samples through the Fori and PellaTix chemicals workbooks. Each test
 * exports samples with the module's ExportChemicalsToExcel, imports the file back and compares the
 * fields. It then edits single cells through SetCell and checks the text of the
 * UserMessageException the importer raises. Texts.Get supplies the expected messages, so the
 * language set by TestData.UseLanguage at that moment decides the wording being compared.
 */
using EvlaFen.Common;
using EvlaFen.Common.BL.BO;
using EvlaFen.Common.ExcelFiles;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ForiExportImport = EvlaFen.Fori.BL.ExportImport;
using PellaTixExportImport = EvlaFen.PellaTix.BL.ExportImport;

namespace EvlaFen.Tests
{
  /// <summary>
  /// The chemicals workbook: the template written with the samples and its drop-down lists, read
  /// back, and refused with its message when a row is wrong.
  /// </summary>
  public class ExportImportTests
  {
    /// <summary>
    /// Opens the workbook afresh on every call and saves at the end, so each edit is on disk before
    /// the next import reads the file; row and column go to IExcelReader.SetValue as given.
    /// </summary>
    static void SetCell(string file, string sheet, int row, int column, object value)
    {
      IExcelReader excel = ExcelReaderManager.GetReader(file);
      excel.SetWorksheet(sheet);
      excel.SetValue(row, column, value);
      excel.Save();
    }

    [Fact]
    public void ForiChemicalsExportedAreImportedBack()
    {
      TestData.UseLanguage("it-IT");
      using (new CultureHandler("it-IT"))
      {
        var simulation = TestData.Load(Fori.BL.Units.GetDefaultUnit());
        // The tiny 0.000000123 flux checks that small decimals come back from the workbook
        // exactly, as asserted below.
        var samples = new List<ChemicalConfiguration> { TestData.Sample(simulation, "Tricloroetilene", 0.000000123m), TestData.Sample(simulation, "Toluene", 0.5m, outdoor: false) };
        string file = TestData.TempFile(".xlsx");
        ForiExportImport.ExportChemicalsToExcel(file, samples, simulation);

        var imported = ForiExportImport.ImportChemicalsFromExcel(file, simulation);
        Assert.Equal(new[] { "Tricloroetilene", "Toluene" }, imported.Select(c => c.Chemical.Name));
        Assert.Equal(0.000000123m, imported[0].SoilGasConcentration);
        Assert.False(imported[1].IsOutdoor);
        Assert.True(imported[1].IsIndoor);
        // P1 is not set here, so it is whatever TestData.Sample gives; the assert shows the sample
        // location is carried through the workbook.
        Assert.Equal("P1", imported[1].SampleLocation);

        // The English UI reads the Italian workbook too; a typed number and "yes" are accepted.
        TestData.UseLanguage("en-US");
        // The sheet keeps its Italian name after the language switch. Row 3 is the second sample,
        // Toluene. Column 2 takes the flux as a real number instead of text, and column 4 takes
        // the outdoor flag, whose trailing space the importer tolerates.
        SetCell(file, "Sostanze", 3, 2, 0.25);
        SetCell(file, "Sostanze", 3, 4, "yes ");
        imported = ForiExportImport.ImportChemicalsFromExcel(file, simulation);
        Assert.Equal(0.25m, imported[1].SoilGasConcentration);
        Assert.True(imported[1].IsOutdoor);

        SetCell(file, "Sostanze", 3, 2, "molto");
        var error = Assert.Throws<UserMessageException>(() => ForiExportImport.ImportChemicalsFromExcel(file, simulation));
        // The flux error is formatted with the workbook row, here 3.
        Assert.Equal(string.Format(Texts.Get("Fori.ImportChemicals.InvalidFlux"), 3), error.Message);
        // Row 3 still holds the bad flux, yet the chemical error is the one reported, so an
        // unknown chemical name is checked before the flux of its row.
        SetCell(file, "Sostanze", 3, 1, "Mercurio");
        error = Assert.Throws<UserMessageException>(() => ForiExportImport.ImportChemicalsFromExcel(file, simulation));
        Assert.Equal(string.Format(Texts.Get("Fori.ImportChemicals.InvalidChemical"), "Mercurio"), error.Message);
      }
    }

    [Fact]
    public void PellaTixChemicalsExportedAreImportedBack()
    {
      TestData.UseLanguage("en-US");
      using (new CultureHandler("en-US"))
      {
        var simulation = TestData.Load(PellaTix.BL.Units.GetDefaultUnit());
        simulation.EnvironmentIndoor = EnvironmentTypes.Residential;
        var sample = TestData.Sample(simulation, "Benzene", 0.05m, outdoor: false);
        sample.IsSubslab = true;
        sample.Depth = DepthTypes.Between2_5And4;
        sample.SoilLithology = SoilLithologyTypes.VeryCoarse;
        sample.IsBiodegradazione = true;
        string file = TestData.TempFile(".xlsx");
        PellaTixExportImport.ExportChemicalsToExcel(file, new List<ChemicalConfiguration> { sample }, simulation);

        var imported = PellaTixExportImport.ImportChemicalsFromExcel(file, simulation).Single();
        Assert.Equal("Benzene", imported.Chemical.Name);
        Assert.Equal(0.05m, imported.SoilGasConcentration);
        Assert.True(imported.IsSubslab);
        Assert.Equal(DepthTypes.Between2_5And4, imported.Depth);
        Assert.Equal(SoilLithologyTypes.VeryCoarse, imported.SoilLithology);
        Assert.True(imported.IsBiodegradazione);

        // The sheet name is looked up in the current texts, English here, because the export wrote
        // it in that language.
        string sheet = Texts.Get("PellaTix.Excel.Export.Sheet.Chemicals");
        SetCell(file, sheet, 2, 4, "Very deep");
        var error = Assert.Throws<UserMessageException>(() => PellaTixExportImport.ImportChemicalsFromExcel(file, simulation));
        Assert.Equal(string.Format(Texts.Get("PellaTix.ImportChemicals.ErrorDepth"), 2), error.Message);
        // As in Fori, the unknown chemical in column 1 wins over the bad depth still in column 4
        // of the same row.
        SetCell(file, sheet, 2, 1, "Mercury");
        error = Assert.Throws<UserMessageException>(() => PellaTixExportImport.ImportChemicalsFromExcel(file, simulation));
        Assert.Equal(string.Format(Texts.Get("PellaTix.ImportChemicals.ErrorChemical"), "Mercury"), error.Message);
      }
    }
  }
}
