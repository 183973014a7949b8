using EvlaFen.Common;
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;

namespace EvlaFen.Tests
{
  /// <summary>
  /// The installer's machine folder with the seven workbook paths, and an empty user folder. The
  /// run settings put Mono's registry (and HOME) in a folder of the tests.
  /// </summary>
  static class TestRegistry
  {
    public static readonly string[] InputExcelValues = { "InputExcel_IssInail", "InputExcel_ExtraData", "InputExcel_Thresholds", "InputExcel_Exposures", "InputExcel_Alphas", "InputExcel_SiteChars", "InputExcel_Translations" };

    private static bool _Ready;

    public static void Ensure()
    {
      if (_Ready)
        return;
      string folder = FolderName;
      Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\WOW6432Node\" + folder, false);
      Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\" + folder, false);
      using (RegistryKey machine = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node\" + folder))
      {
        foreach (string name in InputExcelValues)
          machine.SetValue(name, TestData.Workbook(name.Substring("InputExcel_".Length)));
      }
      Registry.CurrentUser.CreateSubKey("SOFTWARE").Close();
      _Ready = true;
    }

    /// <summary>
    /// The program's folder of the hive, writable: the installer's one on the machine.
    /// </summary>
    public static RegistryKey Folder(RegistryKey hive)
    {
      return hive.OpenSubKey((hive == Registry.LocalMachine ? @"SOFTWARE\WOW6432Node\" : @"SOFTWARE\") + FolderName, true);
    }

    static string FolderName
    {
      get { return (string)typeof(WindowsRegistry).GetField("RegistryFolderName", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue(); }
    }

    /// <summary>
    /// The shared instance is built again, from the folders as they are now.
    /// </summary>
    public static void Reopen()
    {
      typeof(WindowsRegistry).GetField("_Current", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }
  }
}
