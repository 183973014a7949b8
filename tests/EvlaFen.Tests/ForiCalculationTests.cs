using EvlaFen.Common.BL.BO;
using EvlaFen.Fori.BL;
using System.Linq;
using Xunit;

namespace EvlaFen.Tests
{
  public class ForiCalculationTests
  {
    [Fact]
    public void ResidentialIndoorRisk()
    {
      TestData.UseLanguage("en-US");
      var simulation = TestData.Load(Units.GetDefaultUnit());
      simulation.Location = LocationTypes.IndoorOutdoor;
      simulation.EnvironmentIndoor = EnvironmentTypes.Residential;
      simulation.AddSelectedChemical(TestData.Sample(simulation, "Benzene", 0.000000012345678m));
      var results = new SimulationCalculator(simulation, LocationTypes.Indoor, ResultsTypes.Risk, false).Run();
      var item = results.GenericResults.ResultsItems.Single();
      Assert.True(item.ResidentialRecreationalRisk.R > 0);
      System.Console.WriteLine("{0} {1} {2} {3}", item.SoilGasConcentration, item.ResidentialRecreationalRisk.CAria, item.ResidentialRecreationalRisk.HiFinal, item.ResidentialRecreationalRisk.R);
    }
  }
}
