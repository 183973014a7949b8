using EvlaFen.Common.BL.BO;

namespace EvlaFen.Common
{
  /// <summary>
  /// The language of the texts: the one stored in the user registry, Italian when none is stored.
  /// </summary>
  public static class Languages
  {
    /// <summary>
    /// Applies the stored language. Called before any caption is read.
    /// </summary>
    public static void SetUpPredefinedLanguage()
    {
      string culture = null;
      if (WindowsRegistry.Current.IsValueExists(WindowsRegistry.RegKey_SelectedLanguage))
        culture = WindowsRegistry.Current.GetValue<string>(WindowsRegistry.RegKey_SelectedLanguage);
      if (culture != Texts.Culture_English)
        culture = Texts.Culture_Italian;
      Texts.SetResourcesCulture(culture);
      EnumString.LoadEnumTexts();
    }

    /// <summary>
    /// Switches the texts to the culture (it-IT or en-US), stores it for the next start and
    /// reloads the enum labels, which are cached in the language active at their first use.
    /// </summary>
    public static void SetLanguage(string culture)
    {
      Texts.SetResourcesCulture(culture);
      WindowsRegistry.Current.SetValue<string>(WindowsRegistry.RegKey_SelectedLanguage, culture);
      EnumString.LoadEnumTexts();
    }
  }
}
