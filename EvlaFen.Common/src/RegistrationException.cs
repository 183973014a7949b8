using System;

namespace EvlaFen.Common
{
  /// <summary>
  /// A failed call to the registration service, with its url.
  /// </summary>
  public class RegistrationException : Exception
  {
    public RegistrationException(string url, string message) : base(message) { Url = url; }

    public RegistrationException(string url, string message, Exception innerException) : base(message, innerException) { Url = url; }

    public string Url { get; private set; }
  }
}
