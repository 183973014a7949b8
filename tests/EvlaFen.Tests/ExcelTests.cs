/*
 * Tests the workbook layer and the ExcelReader built on it. One test writes cells to .xlsx and
 * .xls files and reads them back. Another checks that the reference workbooks give the same
 * numbers under it-IT as under en-US. Two more export site characteristics, re-import them, and
 * check the exact error messages when a cell is bad. Each test writes to a file from
 * TestData.TempFile, so the shipped workbooks are never changed.
 */
using EvlaFen.Common;
using EvlaFen.Common.BL.BO;
using EvlaFen.Common.ExcelFiles;
using System.IO;
using System.Linq;
using Xunit;

namespace EvlaFen.Tests
{
  public class ExcelTests
  {
    [Theory]
    [InlineData(".xlsx")]
    [InlineData(".xls")]
    public void WorkbookWrittenIsReadBack(string extension)
    {
      // ExcelReaderManager picks the reader from the extension.
      string file = TestData.TempFile(extension);
      IExcelReader excel = ExcelReaderManager.GetReader(file);
      // The second argument creates the "Dati" sheet, which the fresh file does not have yet.
      excel.SetWorksheet("Dati", true);
      excel.SetValue(1, 1, "Benzene");
      excel.SetValue(1, 2, 2.5);
      excel.SetValue(1, 4, "P1");
      // Thousands of new cells, more than the styles an .xls holds.
      for (int row = 2; row <= 1500; row++)
        for (int column = 1; column <= 3; column++)
          excel.SetValue(row, column, row * column);
      excel.Save();

      excel = ExcelReaderManager.GetReader(file);
      excel.SetWorksheet("Dati");
      // GetValues(1, 4) returns the first four cells of row 1, including the never-written column
      // 3.
      object[] values = excel.GetValues(1, 4);
      Assert.Equal("Benzene", values[0]);
      Assert.Equal(2.5, values[1]);
      // A missing cell keeps the next one in its column.
      Assert.Null(values[2]);
      Assert.Equal("P1", values[3]);
      // The last cell holds 1500 × 3 = 4500, written as an int and read back as a double.
      Assert.Equal(4500.0, excel.GetValues(1500, 3)[2]);
      // The .csv extension has no reader, so GetReader throws.
      Assert.Throws<System.InvalidOperationException>(() => ExcelReaderManager.GetReader("dati.csv"));
    }

    /// <summary>
    /// The reference workbooks read the same where the decimal separator is a comma: toxicity
    /// typed as text with a note, and exposure parameters with decimals.
    /// </summary>
    [Fact]
    public void ReferenceWorkbooksReadTheSameUnderTheItalianCulture()
    {
      string file = TestData.TempFile(".xlsx");
      // The reference workbook is copied, and the two toxicity cells below are changed only in the
      // copy.
      File.Copy(TestData.Workbook("IssInail"), file);
      IExcelReader excel = ExcelReaderManager.GetReader(file);
      excel.SetWorksheet("Tab. 1b - Propr. Toss");
      // The cells are text with comma decimals and notes around them. Under it-IT, "(b) 7,8E-06"
      // must read as 0.0000078 and "3,0E-02 (a)" as 0.03.
      excel.SetValue(2, 8, "(b) 7,8E-06");
      excel.SetValue(2, 12, "3,0E-02 (a)");
      excel.Save();
      ExposureParameter[] expected;
      using (new CultureHandler("en-US"))
        expected = ExcelReader.LoadExposureParametersDb(TestData.Workbook("Exposures"));

      using (new CultureHandler("it-IT"))
      {
        var benzene = ExcelReader.LoadChemicalsDb(file).Single(c => c.Name == "Benzene");
        Assert.Equal(0.03m, benzene.Rfc);
        Assert.Equal(0.0000078m, benzene.Iur);
        // Exposure values read under it-IT must equal the en-US reading, value by value.
        Assert.Equal(expected.Select(e => e.Value), ExcelReader.LoadExposureParametersDb(TestData.Workbook("Exposures")).Select(e => e.Value));
      }
    }

    [Fact]
    public void SiteCharacteristicsExportedAreImportedBack()
    {
      TestData.UseLanguage("en-US");
      var simulation = TestData.Load(Fori.BL.Units.GetDefaultUnit());
      var items = simulation.GetSiteCharacteristics().ToList();
      string file = TestData.TempFile(".xlsx");
      ExcelReader.ExportSiteCharacteristicsToExcel(file, items);

      var imported = ExcelReader.ImportSiteCharacteristicsFromExcel(file);
      Assert.Equal(items.Count, imported.Count);
      foreach (var item in items)
      {
        // A row is matched by type, location, environment and the off-site flag, with null counted
        // as false.
        var back = imported.Single(i => i.SiteCharacteristicType == item.SiteCharacteristicType && i.Location == item.Location && i.Environment == item.Environment && (i.IsOffsite ?? false) == (item.IsOffsite ?? false));
        Assert.Equal(item.Value, back.Value);
        Assert.Equal(item.ValueText, back.ValueText);
      }
    }

    [Fact]
    public void SiteCharacteristicsWithABadCellAreRefused()
    {
      TestData.UseLanguage("en-US");
      var simulation = TestData.Load(Fori.BL.Units.GetDefaultUnit());
      string file = TestData.TempFile(".xlsx");
      ExcelReader.ExportSiteCharacteristicsToExcel(file, simulation.GetSiteCharacteristics().ToList());
      var excel = ExcelReaderManager.GetReader(file);
      excel.SetWorksheet("Outdoor off-site");
      // The row label is read before its value cell is spoiled, because the error message quotes
      // it.
      string label = (string)excel.GetValues(2, 1)[0];
      excel.SetValue(2, 4, "abc");
      excel.SetWorksheet("Indoor");
      excel.Save();

      // The error names the off-site row whose value is not a number.
      var error = Assert.Throws<UserMessageException>(() => ExcelReader.ImportSiteCharacteristicsFromExcel(file));
      Assert.Equal(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Offsite.InvalidNumericValue"), label), error.Message);

      // The "abc" cell from before is still in the file. Since the error now reported is the
      // on-site one, the on-site sheet is checked before the off-site sheet.
      excel = ExcelReaderManager.GetReader(file);
      excel.SetWorksheet("Outdoor on-site");
      excel.SetValue(2, 1, "Unknown");
      excel.Save();
      error = Assert.Throws<UserMessageException>(() => ExcelReader.ImportSiteCharacteristicsFromExcel(file));
      Assert.Equal(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Outdoor.InvalidSiteCharacteristic"), "Unknown"), error.Message);
    }
  }
}
