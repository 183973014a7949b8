using System;

namespace EvlaFen.Common
{
  /// <summary>
  /// A message already translated, shown to the user as it is.
  /// </summary>
  public class UserMessageException : Exception
  {
    public UserMessageException(string message) : base(message) { }
  }
}
