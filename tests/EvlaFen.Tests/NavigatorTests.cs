/*
 * Exercises CtrSimulationNavigator end to end inside a shown window. NewNavigator prepares the
 * registry, can point every reference workbook at another folder, sets it-IT as the thread culture
 * and calls LoadPage. SetUp then picks the location and environments and imports the two-sample
 * workbook written by ChemicalsWorkbook. After that, the tests run, filter, export, save and load
 * through the navigator's public methods and private controls. Background runs and exports are
 * awaited with WaitForWorker, and tests that redirect the workbooks restore the registry values at
 * the end.
 */
using EvlaFen.Common;
using EvlaFen.Common.BL.BO;
using EvlaFen.Common.ExcelFiles;
using EvlaFen.Fori;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EvlaFen.Tests
{
  /// <summary>
  /// The simulation navigator in a window, behind the registration check as the main window hosts
  /// it: the reference data from the registry's workbooks, in the it-IT culture the main window
  /// sets.
  /// </summary>
  public class NavigatorTests
  {
    static CtrSimulationNavigator NewNavigator(string dataFolder = null)
    {
      TestRegistry.Ensure();
      TestData.UseLanguage("en-US");
      // Each registry value named InputExcel_X is rewritten to X.xlsx in the given folder, so the
      // navigator reads its reference data from there.
      if (dataFolder != null)
        foreach (string name in TestRegistry.InputExcelValues)
          WindowsRegistry.Current.SetValue<string>(name, Path.Combine(dataFolder, name.Substring("InputExcel_".Length) + ".xlsx"));
      var navigator = new CtrSimulationNavigator { Dock = DockStyle.Fill };
      var window = new Form { Width = 1200, Height = 700 };
      window.Controls.Add(navigator);
      // The window is shown before LoadPage, so the controls have handles when the data is loaded.
      window.Show();
      // it-IT makes numbers show with decimal commas, as in 2,00E-7 below.
      System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("it-IT");
      navigator.LoadPage();
      return navigator;
    }

    static void WaitForWorker(CtrSimulationNavigator navigator)
    {
      // At most 600 passes of 50 ms, about 30 seconds; the message pump lets the run report back
      // on the UI thread.
      for (int i = 0; i < 600 && navigator.IsSimulationRunning(); i++)
      {
        Application.DoEvents();
        System.Threading.Thread.Sleep(50);
      }
      // One last pump delivers a completion posted after the loop ended.
      Application.DoEvents();
    }

    static List<ChemicalConfiguration> Samples(Simulation simulation)
    {
      // Benzene keeps the sample point TestData.Sample gives, while Toluene moves to P2, so the
      // sample point filter can tell the two apart.
      var toluene = TestData.Sample(simulation, "Toluene", 0.01m);
      toluene.SampleLocation = "P2";
      return new List<ChemicalConfiguration> { TestData.Sample(simulation, "Benzene", 0.0000002m), toluene };
    }

    /// <summary>
    /// A chemicals workbook with two samples, written as the program's template.
    /// </summary>
    static string ChemicalsWorkbook()
    {
      var simulation = TestData.Load(Fori.BL.Units.GetDefaultUnit());
      string file = TestData.TempFile(".xlsx");
      Fori.BL.ExportImport.ExportChemicalsToExcel(file, Samples(simulation), simulation);
      return file;
    }

    static void Select(CtrSimulationNavigator navigator, string comboBox, object value)
    {
      UiTest.Field<ComboBox>(navigator, comboBox).SelectedItem = value;
    }

    static void SetUp(CtrSimulationNavigator navigator, EnvironmentTypes indoor, EnvironmentTypes offsite)
    {
      Select(navigator, "cmbLocation", LocationTypes.IndoorOutdoor);
      Select(navigator, "cmbEnvironmentIndoor", indoor);
      Select(navigator, "cmbEnvironmentOutdoor", EnvironmentTypes.Residential);
      Select(navigator, "cmbEnvironmentOffsite", offsite);
      // Any dialog during the import counts as a failure here.
      var dialogs = UiTest.Answering(() => navigator.ImportChemicals(ChemicalsWorkbook()));
      Assert.Empty(dialogs);
    }

    static DataGridView Grid(CtrSimulationNavigator navigator, string name)
    {
      return UiTest.Field<DataGridView>(navigator, name);
    }

    [Fact]
    public void LoadPageShowsTheReferenceDataAndANewSimulation()
    {
      var navigator = NewNavigator();
      Assert.True(UiTest.Field<TabControl>(navigator, "tabPages").Enabled);
      // 17 and 88 rows are the sizes of the shipped reference data.
      Assert.Equal(3 * 3 + 3 + 5, Grid(navigator, "gridSiteCharacteristics").Rows.Count);
      Assert.Equal(8 * 11, Grid(navigator, "gridExposureParameters").Rows.Count);
      Assert.Equal(0, Grid(navigator, "gridChemicals").Rows.Count);
      Assert.Equal("Location", UiTest.Field<Label>(navigator, "lblLocation").Text);

      SetUp(navigator, EnvironmentTypes.Residential, EnvironmentTypes.IndustrialCommercial);
      Assert.Equal(2, Grid(navigator, "gridChemicals").Rows.Count);
      navigator.NewSimulation();
      Assert.Equal(0, Grid(navigator, "gridChemicals").Rows.Count);
      Assert.Null(UiTest.Field<ComboBox>(navigator, "cmbLocation").SelectedItem);

      // A workbook that cannot be read is reported and the pages stay disabled.
      string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      CtrSimulationNavigator broken = null;
      var dialogs = UiTest.Answering(() => broken = NewNavigator(folder));
      Assert.Contains(dialogs, d => d.Contains(Texts.Get("Fori.Navigator.LoadDataError")));
      Assert.False(UiTest.Field<TabControl>(broken, "tabPages").Enabled);
      // The original paths are put back so later tests read the shipped data.
      foreach (string name in TestRegistry.InputExcelValues)
        WindowsRegistry.Current.SetValue<string>(name, WindowsRegistry.Current.GetOriginalValue(name));
    }

    [Fact]
    public void ChemicalsAndSiteCharacteristicsWorkbooks()
    {
      var navigator = NewNavigator();
      SetUp(navigator, EnvironmentTypes.Residential, EnvironmentTypes.IndustrialCommercial);
      var chemicals = Grid(navigator, "gridChemicals");
      Assert.Equal("Benzene", chemicals.Rows[0].Cells[0].Value);
      // 2e-7 shows in it-IT scientific notation with two decimals.
      Assert.Equal("2,00E-7", chemicals.Rows[0].Cells[1].Value);
      Assert.Equal("P2", chemicals.Rows[1].Cells[4].Value);

      string exported = TestData.TempFile(".xlsx");
      Assert.Contains(UiTest.Answering(() => navigator.ExportChemicals(exported)), d => d.Contains(Texts.Get("Fori.Navigator.Exported")));
      navigator.NewSimulation();
      UiTest.Answering(() => navigator.ImportChemicals(exported));
      Assert.Equal(2, chemicals.Rows.Count);

      // A bad workbook is refused with its message, and the chemicals stay.
      IExcelReader excel = ExcelReaderManager.GetReader(exported);
      excel.SetWorksheet(Texts.Get("Fori.Excel.Export.Sheet.Chemicals"));
      // Row 2 is the first sample, and column 1 holds its chemical name.
      excel.SetValue(2, 1, "Mercury");
      excel.Save();
      var dialogs = UiTest.Answering(() => navigator.ImportChemicals(exported));
      Assert.Contains(dialogs, d => d.Contains(string.Format(Texts.Get("Fori.ImportChemicals.InvalidChemical"), "Mercury")));
      // The failed import leaves the two earlier rows in place.
      Assert.Equal(2, chemicals.Rows.Count);

      string siteFile = TestData.TempFile(".xlsx");
      UiTest.Answering(() => navigator.ExportSiteCharacteristics(siteFile));
      excel = ExcelReaderManager.GetReader(siteFile);
      excel.SetWorksheet("Outdoor on-site");
      // The typed 3.5 shows as 3,5 in the it-IT grid after the import, which the last assert looks
      // for in cell 3.
      excel.SetValue(3, 4, 3.5);
      excel.Save();
      Assert.Empty(UiTest.Answering(() => navigator.ImportSiteCharacteristics(siteFile)));
      Assert.Contains(Grid(navigator, "gridSiteCharacteristics").Rows.Cast<DataGridViewRow>(), r => (string)r.Cells[3].Value == "3,5");
    }

    [Fact]
    public void ExposureParametersSavedAsDefaultAreFoundOnTheNextLoad()
    {
      // The exposure workbook is written: the test works on a copy of the data.
      string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      // Every file beside the workbook that TestData.Workbook returns is copied, because saving as
      // default writes into this folder.
      foreach (string file in Directory.GetFiles(Path.GetDirectoryName(TestData.Workbook("Alphas"))))
        File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
      var navigator = NewNavigator(folder);
      var grid = Grid(navigator, "gridExposureParameters");
      // The row index is kept to find the same row after reloading, which relies on the grid
      // listing its rows in the same order.
      int row = grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "Exposure frequency" && (string)r.Cells[2].Value == "Residential" && (string)r.Cells[3].Value == "Adult").Index;
      // Typed as text; after saving and reloading, the cell holds the decimal 300.
      grid.Rows[row].Cells[4].Value = "300";
      Assert.Contains(UiTest.Answering(() => UiTest.Click(navigator, "btnSaveExposureParameters")), d => d.Contains(Texts.Get("Fori.Navigator.ExposureParametersSaved")));

      navigator = NewNavigator(folder);
      grid = Grid(navigator, "gridExposureParameters");
      Assert.Equal(300m, grid.Rows[row].Cells[4].Value);
      foreach (string name in TestRegistry.InputExcelValues)
        WindowsRegistry.Current.SetValue<string>(name, WindowsRegistry.Current.GetOriginalValue(name));
    }

    [Fact]
    public void RunsFilterAndExportTheResults()
    {
      var navigator = NewNavigator();
      SetUp(navigator, EnvironmentTypes.Residential, EnvironmentTypes.IndustrialCommercial);
      UiTest.Field<TabControl>(navigator, "tabPages").SelectedIndex = 1;
      // Item 0 is taken here, and item 2 below for the off-site run.
      Select(navigator, "cmbResultsLocation", UiTest.Field<ComboBox>(navigator, "cmbResultsLocation").Items[0]);
      UiTest.Click(navigator, "btnRun");
      WaitForWorker(navigator);
      var results = Grid(navigator, "gridResults");
      Assert.Equal(2, results.Rows.Count);
      Assert.Equal("Benzene", results.Rows[0].Cells[0].Value);
      Assert.Contains(results.Columns.Cast<DataGridViewColumn>(), c => c.HeaderText == "HI");
      // The flux entered shows in the results, and a risk over 1e-6 is red.
      Assert.Equal("2,00E-7", results.Rows[0].Cells[1].Value);
      Assert.Contains(results.Rows[0].Cells.Cast<DataGridViewCell>(), c => c.Style.ForeColor == System.Drawing.Color.Red);

      // Filtering to P2 leaves only Toluene, the sample that Samples moved there.
      Select(navigator, "cmbSamplePoint", "P2");
      Assert.Equal(1, results.Rows.Count);
      Assert.Equal("Toluene", results.Rows[0].Cells[0].Value);

      // Off-site, industrial: the industrial columns.
      Select(navigator, "cmbResultsLocation", UiTest.Field<ComboBox>(navigator, "cmbResultsLocation").Items[2]);
      UiTest.Click(navigator, "btnRun");
      WaitForWorker(navigator);
      Assert.Contains(results.Columns.Cast<DataGridViewColumn>(), c => c.HeaderText == Texts.Get("Fori.Results.IndustrialRisk.HiCriticals"));

      // With P1 selected, the export holds only Benzene: row 2 has it and row 3 is empty, so the
      // exported workbook follows the current filter.
      Select(navigator, "cmbSamplePoint", "P1");
      string excelFile = TestData.TempFile(".xlsx"), pdfFile = TestData.TempFile(".pdf");
      // The export runs in the background, so the wait sits inside Answering to catch the
      // completion dialog.
      var dialogs = UiTest.Answering(() => { navigator.ExportResults(excelFile, false); WaitForWorker(navigator); });
      Assert.Contains(dialogs, d => d.Contains(Texts.Get("Fori.Navigator.Exported")));
      IExcelReader excel = ExcelReaderManager.GetReader(excelFile);
      excel.SetWorksheet("Indoor_Risk");
      Assert.Equal("Benzene", excel.GetValues(2, 1)[0]);
      Assert.Null(excel.GetValues(3, 1)[0]);
      UiTest.Answering(() => { navigator.ExportResults(pdfFile, true); WaitForWorker(navigator); });
      // A PDF file starts with the %PDF header.
      Assert.StartsWith("%PDF", File.ReadAllText(pdfFile).Substring(0, 4));

      // A new project after the grid is scrolled to its last column paints an empty grid.
      results.CurrentCell = results.Rows[0].Cells[results.Columns.Count - 1];
      navigator.NewSimulation();
      results.DrawToBitmap(new System.Drawing.Bitmap(results.Width, results.Height), results.ClientRectangle);
    }

    [Fact]
    public void ProjectSavedIsLoadedBackAndOtherFilesAreRefused()
    {
      var navigator = NewNavigator();
      SetUp(navigator, EnvironmentTypes.IndustrialCommercial, EnvironmentTypes.Recreational);
      string project = TestData.TempFile(".rfr");
      // SaveProject and LoadProject report success as a bool.
      Assert.True(navigator.SaveProject(project));

      navigator.NewSimulation();
      Assert.True(navigator.LoadProject(project));
      Assert.Equal(2, Grid(navigator, "gridChemicals").Rows.Count);
      Assert.Equal(EnvironmentTypes.IndustrialCommercial, UiTest.Field<ComboBox>(navigator, "cmbEnvironmentIndoor").SelectedItem);
      Assert.Equal(EnvironmentTypes.Recreational, UiTest.Field<ComboBox>(navigator, "cmbEnvironmentOffsite").SelectedItem);

      string text = TestData.TempFile(".rfr");
      File.WriteAllText(text, "not a project");
      bool loaded = true;
      // An invalid file makes LoadProject return false after showing the loader's message.
      var dialogs = UiTest.Answering(() => loaded = navigator.LoadProject(text));
      Assert.False(loaded);
      Assert.Contains(dialogs, d => d.Contains(Texts.Get("Fori.LoadSave.InvalidSaveFile")));
    }
  }
}
