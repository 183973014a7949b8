/*
 * Holds the ordered columns of one export layout; Excel writes them in array order.
 */
namespace EvlaFen.Common.Export
{
  public class Format
  {
    public ColumnFormat[] Columns { get; set; }
  }
}
