/*
 * xUnit tests of the shared library: texts and the language switch, registry values, chemical
 * equality, log levels, text encryption, culture-aware decimal parsing, rounding and
 * CultureHandler. Tests that read or write the program's registry folder call TestRegistry.Ensure
 * first. Tests that change a process-wide setting, such as the log level or the thread culture,
 * restore it in a finally block or a using block, so later tests start from the same state.
 */
using EvlaFen.Common;
using EvlaFen.Common.BL.BO;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace EvlaFen.Tests
{
  public class CommonTests
  {
    [Fact]
    public void TextsAndLanguageSwitch()
    {
      // The language switch stores its choice in the registry, as the assertion at the end of the
      // next block reads back, so the registry folder must exist first.
      TestRegistry.Ensure();
      Assert.Equal("it-IT", Texts.GetResourcesForItalian().GetString("AA.Language"));
      Assert.Equal("Sì", Texts.GetResourcesForItalian().GetString("StandardText.Yes"));

      // SetLanguage both switches the texts, changing enum captions, and writes en-US to
      // RegKey_SelectedLanguage.
      Languages.SetLanguage("en-US");
      Assert.True(Texts.IsEnglish);
      Assert.Equal("Residential", EnumString.GetEnumText(EnvironmentTypes.Residential));
      Assert.Equal("en-US", WindowsRegistry.Current.GetValue<string>(WindowsRegistry.RegKey_SelectedLanguage));

      // Writing the key directly and then calling SetUpPredefinedLanguage shows that the startup
      // language is taken from the registry value.
      WindowsRegistry.Current.SetValue<string>(WindowsRegistry.RegKey_SelectedLanguage, "it-IT");
      Languages.SetUpPredefinedLanguage();
      Assert.True(Texts.IsItalian);
      Assert.Equal("Residenziale", EnumString.GetEnumText(EnvironmentTypes.Residential));
    }

    [Fact]
    public void WindowsRegistryCopiesTheInstallerWorkbooks()
    {
      TestRegistry.Ensure();
      // Each InputExcel value read through WindowsRegistry must equal the original value in the
      // installer's machine folder.
      foreach (string name in TestRegistry.InputExcelValues)
        Assert.Equal(WindowsRegistry.Current.GetOriginalValue(name), WindowsRegistry.Current.GetValue<string>(name));
      Assert.EndsWith("Alphas.xlsx", WindowsRegistry.Current.GetValue<string>(WindowsRegistry.RegKey_InputExcel_Alphas));

      // A workbook the installer left out is left out for the user too, and the start goes on.
      string alphas = WindowsRegistry.Current.GetOriginalValue("InputExcel_Alphas");
      // The value is removed from both the machine and the user folders, so no copy is left to
      // fall back on.
      using (RegistryKey machine = TestRegistry.Folder(Registry.LocalMachine))
        machine.DeleteValue("InputExcel_Alphas");
      using (RegistryKey user = TestRegistry.Folder(Registry.CurrentUser))
        user.DeleteValue("InputExcel_Alphas");
      try
      {
        // Reopen makes WindowsRegistry read the folders again, so the removal is seen.
        TestRegistry.Reopen();
        Assert.False(WindowsRegistry.Current.IsValueExists("InputExcel_Alphas"));
      }
      finally
      {
        // Only the machine value is restored; reopening then brings it back for the user, so later
        // tests find Alphas again.
        using (RegistryKey machine = TestRegistry.Folder(Registry.LocalMachine))
          machine.SetValue("InputExcel_Alphas", alphas);
        TestRegistry.Reopen();
      }

      // With the third argument true, the stored form differs from the text. GetValue<string>
      // returns that stored form, while GetValue(name, true) gives back the original, accented
      // letters included.
      WindowsRegistry.Current.SetValue("ConfigSasToken", "sv=2020&sig=àè", true);
      Assert.NotEqual("sv=2020&sig=àè", WindowsRegistry.Current.GetValue<string>("ConfigSasToken"));
      Assert.Equal("sv=2020&sig=àè", WindowsRegistry.Current.GetValue("ConfigSasToken", true));
    }

    [Fact]
    public void ChemicalsAndTextsMatchByName()
    {
      // Chemicals of the same name are equal and hash alike, whatever their other fields.
      var chemicals = new HashSet<Chemical> { new Chemical { Name = "Benzene", CategoryIndex = 1, Rfc = 0.03m } };
      // Contains succeeds even though CategoryIndex and the toxicity fields differ, because
      // equality and the hash depend only on Name.
      Assert.Contains(new Chemical { Name = "Benzene", CategoryIndex = 2, Iur = 0.0000078m }, chemicals);
      // A bracketed note between two words leaves one space between them.
      var text = new ResourceText("Idrocarburi [C>12] alifatici", null);
      Assert.Equal("Idrocarburi alifatici", text.getEditedText("it-IT"));
      Assert.True(text.IsHasName("Idrocarburi alifatici"));
    }

    [Fact]
    public void LoggingWritesAtOrAboveTheLevel()
    {
      TestRegistry.Ensure();
      var level = Logging.LogLevel;
      try
      {
        string marker = Guid.NewGuid().ToString("N");
        // At Warning, error and warning lines are written and trace is dropped; at None, even
        // errors are dropped.
        Logging.LogLevel = Logging.LogLevelTypes.Warning;
        Logging.LogError("error " + marker);
        Logging.LogWarning("warning " + marker);
        Logging.LogTrace("trace " + marker);
        Logging.LogLevel = Logging.LogLevelTypes.None;
        Logging.LogError("none " + marker);

        // Every file in the log folder is read; the GUID marker keeps lines from earlier runs from
        // matching.
        string all = string.Concat(Directory.GetFiles(Logging.LoggingFileFolder).Select(File.ReadAllText));
        Assert.Contains("error " + marker, all);
        Assert.Contains("warning " + marker, all);
        Assert.DoesNotContain("trace " + marker, all);
        Assert.DoesNotContain("none " + marker, all);
      }
      finally
      {
        Logging.LogLevel = level;
      }
    }

    [Fact]
    public void EncryptionRoundTripsProjectText()
    {
      // The text mixes CRLF and LF endings, blank lines and non-ASCII letters, so the round trip
      // must keep all of them.
      string project = "005\r\nFORI\nTetracloroetilene μg/m³ città\n\n-\n";
      string encrypted = new Encryption().Encrypt(project);
      Assert.Equal(project, new Encryption().Decrypt(encrypted));
      // The ciphertext uses only the Base64 alphabet.
      Assert.Matches("^[A-Za-z0-9+/=]+$", encrypted);
      Assert.DoesNotContain("Tetracloroetilene", encrypted);
      // Other constructor values give a different ciphertext for the same text.
      Assert.NotEqual(encrypted, new Encryption(76, 34).Encrypt(project));
      Assert.ThrowsAny<Exception>(() => new Encryption().Decrypt("not an encrypted text!"));
    }

    [Fact]
    public void ParseDecimalFollowsTheCulture()
    {
      using (new CultureHandler("it-IT"))
      {
        // Under it-IT the comma is the decimal separator. "0.5" yields null rather than 5, so the
        // dot is not taken as a thousands separator.
        Assert.Equal(0.5m, "0,5".ParseDecimal());
        Assert.Equal(0.0000015m, "1,5E-06".ParseDecimal());
        Assert.Null("0.5".ParseDecimal());
        // Empty and null input both give null rather than an exception.
        Assert.Null("".ParseDecimal());
        Assert.Null(((string)null).ParseDecimal());
        Assert.Equal(2.5m, "2,5".CastToDecimal());
      }
      using (new CultureHandler("en-US"))
      {
        Assert.Equal(0.0000015m, "1.5E-06".ParseDecimal());
        Assert.Null("abc".ParseDecimal());
        Assert.Equal(2.5m, (2.5d).CastToDecimal());
        // Non-numeric strings, null and NaN all give null instead of throwing.
        Assert.Null("A".CastToDecimal());
        Assert.Null("Urbano".CastToDecimal());
        Assert.Null(((object)null).CastToDecimal());
        Assert.Null(double.NaN.CastToDecimal());
      }
    }

    [Fact]
    public void RoundingKeepsTheLimitsApart()
    {
      // Each case matches rounding to three significant digits. For example, 1234 becomes 1230,
      // 1.004 becomes 1, and 1.006 becomes 1.01.
      Assert.Equal(1m, 1.004m.RoundValue());
      Assert.True(1.006m.RoundValue() > 1m);
      Assert.True(0.0000015m.RoundValue() > 0.000001m);
      Assert.Equal(0.000001m, 0.0000010004m.RoundValue());
      Assert.Equal(1230m, 1234m.RoundValue());
      Assert.Equal(0m, 0m.RoundValue());
      // Text formatted under a culture parses back, in that same culture, to the same rounded
      // value.
      foreach (string culture in new[] { "it-IT", "en-US" })
        using (new CultureHandler(culture))
          Assert.Equal(0.0000000123457m, Extensions.RoundAndFormat(0.000000012345678m, 5).ParseDecimal());
    }

    [Fact]
    public void CultureHandlerRestoresTheThreadCultures()
    {
      var culture = Thread.CurrentThread.CurrentCulture;
      var uiCulture = Thread.CurrentThread.CurrentUICulture;
      using (new CultureHandler("it-IT"))
      {
        Assert.Equal("it-IT", Thread.CurrentThread.CurrentCulture.Name);
        Assert.Equal("it-IT", Thread.CurrentThread.CurrentUICulture.Name);
      }
      Assert.Equal(culture, Thread.CurrentThread.CurrentCulture);
      Assert.Equal(uiCulture, Thread.CurrentThread.CurrentUICulture);
      // An unknown culture throws from the constructor, and the thread culture is left unchanged.
      Assert.ThrowsAny<CultureNotFoundException>(() => new CultureHandler("xx-nope"));
      Assert.Equal(culture, Thread.CurrentThread.CurrentCulture);
    }
  }
}
