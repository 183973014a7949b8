using EvlaFen.Common;
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;

namespace EvlaFen.Setup
{
  /// <summary>
  /// The installer's part for Mono: writes the program's machine folder of the registry (named as
  /// WindowsRegistry names it) with the paths of the seven reference workbooks and the
  /// configuration storage of this machine.
  /// Usage: EvlaFen.Setup.exe folder-of-the-workbooks
  /// </summary>
  class Program
  {
    // The table service emulator's account and a SAS token for its Configuration table.
    const string ConfigStorageName = "devstoreaccount1";
    const string ConfigSasToken = "sv=2018-03-28&ss=t&srt=sco&sp=rl&se=2099-12-31T00:00:00Z&sig=kcROIDFadwuV4jGJK0qOw10swCkyBw%2FcJnuSEZ%2BH7JM%3D";

    static void Main(string[] args)
    {
      string data = Path.GetFullPath(args[0]);
      string folder = (string)typeof(WindowsRegistry).GetField("RegistryFolderName", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
      using (RegistryKey machine = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node\" + folder))
      {
        foreach (string name in new[] { "IssInail", "ExtraData", "Thresholds", "Exposures", "Alphas", "SiteChars", "Translations" })
          machine.SetValue("InputExcel_" + name, Path.Combine(data, name + ".xlsx"));
        machine.SetValue(WindowsRegistry.RegKey_ConfigStorageName, ConfigStorageName);
        machine.SetValue(WindowsRegistry.RegKey_ConfigSasToken, ConfigSasToken);
      }
      Console.WriteLine("Registry folder of the program written.");
    }
  }
}
