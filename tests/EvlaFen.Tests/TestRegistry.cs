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
      string folder = (string)typeof(WindowsRegistry).GetField("RegistryFolderName", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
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
  }
}
