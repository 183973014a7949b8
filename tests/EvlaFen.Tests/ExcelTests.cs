using EvlaFen.Common;
using EvlaFen.Common.BL.BO;
using EvlaFen.Common.ExcelFiles;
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
      string file = TestData.TempFile(extension);
      IExcelReader excel = ExcelReaderManager.GetReader(file);
      excel.SetWorksheet("Dati", true);
      excel.SetValue(1, 1, "Benzene");
      excel.SetValue(1, 2, 2.5);
      excel.Save();

      excel = ExcelReaderManager.GetReader(file);
      excel.SetWorksheet("Dati");
      object[] values = excel.GetValues(1, 2);
      Assert.Equal("Benzene", values[0]);
      Assert.Equal(2.5, values[1]);
      Assert.Throws<System.InvalidOperationException>(() => ExcelReaderManager.GetReader("dati.csv"));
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
      string label = (string)excel.GetValues(2, 1)[0];
      excel.SetValue(2, 4, "abc");
      excel.SetWorksheet("Indoor");
      excel.Save();

      var error = Assert.Throws<UserMessageException>(() => ExcelReader.ImportSiteCharacteristicsFromExcel(file));
      Assert.Equal(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Offsite.InvalidNumericValue"), label), error.Message);

      excel = ExcelReaderManager.GetReader(file);
      excel.SetWorksheet("Outdoor on-site");
      excel.SetValue(2, 1, "Unknown");
      excel.Save();
      error = Assert.Throws<UserMessageException>(() => ExcelReader.ImportSiteCharacteristicsFromExcel(file));
      Assert.Equal(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Outdoor.InvalidSiteCharacteristic"), "Unknown"), error.Message);
    }
  }
}
