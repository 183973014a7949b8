using EvlaFen.Common.BL.BO;
using System;
using System.Globalization;

namespace EvlaFen.Common
{
  public static class Extensions
  {
    /// <summary>
    /// A number, or a text holding one in the current culture, as a decimal; null for anything
    /// else. Never throws.
    /// </summary>
    public static decimal? CastToDecimal(this object value)
    {
      try
      {
        if (value is string)
          return (value as string).ParseDecimal();
        if (value is double || value is float || value is decimal || value is int || value is long || value is short || value is byte)
          return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
      }
      catch { }
      return null;
    }

    /// <summary>
    /// Parses in the current culture, exponents allowed and no group separators; null when the
    /// text is null, blank or not a number.
    /// </summary>
    public static decimal? ParseDecimal(this string text)
    {
      decimal value;
      if (string.IsNullOrWhiteSpace(text) || !decimal.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
        return null;
      return value;
    }

    /// <summary>
    /// The value in scientific notation with the given decimals, as a text that ParseDecimal reads
    /// back. Fluxes and concentrations are small numbers, so the decimals are those of the
    /// mantissa: 0.0000000123456789 with 5 gives 1.23457E-008.
    /// </summary>
    public static string RoundAndFormat(decimal value, int digits)
    {
      return value.ToString("E" + digits, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Rounds to three significant digits, the precision the results show (0.00E+0). A value that
    /// shows as 1 compares equal to 1, and values near 1e-6 keep their third digit.
    /// </summary>
    public static decimal RoundValue(this decimal value)
    {
      if (value == 0)
        return 0;
      int decimals = 2 - (int)Math.Floor(Math.Log10((double)Math.Abs(value)));
      if (decimals > 28)
        decimals = 28;
      if (decimals >= 0)
        return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
      decimal factor = (decimal)Math.Pow(10, -decimals);
      return Math.Round(value / factor, MidpointRounding.AwayFromZero) * factor;
    }

    public static string GetEnumText(this DepthTypes value) { return EnumString.GetEnumText(value); }
    public static string GetEnumText(this SoilLithologyTypes value) { return EnumString.GetEnumText(value); }
    public static string GetEnumText(this SiteCharacteristicTypes value) { return EnumString.GetEnumText(value); }
    public static string GetEnumText(this EnvironmentTypes value) { return EnumString.GetEnumText(value); }
    public static string GetEnumText(this LocationTypes value) { return EnumString.GetEnumText(value); }
    public static string GetEnumText(this ResultsSectionTypes value) { return EnumString.GetEnumText(value); }
  }
}
