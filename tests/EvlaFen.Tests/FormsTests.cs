using EvlaFen.Common;
using EvlaFen.Fori;
using System.Linq;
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
      if (logLevel != null)
        WindowsRegistry.Current.SetValue(WindowsRegistry.RegKey_LogLevel, logLevel);
      return new Form1();
    }

    [Fact]
    public void StartShowsActivationAndClosesWhenUnregistered()
    {
      var form = NewForm1("en-US", 3);
      Assert.Equal(Logging.LogLevelTypes.Info, Logging.LogLevel);
      Assert.Equal("File", UiTest.Field<ToolStripMenuItem>(form, "fileToolStripMenuItem").Text);
      Assert.True(UiTest.Field<ToolStripMenuItem>(form, "ingleseToolStripMenuItem").Checked);

      // Mono's Show goes on after Load has closed the form, and then finds it disposed.
      var dialogs = UiTest.Answering(() => Assert.Throws<System.ObjectDisposedException>(() => form.Show()));
      Assert.Contains(dialogs, d => d.StartsWith("FormActivation: ") && d.Contains("Access code"));
      Assert.True(form.IsDisposed);
      Assert.Equal(System.Drawing.Color.FromArgb(221, 249, 219), form.BackColor);
      Assert.False(WindowsRegistry.Current.IsValueExists("RegistrationCode"));
      Logging.LogLevel = Logging.LogLevelTypes.Error;
    }

    [Fact]
    public void LogLevelDefaultsToErrorAndFollowsTheMenu()
    {
      var form = NewForm1("it-IT", "not a number");
      Assert.Equal(Logging.LogLevelTypes.Error, Logging.LogLevel);
      Assert.Equal(1, WindowsRegistry.Current.GetValue<int>(WindowsRegistry.RegKey_LogLevel));

      UiTest.Click(form, "avvertimentiToolStripMenuItem");
      Assert.Equal(Logging.LogLevelTypes.Warning, Logging.LogLevel);
      Assert.Equal(2, WindowsRegistry.Current.GetValue<int>(WindowsRegistry.RegKey_LogLevel));
      Assert.True(UiTest.Field<ToolStripMenuItem>(form, "avvertimentiToolStripMenuItem").Checked);
      Assert.False(UiTest.Field<ToolStripMenuItem>(form, "erroriToolStripMenuItem").Checked);

      UiTest.Click(form, "logDisattivatoToolStripMenuItem");
      Assert.Equal(0, WindowsRegistry.Current.GetValue<int>(WindowsRegistry.RegKey_LogLevel));
      UiTest.Click(form, "erroriToolStripMenuItem");
      form.Dispose();
    }

    [Fact]
    public void LanguageMenuTranslatesTheWindowAndIsKept()
    {
      var form = NewForm1("it-IT", 1);
      Assert.Equal("Esci", UiTest.Field<ToolStripMenuItem>(form, "exitToolStripMenuItem").Text);

      UiTest.Click(form, "ingleseToolStripMenuItem");
      Assert.Equal("Exit", UiTest.Field<ToolStripMenuItem>(form, "exitToolStripMenuItem").Text);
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
      if (System.IO.Directory.Exists(Logging.LoggingFileFolder))
        System.IO.Directory.Delete(Logging.LoggingFileFolder, true);
      var dialogs = UiTest.Answering(() => UiTest.Click(form, "esportaFileDiLogToolStripMenuItem"));
      Assert.Contains(dialogs, d => d.Contains(Texts.Get("Fori.Forms.Form1.ExportLogsNoLogs")));
      form.Dispose();
    }

    [Fact]
    public void ExitClosesTheWindow()
    {
      var form = NewForm1("en-US", 1);
      UiTest.Field<ToolStripMenuItem>(form, "exitToolStripMenuItem").PerformClick();
      Assert.True(form.IsDisposed || !form.Visible);
    }
  }
}
