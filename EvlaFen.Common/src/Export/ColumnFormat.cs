/*
 * Describes one export column and reads its cell value from a result item by walking a
 * dot-separated property path with reflection. GetValue resolves each path segment in turn and
 * turns any exception or null along the way into null. It then unwraps nullable decimals and
 * bools, and for decimals applies MultiplyFactor and then DisplayFormat. GetIsError reuses the
 * same path walk on ErrorCondition, which names a bool property, optionally prefixed with "!".
 * Callers pass a Type by ref that is filled on first use and reused for the first path step of
 * later items.
 */
using static EvlaFen.Common.BL.BO.SimulationResults;
using System;

namespace EvlaFen.Common.Export
{
  public class ColumnFormat
  {

    public string HeaderText { get; set; }
    public string HeaderTextMultiline { get; set; }
    public int Width { get; set; }
    public string MemberName { get; set; }
    public decimal? MultiplyFactor { get; set; }
    public string DisplayFormat { get; set; }
    public string ErrorCondition { get; set; }
    public bool IsHideIfBlank { get; set; }

    /// <summary>
    /// With ErrorCondition "!IsValid", isNegation is true and the property read is "IsValid", so
    /// the result is true only for a bool false. A null or non-bool value gives false either way.
    /// Replace drops every "!", not only the leading one.
    /// </summary>
    public bool GetIsError(SimulationResultSectionDataItem item, ref Type type)
    {
      if (string.IsNullOrWhiteSpace(ErrorCondition))
        return false;
      else
      {
        bool isNegation = ErrorCondition.StartsWith("!");
        string property = ErrorCondition.Replace("!", "");
        object data = GetValue(item, ref type, property);
        if (isNegation)
          return data != null && data is bool && !(bool)data;
        else
          return data != null && data is bool && (bool)data;
      }
    }

    public object GetValue(SimulationResultSectionDataItem item, ref Type type)
    {
      return GetValue(item, ref type, null);
    }
    public object GetValue(SimulationResultSectionDataItem item, ref Type type, string memberName)
    {
      if (type == null)
      {
        type = item.GetType();
      }

      // A member name such as "A.B" gives two steps, reading B from the value of A; a name without
      // dots gives one step.
      string[] propertiesArray = (memberName != null ? memberName : MemberName).Split('.');
      object objectValue = item;
      for (int i = 0; i < propertiesArray.Length; i++)
      {
        if (objectValue != null)
          try
          {
            // Only the first step uses the supplied type, which a null from the caller has made
            // the item's own type.
            Type useType = i == 0 ? type : objectValue.GetType();
            // A missing property makes GetProperty return null and the next call throw, which the
            // catch turns into null. Once objectValue is null, the remaining steps are skipped.
            objectValue = useType.GetProperty(propertiesArray[i]).GetValue(objectValue);
          }
          catch
          {
            objectValue = null;
          }
      }

      if (objectValue == null)
        return null;
      else
      {
        if (objectValue is decimal?)
        {
          decimal? v = (decimal?)objectValue;
          if (v.HasValue)
            objectValue = v.Value;
          else
            objectValue = null;
        }
        if (objectValue is bool?)
        {
          bool? v = (bool?)objectValue;
          if (v.HasValue)
            objectValue = v.Value;
          else
            objectValue = null;
        }

        if (objectValue != null)
        {
          if (objectValue is decimal)
          {
            if (MultiplyFactor.HasValue)
            {
              // The factor is applied before formatting, so 0.25 with factor 100 and format "0.00"
              // gives "25.00". A formatted decimal comes back as a string, not a decimal.
              objectValue = (decimal)objectValue * MultiplyFactor.Value;
            }
            if (!string.IsNullOrWhiteSpace(DisplayFormat))
            {
              objectValue = ((decimal)objectValue).ToString(DisplayFormat);
            }
          }
        }

        return objectValue;
      }
    }
  }
}
