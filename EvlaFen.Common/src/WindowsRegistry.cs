/*
 * Reads and writes application settings in the Windows registry through one lazily created shared
 * instance. The constructor opens the application folder under the local machine SOFTWARE key
 * read-only, trying the WOW6432Node branch next, and throws if neither has it. It then opens or
 * creates the same-named folder under the current user's SOFTWARE key with write access. Machine
 * values serve as defaults copied into the user folder for any missing Excel input setting. All
 * later reads and writes go to the user folder, with an optional Encryption pass for string
 * values.
 */
using Microsoft.Win32;
using System;
using System.Linq;

namespace EvlaFen.Common
{
  public class WindowsRegistry
  {
    /// <summary>
    /// Value names for GetValue and SetValue. Only the InputExcel names are copied from machine
    /// defaults.
    /// </summary>
    public const string RegKey_SelectedLanguage = "SelectedLanguage";
    public const string RegKey_InputExcel_IssInail = "InputExcel_IssInail";
    public const string RegKey_InputExcel_ExtraData = "InputExcel_ExtraData";
    public const string RegKey_InputExcel_Thresholds = "InputExcel_Thresholds";
    public const string RegKey_InputExcel_Exposures = "InputExcel_Exposures";
    public const string RegKey_InputExcel_Alphas = "InputExcel_Alphas";
    public const string RegKey_InputExcel_SiteChars = "InputExcel_SiteChars";
    public const string RegKey_InputExcel_Translations = "InputExcel_Translations";
    public const string RegKey_ManualRegistrationPath = "ManualRegistrationPath";
    public const string RegKey_ManualUserGuidePath = "ManualUserGuidePath";
    public const string RegKey_TemplateExportImportPath = "TemplateExportImportPath";
    public const string RegKey_TemplateResultsPath = "TemplateResultsPath";
    public const string RegKey_RegistrationServiceURL = "RegistrationServiceURL";
    public const string RegKey_RegistrationServiceURLActivation = "RegistrationServiceURLActivation";
    public const string RegKey_RegistrationServiceURLTest = "RegistrationServiceURLTest";
    public const string RegKey_RegistrationServiceURLBroadcast = "RegistrationServiceURLBroadcast";
    public const string RegKey_LogLevel = "LogLevel";

    public const string RegKey_ConfigurationUpdate = "ConfigurationUpdate";
    public const string RegKey_DocsRegistrationGuideEng = "DocsRegistrationGuideEng";
    public const string RegKey_DocsRegistrationGuideIta = "DocsRegistrationGuideIta";
    public const string RegKey_DocsReleaseNotesEng = "DocsReleaseNotesEng";
    public const string RegKey_DocsReleaseNotesIta = "DocsReleaseNotesIta";
    public const string RegKey_DocsUsersManualEng = "DocsUsersManualEng";
    public const string RegKey_DocsUsersManualIta = "DocsUsersManualIta";
    public const string RegKey_ConfigStorageName = "ConfigStorageName";
    public const string RegKey_ConfigSasToken = "ConfigSasToken";


    /// <summary>
    /// Created on first access to Current and kept with its open keys. If the constructor throws,
    /// _Current stays null and the next access tries again.
    /// </summary>
    private static WindowsRegistry _Current = null;
    public static WindowsRegistry Current
    {
      get
      {
        if (_Current == null)
          _Current = new WindowsRegistry();

        return _Current;
      }
    }

    private const string RegistryFolderName = "Rome Plus";
    /// <summary>
    /// Opened with write access; every GetValue and SetValue goes here.
    /// </summary>
    private RegistryKey _CurrentUserFolder;
    /// <summary>
    /// Opened read-only and used only for default values.
    /// </summary>
    private RegistryKey _MachineFolder;

    private WindowsRegistry()
    {
      //********** getting registryFolder in local machine instance: settings folder created by installer ***********
      RegistryKey localMachine = Registry.LocalMachine;
      RegistryKey localMachine_Software = localMachine.OpenSubKey("SOFTWARE", false);
      if (localMachine_Software.GetSubKeyNames().Count(i => i == RegistryFolderName) > 0)
        _MachineFolder = localMachine_Software.OpenSubKey(RegistryFolderName, false);

      RegistryKey localMachine_Wow6432Node;
      if (_MachineFolder == null)
      {
        // On 64-bit Windows the local machine keys of 32-bit applications sit under WOW6432Node,
        // so that branch is searched second.
        localMachine_Wow6432Node = localMachine_Software.OpenSubKey("WOW6432Node", false);
        _MachineFolder = localMachine_Wow6432Node?.OpenSubKey(RegistryFolderName, false);
        // Only the WOW6432Node key is closed; the application folder opened from it stays open.
        localMachine_Wow6432Node?.Close();


        if (_MachineFolder == null)
        {
          Logging.LogError("ERROR: Windows Registry issue - Local Machine instance does not contain a Rome Plus folder.");
          throw new ApplicationException("Unexpected error in Rome Plus - WindowsRegistry class not created correctly.");
        }
      }
      localMachine_Software.Close();

      //********** getting registryFolder in current user instance: user settings folder ***********
      RegistryKey currentUser = Registry.CurrentUser;
      // Opened writable so the application folder can be created beneath it.
      RegistryKey currentUser_Software = currentUser.OpenSubKey("SOFTWARE", true);
      if (currentUser_Software.GetSubKeyNames().Count(i => i == RegistryFolderName) == 0)
        currentUser_Software.CreateSubKey(RegistryFolderName).Close();

      // CreateSubKey's returned key was closed, so the folder is opened again here with write
      // access.
      _CurrentUserFolder = currentUser_Software.OpenSubKey(RegistryFolderName, true);
      currentUser_Software.Close();

      // Needs both folders opened, so it runs last.
      PrepopulateUsersSettings();
    }

    /// <summary>
    /// Copies each Excel input setting from the machine folder only where the user has none and
    /// the machine folder has one. Existing user values are never overwritten.
    /// </summary>
    private void PrepopulateUsersSettings()
    {
      //********** setting initial values ***********
      foreach (string i in new string[] { RegKey_InputExcel_Alphas, RegKey_InputExcel_Exposures, RegKey_InputExcel_ExtraData, RegKey_InputExcel_IssInail, RegKey_InputExcel_SiteChars, RegKey_InputExcel_Thresholds, RegKey_InputExcel_Translations })
      {
        if (!IsValueExists(i))
        {
          string val = GetOriginalValue(i);
          if (val != null)
            SetValue(i, val);
        }
      }
    }
    /// <summary>
    /// Returns null when the machine folder lacks the value or holds a non-string value.
    /// </summary>
    public string GetOriginalValue(string name)
    {
      if (_MachineFolder.GetValueNames().Count(i => i == name) > 0)
        return _MachineFolder.GetValue(name) as string;
      else
        return null;
    }

    public bool IsValueExists(string name)
    {
      return _CurrentUserFolder.GetValueNames().Count(i => i == name) > 0;
    }


    public T GetValue<T>(string name)
    {
      // A missing value gives null, which casts to reference and nullable types but throws for
      // non-nullable value types. A stored value of another type throws InvalidCastException.
      return (T)_CurrentUserFolder.GetValue(name);
    }
    public void SetValue<T>(string name, T value)
    {
      // The registry value kind follows the runtime type of value: a string is stored as text, an
      // int as a 32-bit number.
      _CurrentUserFolder.SetValue(name, value);
    }

    public string GetValue(string name, bool decode)
    {
      string value = GetValue<string>(name);
      // Null values are returned without decryption; with decode false the stored text comes back
      // as it is.
      if (value != null && decode)
      {
        value = new Encryption().Decrypt(value);
      }
      return value;
    }
    public void SetValue(string name, string value, bool encode)
    {
      if (value != null && encode)
      {
        value = new Encryption().Encrypt(value);
      }
      // Calls the generic SetValue with the encrypted or plain string.
      SetValue(name, value);
    }
  }
}
