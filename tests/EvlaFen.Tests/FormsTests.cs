/*
 * Drives Form1 through its menus with no person involved. NewForm1 prepares the test registry with
 * a language and a log level before the form is built, because the constructor reads both.
 * UiTest.Click and UiTest.Field reach private menu items and controls by field name.
 * UiTest.Answering runs an action and returns the texts of the dialogs shown meanwhile, and an
 * optional callback receives each shown window to handle it itself. Logging.LogLevel and the
 * registry are shared by all tests, and some tests set the log level back to Error before ending.
 */
using EvlaFen.Common;
using EvlaFen.Fori;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace EvlaFen.Tests
{
  /// <summary>
  /// The main window and its own menus.
  /// </summary>
  public class FormsTests
  {
    static Form1 NewForm1(string language, object logLevel)
    {
      TestRegistry.Ensure();
      WindowsRegistry.Current.SetValue<string>(WindowsRegistry.RegKey_SelectedLanguage, language);
      // Null leaves whatever log level the registry already holds.
      if (logLevel != null)
        WindowsRegistry.Current.SetValue(WindowsRegistry.RegKey_LogLevel, logLevel);
      return new Form1();
    }

    [Fact]
    public void StartShowsActivationAndClosesWhenUnregistered()
    {
      var form = NewForm1("en-US", 3);
      // The stored 3 is read as Info.
      Assert.Equal(Logging.LogLevelTypes.Info, Logging.LogLevel);
      Assert.Equal("File", UiTest.Field<ToolStripMenuItem>(form, "fileToolStripMenuItem").Text);
      Assert.True(UiTest.Field<ToolStripMenuItem>(form, "ingleseToolStripMenuItem").Checked);

      // The program's own run: Load closes the form, and the run ends with no exception.
      var dialogs = UiTest.Answering(() => Program.Run(form));
      Assert.Contains(dialogs, d => d.StartsWith("FormActivation: ") && d.Contains("Access code"));
      Assert.True(form.IsDisposed);
      Assert.Equal(System.Drawing.Color.FromArgb(221, 249, 219), form.BackColor);
      // Closing from the activation window stores no registration code.
      Assert.False(WindowsRegistry.Current.IsValueExists("RegistrationCode"));
      // The log level is static, so it is put back to Error for the tests that follow.
      Logging.LogLevel = Logging.LogLevelTypes.Error;
    }

    [Fact]
    public void LogLevelDefaultsToErrorAndFollowsTheMenu()
    {
      var form = NewForm1("it-IT", "not a number");
      // A value that is not a number falls back to Error and is written back as 1; the menu clicks
      // below give Warning as 2 and off as 0.
      Assert.Equal(Logging.LogLevelTypes.Error, Logging.LogLevel);
      Assert.Equal(1, WindowsRegistry.Current.GetValue<int>(WindowsRegistry.RegKey_LogLevel));

      UiTest.Click(form, "avvertimentiToolStripMenuItem");
      Assert.Equal(Logging.LogLevelTypes.Warning, Logging.LogLevel);
      Assert.Equal(2, WindowsRegistry.Current.GetValue<int>(WindowsRegistry.RegKey_LogLevel));
      Assert.True(UiTest.Field<ToolStripMenuItem>(form, "avvertimentiToolStripMenuItem").Checked);
      Assert.False(UiTest.Field<ToolStripMenuItem>(form, "erroriToolStripMenuItem").Checked);

      UiTest.Click(form, "logDisattivatoToolStripMenuItem");
      Assert.Equal(0, WindowsRegistry.Current.GetValue<int>(WindowsRegistry.RegKey_LogLevel));
      // Back to Error before disposing, as the other tests expect.
      UiTest.Click(form, "erroriToolStripMenuItem");
      form.Dispose();
    }

    [Fact]
    public void LanguageMenuTranslatesTheWindowAndIsKept()
    {
      var form = NewForm1("it-IT", 1);
      Assert.Equal("Esci", UiTest.Field<ToolStripMenuItem>(form, "exitToolStripMenuItem").Text);
      Assert.Equal("EvlaFen Fori", form.Text);

      // The title is the same in both languages, while the menu texts change at once.
      UiTest.Click(form, "ingleseToolStripMenuItem");
      Assert.Equal("Exit", UiTest.Field<ToolStripMenuItem>(form, "exitToolStripMenuItem").Text);
      Assert.Equal("EvlaFen Fori", form.Text);
      Assert.True(UiTest.Field<ToolStripMenuItem>(form, "ingleseToolStripMenuItem").Checked);
      Assert.False(UiTest.Field<ToolStripMenuItem>(form, "italianoToolStripMenuItem").Checked);
      Assert.Equal("en-US", WindowsRegistry.Current.GetValue<string>(WindowsRegistry.RegKey_SelectedLanguage));
      // The navigator's own captions follow.
      var navigator = UiTest.Field<CtrSimulationNavigator>(form, "ctrSimulationNavigator1");
      Assert.Equal("Location", UiTest.Field<Label>(navigator, "lblLocation").Text);
      form.Dispose();

      // The next start comes up in English.
      Languages.SetUpPredefinedLanguage();
      Assert.True(Texts.IsEnglish);
    }

    [Fact]
    public void ExportLogsSaysWhenThereAreNone()
    {
      var form = NewForm1("en-US", 1);
      // Removing the whole log folder, contents included, leaves nothing to export.
      if (System.IO.Directory.Exists(Logging.LoggingFileFolder))
        System.IO.Directory.Delete(Logging.LoggingFileFolder, true);
      var dialogs = UiTest.Answering(() => UiTest.Click(form, "esportaFileDiLogToolStripMenuItem"));
      Assert.Contains(dialogs, d => d.Contains(Texts.Get("Fori.Forms.Form1.ExportLogsNoLogs")));
      form.Dispose();
    }

    [Fact]
    public void ExportLogsWritesEveryLogFile()
    {
      var form = NewForm1("en-US", 1);
      // Writes at least one log entry so the export has content.
      Logging.LogError("first message of the export");
      string target = TestData.TempFile(".txt");
      var dialogs = UiTest.Answering(() => UiTest.Click(form, "esportaFileDiLogToolStripMenuItem"), shown =>
      {
        // Message boxes are left to the helper by returning false; only the save dialog is filled
        // in here.
        if (shown.GetType().Name.Contains("MessageBox"))
          return false;
        // The file dialog: the user types the target file and saves.
        var controls = Descendants(shown).ToList();
        // The exact ComboBox type with DropDown style is the dialog's editable file name box; the
        // type check excludes subclasses.
        controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = target;
        controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
        return true;
      });
      Assert.Contains(dialogs, d => d.Contains(Texts.Get("Fori.Forms.Form1.ExportLogsOk")));
      string exported = System.IO.File.ReadAllText(target);
      // Each exported file is introduced by its name, which begins with Log_.
      Assert.Contains("File name: Log_", exported);
      Assert.Contains("first message of the export", exported);
      form.Dispose();
    }

    /// <summary>
    /// Depth-first walk that yields every child before its own descendants, so every nested control
    /// is reachable from one window.
    /// </summary>
    static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
    {
      foreach (Control child in control.Controls)
      {
        yield return child;
        foreach (Control descendant in Descendants(child))
          yield return descendant;
      }
    }

    [Fact]
    public void NavigatorControlsLieWithinTheirPagesAtTheDefaultSize()
    {
      var form = NewForm1("en-US", 1);
      var navigator = UiTest.Field<CtrSimulationNavigator>(form, "ctrSimulationNavigator1");
      // As the registered start shows it: the navigator fills the window at its default size.
      navigator.Dock = DockStyle.Fill;
      Assert.NotEqual(System.IntPtr.Zero, form.Handle);
      var tabs = UiTest.Field<TabControl>(navigator, "tabPages");
      Assert.NotEqual(System.IntPtr.Zero, tabs.Handle);
      foreach (TabPage page in tabs.TabPages)
      {
        var grids = page.Controls.OfType<DataGridView>().ToList();
        var buttons = page.Controls.OfType<Button>().ToList();
        // The input page scrolls: its display area is as tall as its content.
        foreach (Control control in buttons.Concat<Control>(grids))
          Assert.True(page.DisplayRectangle.Contains(control.Bounds), page.Text + ": " + control.Text + " " + control.Bounds + " outside " + page.DisplayRectangle);
        // Besides fitting the page, no button may overlap any grid.
        foreach (Button button in buttons)
          Assert.DoesNotContain(grids, grid => grid.Bounds.IntersectsWith(button.Bounds));
        // Grids must also end within the visible width, not only within the scrolled display area.
        Assert.All(grids, grid => Assert.True(grid.Right <= page.ClientSize.Width, page.Text + ": grid " + grid.Bounds));
      }
      form.Dispose();
    }

    [Fact]
    public void ExitAsksWhileASimulationRuns()
    {
      var form = NewForm1("en-US", 1);
      // A window whose handle exists, without the start's registration check.
      Assert.NotEqual(System.IntPtr.Zero, form.Handle);
      var navigator = UiTest.Field<CtrSimulationNavigator>(form, "ctrSimulationNavigator1");
      navigator.LoadPage();
      UiTest.Field<ComboBox>(navigator, "cmbLocation").SelectedItem = Common.BL.BO.LocationTypes.Indoor;
      UiTest.Field<ComboBox>(navigator, "cmbEnvironmentIndoor").SelectedItem = Common.BL.BO.EnvironmentTypes.Residential;
      // The private click handler is invoked by reflection with a null sender and null arguments,
      // which starts a run in the background.
      typeof(CtrSimulationNavigator).GetMethod("btnRun_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(navigator, new object[] { null, null });
      Assert.True(navigator.IsSimulationRunning());

      var dialogs = UiTest.Answering(() => UiTest.Click(form, "exitToolStripMenuItem"), shown =>
      {
        // Answering No to the exit confirmation cancels the exit.
        Descendants(shown).OfType<Button>().First(b => b.Text == "No").PerformClick();
        return true;
      });
      Assert.Contains(dialogs, d => d.Contains(Texts.Get("Fori.Forms.Form1.ConfirmExit")));
      Assert.False(form.IsDisposed);

      // Pumps the message queue until the run ends, so its completion reaches the navigator before
      // the second exit.
      while (navigator.IsSimulationRunning())
        Application.DoEvents();
      // With nothing running, exit asks nothing and closes the form.
      Assert.Empty(UiTest.Answering(() => UiTest.Click(form, "exitToolStripMenuItem")));
      Assert.True(form.IsDisposed);
    }
  }
}
