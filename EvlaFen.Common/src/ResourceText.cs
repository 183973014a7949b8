/*
 * Holds the original and normalised texts of one resource key, looked up by culture. The
 * constructor normalises the key with Edit and takes the first translation whose normalised key
 * matches. With a match it stores the default and Italian texts under "" and "it-IT"; otherwise it
 * stores the key itself under "". Lookups for other cultures fall back to the "" entry, and
 * IsHasName compares a name against every stored text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace EvlaFen.Common
{
  public class ResourceText
  {
    public string ResourceKey { get; private set; }
    private Dictionary<string, string> LocalizedOriginalTexts { get; set; }
    private Dictionary<string, string> LocalizedEditedTexts { get; set; }

    private static Regex _RxEditSpaces = new Regex("  +", RegexOptions.Compiled);
    private static Regex _RxEditParenthesis = new Regex(@"\[[^\]]*\]", RegexOptions.Compiled);
    /// <summary>
    /// Drops every bracketed segment, then collapses runs of two or more spaces into one, then
    /// trims. Example: "Benzene [C6H6]" gives "Benzene", "Acido [x] acetico" "Acido acetico".
    /// </summary>
    private string Edit(string text)
    {
      text = _RxEditParenthesis.Replace(text, "");
      text = _RxEditSpaces.Replace(text, " ");
      return text.TrimStart().TrimEnd();
    }

    public ResourceText(string resourceName, Translation[] translations)
    {
      LocalizedOriginalTexts = new Dictionary<string, string>();
      LocalizedEditedTexts = new Dictionary<string, string>();
      ResourceKey = resourceName;
      string editedResourceKey = Edit(ResourceKey);
      // Both sides are normalised, so the key "Benzene [C6H6]" matches a translation keyed
      // "Benzene". A null translations array means no match.
      var translation = translations != null ? translations.FirstOrDefault(t => Edit(t.Key) == editedResourceKey) : null;
      if (translation == null)
      {
        LocalizedOriginalTexts.Add("", resourceName);
        LocalizedEditedTexts.Add("", editedResourceKey);
      }
      else
      {
        var editedDefaultText = Edit(translation.DefaultText);
        var editedItalianText = Edit(translation.ItalianText);
        LocalizedOriginalTexts.Add("", translation.DefaultText);
        LocalizedOriginalTexts.Add("it-IT", translation.ItalianText);
        LocalizedEditedTexts.Add("", editedDefaultText);
        LocalizedEditedTexts.Add("it-IT", editedItalianText);
      }
    }

    public string getOriginalText(string culture)
    {
      // An unlisted culture such as "fr-FR" falls back to the "" entry, which every instance has.
      return LocalizedOriginalTexts.ContainsKey(culture) ? LocalizedOriginalTexts[culture] : LocalizedOriginalTexts[""];
    }

    public string getEditedText(string culture)
    {
      return LocalizedEditedTexts.ContainsKey(culture) ? LocalizedEditedTexts[culture] : LocalizedEditedTexts[""];
    }

    /// <summary>
    /// Trims both sides and checks the edited and original texts of all stored cultures. A match in
    /// any one of them is enough.
    /// </summary>
    public bool IsHasName(string chemicalName)
    {
      return
        LocalizedEditedTexts.Count(c => c.Value?.Trim() == chemicalName?.Trim()) > 0
        ||
        LocalizedOriginalTexts.Count(c => c.Value?.Trim() == chemicalName?.Trim()) > 0
        ;
    }
  }
}
