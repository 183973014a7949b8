namespace EvlaFen.Resources
{
  /// <summary>
  /// Anchor of Texts.resx (English) and Texts.it-IT.resx (Italian), read by EvlaFen.Texts.
  /// </summary>
  internal class Texts
  {
  }
}
