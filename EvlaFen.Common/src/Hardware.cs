using System.Linq;
using System.Net.NetworkInformation;

namespace EvlaFen.Common
{
  public static class Hardware
  {
    /// <summary>
    /// The address of an operational network interface other than loopback, or null when there is
    /// none or it cannot be read.
    /// </summary>
    public static string GetMACAddress()
    {
      try
      {
        return NetworkInterface.GetAllNetworkInterfaces()
          .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
          .Select(n => n.GetPhysicalAddress().ToString())
          .FirstOrDefault(a => !string.IsNullOrEmpty(a));
      }
      catch
      {
        return null;
      }
    }
  }
}
