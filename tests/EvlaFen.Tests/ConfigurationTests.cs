/*
 * Loads the configuration from the local table emulator with the same token the setup program
 * writes. It then checks that the service address, the documents and the update date reach the
 * registry and Configuration.Current. The emulator must be running for this test.
 */
using EvlaFen.Common;
using Xunit;

namespace EvlaFen.Tests
{
  /// <summary>
  /// The configuration table of the emulator that stubs/start runs, read with the setup's token.
  /// </summary>
  public class ConfigurationTests
  {
    public const string SasToken = "sv=2018-03-28&ss=t&srt=sco&sp=rl&se=2099-12-31T00:00:00Z&sig=kcROIDFadwuV4jGJK0qOw10swCkyBw%2FcJnuSEZ%2BH7JM%3D";

    [Fact]
    public void ConfigurationIsLoadedIntoTheRegistry()
    {
      TestRegistry.Ensure();
      // The account name is the emulator's, so the load goes to the local table service.
      Configuration.Current.LoadConfigurationFromAzure("devstoreaccount1", SasToken);
      Assert.Equal("http://127.0.0.1:8089", WindowsRegistry.Current.GetValue<string>("RegistrationServiceURL"));
      Assert.Equal("/api/test", Configuration.Current.AzureServiceUrlTest);
      Assert.EndsWith("UserManual.html", WindowsRegistry.Current.GetValue<string>("DocsUsersManualEng"));
      // ConfigurationUpdate is stored as today's date in yyyy/MM/dd form.
      Assert.Equal(System.DateTime.Now.ToString("yyyy/MM/dd"), WindowsRegistry.Current.GetValue<string>("ConfigurationUpdate"));
    }
  }
}
