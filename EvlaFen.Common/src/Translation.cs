/*
 * Carries a resource key with its default text and an optional Italian text, which ResourceText
 * matches on Key and reads. Clone copies the three strings into a new instance, and ToString shows
 * the key.
 */
namespace EvlaFen.Common
{
  public class Translation
  {
    public Translation(string key, string defaultText)
    {
      this.Key = key;
      this.DefaultText = defaultText;
    }

    public Translation(string key, string defaultText, string italianText) : this(key, defaultText)
    {
      this.ItalianText = italianText;
    }

    public string Key { get; set; }
    public string DefaultText { get; set; }
    public string ItalianText { get; set; }

    public Translation Clone()
    {
      return new Translation(this.Key, this.DefaultText, this.ItalianText);
    }

    public override string ToString()
    {
      return Key;
    }
  }
}
