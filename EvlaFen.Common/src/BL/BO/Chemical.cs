/*
 * Describes a chemical by CAS, name, category, two optional decimal values and hazard flags, and
 * resolves the name and category it shows through optional resource texts for the current culture.
 * Two chemicals are equal by Name alone, while matching against a string is left to the chemical's
 * resource text. Clone copies every property into a new instance.
 */
using System;
using System.Collections.Generic;

namespace EvlaFen.Common.BL.BO
{
  public class Chemical : IEquatable<Chemical>, IEquatable<String>
  {
    public String CAS { get; set; }
    public String Name { get; set; }
    public String Category { get; set; }
    public Int32 CategoryIndex { get; set; }

    public Decimal? Rfc { get; set; }
    public Decimal? Iur { get; set; }

    public Boolean IsToxic { get; set; }
    public Boolean IsCancerogene { get; set; }
    public Boolean IsMutagene { get; set; }
    public Boolean IsBiodegradation { get; set; }

    internal ResourceText ChemicalResourceText { get; set; }
    internal ResourceText CategoryResourceText { get; set; }

    public Chemical Clone()
    {
      var res = new Chemical();
      res.CAS = CAS;
      res.Name = Name;
      res.Category = Category;
      res.CategoryIndex = CategoryIndex;
      res.Rfc = Rfc;
      res.Iur = Iur;
      res.IsToxic = IsToxic;
      res.IsCancerogene = IsCancerogene;
      res.IsMutagene = IsMutagene;
      res.IsBiodegradation = IsBiodegradation;
      res.ChemicalResourceText = ChemicalResourceText;
      res.CategoryResourceText = CategoryResourceText;
      return res;
    }
    /// <summary>
    /// Prefers the edited text for the current culture, then the original text; Name is used only
    /// when no resource text is set, never as a fallback for a missing translation.
    /// </summary>
    public String DisplayName { get {
        if (ChemicalResourceText != null)
        {
          return ChemicalResourceText.getEditedText(Texts.CurrentCulture) ?? ChemicalResourceText.getOriginalText(Texts.CurrentCulture);
        }
        else
          return Name;
      } }
    /// <summary>
    /// Same lookup as DisplayName, falling back to Category only when no category resource text is
    /// set.
    /// </summary>
    public String DisplayCategory { get {
        if (CategoryResourceText != null)
        {
          return CategoryResourceText.getEditedText(Texts.CurrentCulture) ?? CategoryResourceText.getOriginalText(Texts.CurrentCulture);
        }
        else
          return Category;
      } }

    public override int GetHashCode()
    {
      // Only Name is hashed, as Equals compares only Name. Name must not be null.
      return Name.GetHashCode();
    }
    public Boolean Equals(Chemical chemical)
    {
      return Name == chemical?.Name;
    }
    /// <summary>
    /// A string matches through the resource text, not through Name; with no resource text the
    /// result is false.
    /// </summary>
    public Boolean Equals(string chemicalName)
    {
      return ChemicalResourceText?.IsHasName(chemicalName) ?? false;
    }
    public override string ToString()
    {
      return DisplayName;
    }
  }
}
