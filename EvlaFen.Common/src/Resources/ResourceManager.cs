/*
 * Finds an embedded resource in the assembly containing this class by exact name and returns its
 * stream, or null when no name matches. The assembly is looked up once and then cached in a static
 * field.
 */
namespace EvlaFen.Common.Resources
{
  public static class ResourceManager
  {
    private static System.Reflection.Assembly _Assembly;
    private static System.Reflection.Assembly GetAssembly()
    {
      if (_Assembly == null)
      {
        _Assembly = System.Reflection.Assembly.GetExecutingAssembly();
      }
      return _Assembly;
    }
    public static System.IO.Stream GetResource(string resourceName)
    {
      foreach (string name in GetAssembly().GetManifestResourceNames())
      {
        if (name == resourceName)
        {
          return GetAssembly().GetManifestResourceStream(name);
        }
      }
      return null;
    }
  }
}
