/*
 * Exercises the activation, configuration, about and help forms by setting their private controls
 * and clicking their buttons and menu items. Configuration.Current and the registry are shared by
 * the whole process, so each test first loads the configuration from storage, and any test that
 * changes it through reflection loads it again at its end. Messages are read from the form's
 * message label, and dialogs that clicks open are captured as text.
 */
using EvlaFen.Common;
using EvlaFen.Fori;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace EvlaFen.Tests
{
  /// <summary>
  /// The activation, configuration and about dialogs and the help documents, against the
  /// stand-ins that stubs/start runs.
  /// </summary>
  public class ServicesTests
  {
    static void LoadConfiguration(string language)
    {
      TestRegistry.Ensure();
      TestData.UseLanguage(language);
      Configuration.Current.LoadConfigurationFromAzure("devstoreaccount1", ConfigurationTests.SasToken);
    }

    static string Message(Form form)
    {
      return UiTest.Field<Label>(form, "lblMessage").Text;
    }

    [Fact]
    public void ActivationRequestIsRefusedWithTheServiceMessage()
    {
      LoadConfiguration("en-US");
      var form = new FormActivation();
      string accessCode = UiTest.Field<TextBox>(form, "txtAccessCode").Text;
      // The access code is five groups of five capital letters or digits joined by hyphens.
      Assert.Matches("^([A-Z0-9]{5}-){4}[A-Z0-9]{5}$", accessCode);
      UiTest.Field<TextBox>(form, "txtName").Text = "Maria";
      UiTest.Field<TextBox>(form, "txtEmail").Text = "maria@example.org";
      UiTest.Click(form, "btnSend");
      // The form shows the refusal text that the service sends back.
      Assert.Equal("Activation refused: this registration service is a stand-in and registers no product.", Message(form));
      // The access code is kept for the next start.
      Assert.Equal(accessCode, UiTest.Field<TextBox>(new FormActivation(), "txtAccessCode").Text);
    }

    [Fact]
    public void ActivationReportsAServiceItCannotReach()
    {
      LoadConfiguration("en-US");
      FieldInfo url = typeof(Configuration).GetField("_AzureServiceUrl", BindingFlags.NonPublic | BindingFlags.Instance);
      // The private service address is pointed at a local port the test expects not to answer; the
      // configuration is loaded again afterwards so later tests get the real address back.
      url.SetValue(Configuration.Current, "http://127.0.0.1:9");
      var form = new FormActivation();
      UiTest.Click(form, "btnSend");
      Assert.Equal(Texts.Get("Fori.Forms.FormActivation.ServiceUnreachable"), Message(form));
      LoadConfiguration("en-US");
    }

    [Fact]
    public void WrongRegistrationKeyIsRefused()
    {
      LoadConfiguration("en-US");
      var form = new FormActivation();
      // A well-formed but wrong key, a malformed one and an empty one must all be refused without
      // writing a registration code to the registry.
      foreach (string key in new[] { "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE", "not a key", "" })
      {
        UiTest.Field<TextBox>(form, "txtRegistrationKey").Text = key;
        UiTest.Click(form, "btnRegister");
        Assert.Equal(Texts.Get("Fori.Forms.FormActivation.InvalidKey"), Message(form));
        Assert.False(WindowsRegistry.Current.IsValueExists("RegistrationCode"));
      }
    }

    [Fact]
    public void ConfigurationDialogLoadsTheConfiguration()
    {
      TestRegistry.Ensure();
      TestData.UseLanguage("en-US");
      var form = new FormConfiguration();
      // The storage name is checked before the token, so each bad field gets its own message.
      UiTest.Field<TextBox>(form, "txtStorageName").Text = "";
      UiTest.Click(form, "btnUpdate");
      Assert.Equal(Texts.Get("Configuration.InvalidStorageName"), Message(form));
      UiTest.Field<TextBox>(form, "txtStorageName").Text = "devstoreaccount1";
      UiTest.Field<TextBox>(form, "txtSasToken").Text = " ";
      UiTest.Click(form, "btnUpdate");
      Assert.Equal(Texts.Get("Configuration.InvalidSasToken"), Message(form));

      // The value is cleared first, so the check below proves the update wrote it again.
      WindowsRegistry.Current.SetValue<string>("DocsReleaseNotesEng", "");
      UiTest.Field<TextBox>(form, "txtSasToken").Text = ConfigurationTests.SasToken;
      UiTest.Click(form, "btnUpdate");
      Assert.Equal(Texts.Get("Fori.Forms.FormConfiguration.Updated"), Message(form));
      Assert.EndsWith("ReleaseNotes.html", WindowsRegistry.Current.GetValue<string>("DocsReleaseNotesEng"));
      Assert.Contains(DateTime.Now.ToString("yyyy/MM/dd"), UiTest.Field<Label>(form, "lblLastUpdate").Text);
    }

    [Fact]
    public void AboutListsTheBroadcastOfTheLanguage()
    {
      LoadConfiguration("it-IT");
      var items = UiTest.Field<ListBox>(new FormAbout(FormAbout.AppTypes.Fori), "lstMessages").Items.Cast<string>();
      Assert.Equal(new[] { "Benvenuti nella versione 1.1.", "Le banche dati sono aggiornate a marzo 2026." }, items);
      TestData.UseLanguage("en-US");
      var about = new FormAbout(FormAbout.AppTypes.Fori);
      Assert.Equal("Welcome to version 1.1.", UiTest.Field<ListBox>(about, "lstMessages").Items[0]);
      Assert.Contains("1.1", UiTest.Field<Label>(about, "lblVersion").Text);
    }

    [Fact]
    public void HelpOpensTheConfiguredDocumentOrAsksToUpdateTheConfiguration()
    {
      LoadConfiguration("en-US");
      WindowsRegistry.Current.SetValue<string>(WindowsRegistry.RegKey_SelectedLanguage, "en-US");
      var form = new Form1();

      // The desktop's opener of this test records the document it is given.
      string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
      System.IO.Directory.CreateDirectory(folder);
      string opened = System.IO.Path.Combine(folder, "opened.txt");
      // A script named like the desktop opener writes its first argument to a file; with its
      // folder put at the head of PATH, the program's call to open the manual runs it instead.
      System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + "\n");
      System.Diagnostics.Process.Start("chmod", "+x " + System.IO.Path.Combine(folder, "xdg-open")).WaitForExit();
      string path = Environment.GetEnvironmentVariable("PATH");
      Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
      try
      {
        Assert.Empty(UiTest.Answering(() => UiTest.Click(form, "manualeDusoToolStripMenuItem")));
        // The opener may run after the click returns, so the file is polled for up to five seconds
        // (50 tries of 100 ms).
        for (int i = 0; i < 50 && !System.IO.File.Exists(opened); i++)
          System.Threading.Thread.Sleep(100);
        Assert.Equal("http://127.0.0.1:8089/docs/UserManual.html", System.IO.File.ReadAllText(opened).Trim());
      }
      finally
      {
        Environment.SetEnvironmentVariable("PATH", path);
      }

      // With no release notes document configured, the menu item shows a dialog asking to update
      // the configuration instead of opening anything.
      typeof(Configuration).GetField("_DocsReleaseNotesEng", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Configuration.Current, null);
      var dialogs = UiTest.Answering(() => UiTest.Click(form, "dettagliDeiRilasciToolStripMenuItem"));
      Assert.Contains(dialogs, d => d.Contains(Texts.Get("UI.Forms.CannotOpenDocumentUpdateConfiguration")));
      form.Dispose();
      LoadConfiguration("en-US");
    }
  }
}
