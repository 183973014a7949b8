namespace EvlaFen.Common.Export
{
  /// <summary>
  /// The sample place and date the results are limited to. A blank field is no filter.
  /// </summary>
  public class FilterData
  {
    public string SamplePlace { get; set; }
    public string SampleDate { get; set; }
  }
}
