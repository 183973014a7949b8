/*
 * Exposes one lazily created shared instance holding the application's version code and number.
 * Both values are set in the getter on first access.
 */
using System;

namespace EvlaFen.Common
{
  public class Version
  {
    private static Version _Version = null;
    public static Version Current
    {
      get
      {
        if (_Version == null)
        {
          _Version = new Version();
          _Version.Code = 5;
          _Version.Number = "1.1";
        }
        return _Version;
      }
    }

    public int Code { get; set; }
    public string Number { get; set; }
  }
}
