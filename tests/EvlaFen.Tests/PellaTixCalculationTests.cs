using EvlaFen.Common.BL.BO;
using EvlaFen.PellaTix.BL;
using System;
using System.Linq;
using Xunit;

namespace EvlaFen.Tests
{
  /// <summary>
  /// PellaTix on the shipped data: the indoor air is the soil gas concentration times the alpha of
  /// each section, and the acceptable concentration is the one that gives HI 1 or R 1e-6.
  /// </summary>
  public class PellaTixCalculationTests
  {
    const double Year = 365 * 24;

    static Simulation NewSimulation()
    {
      TestData.UseLanguage("en-US");
      var simulation = TestData.Load(Units.GetDefaultUnit());
      simulation.Location = LocationTypes.Indoor;
      simulation.EnvironmentIndoor = EnvironmentTypes.Residential;
      // Toluene under the slab on coarse soil, below its threshold; benzene in fine soil at less
      // than 2.5 m, over its threshold; both biodegradable.
      var toluene = TestData.Sample(simulation, "Toluene", 100m, outdoor: false);
      toluene.IsSubslab = true;
      toluene.SoilLithology = SoilLithologyTypes.Coarse;
      toluene.IsBiodegradazione = true;
      var benzene = TestData.Sample(simulation, "Benzene", 0.05m, outdoor: false);
      benzene.Depth = DepthTypes.LessThan2_5;
      benzene.SoilLithology = SoilLithologyTypes.Fine;
      benzene.IsBiodegradazione = true;
      simulation.AddSelectedChemical(toluene);
      simulation.AddSelectedChemical(benzene);
      simulation.GetSelectedChemicals().ForEach(c => Thresholds.RefreshThresholds(c, simulation));
      return simulation;
    }

    [Fact]
    public void ThresholdsAreRefreshedForTheEnvironment()
    {
      var simulation = NewSimulation();
      var benzene = simulation.GetSelectedChemicals().Single(c => c.Chemical.Name == "Benzene");
      Assert.Equal(0.01m, benzene.ThresholdValueIndoor);
      Assert.True(benzene.IsOverThresholdIndoor);
      Assert.Null(benzene.ThresholdValueOutdoor);
      Assert.False(simulation.GetSelectedChemicals().Single(c => c.Chemical.Name == "Toluene").IsOverThresholdIndoor);

      simulation.EnvironmentIndoor = EnvironmentTypes.IndustrialCommercial;
      Thresholds.RefreshThresholds(benzene, simulation);
      Assert.Equal(0.05m, benzene.ThresholdValueIndoor);
    }

    [Fact]
    public void RiskOfEachSection()
    {
      var results = new SimulationCalculator(NewSimulation(), LocationTypes.Indoor, ResultsTypes.Risk, false).Run();
      // Section, chemical, alpha: subslab by lithology (coarse, subslab), depth, lithology (fine,
      // soil), biodegradation by depth in soil and under the slab.
      var expected = new[]
      {
        new { Section = ResultsSectionTypes.Subslab, Chemical = "Toluene", Alpha = 0.03 },
        new { Section = ResultsSectionTypes.DepthRelated, Chemical = "Benzene", Alpha = 0.01 },
        new { Section = ResultsSectionTypes.LithologyRelated, Chemical = "Benzene", Alpha = 0.001 },
        new { Section = ResultsSectionTypes.BiodegradationSoil, Chemical = "Benzene", Alpha = 0.0005 },
        new { Section = ResultsSectionTypes.BiodegradationSubslab, Chemical = "Toluene", Alpha = 0.001 },
      };
      foreach (var e in expected)
      {
        var item = results.GetResultsSection(e.Section).ResultsItems.Single();
        Assert.Equal(e.Chemical, item.ChemicalName);
        TestData.Near(e.Alpha, item.ResidentialRecreationalRisk.Alpha);
        double csg = e.Chemical == "Toluene" ? 100 : 0.05, rfc = e.Chemical == "Toluene" ? 5 : 0.03;
        TestData.Near(csg * e.Alpha * 20 * 350 / Year / rfc, item.ResidentialRecreationalRisk.HiFinal);
      }
      var subslab = results.GetResultsSection(ResultsSectionTypes.Subslab).ResultsItems.Single();
      Assert.False(subslab.IsOverThreshold);
      Assert.Null(subslab.ResidentialRecreationalRisk.R);
      var depth = results.GetResultsSection(ResultsSectionTypes.DepthRelated).ResultsItems.Single();
      TestData.Near(0.05 * 0.01 * (20 * 350 * (1 + 1 + 4) + 16 * 350 * 24) / (70 * Year) * 7.8e-6 * 1000, depth.ResidentialRecreationalRisk.R);
      Assert.False(depth.ResidentialRecreationalRisk.IsRAcceptable);
    }

    [Fact]
    public void AcceptableConcentrationOfEachSection()
    {
      var simulation = NewSimulation();
      var results = new SimulationCalculator(simulation, LocationTypes.Indoor, ResultsTypes.AcceptableC, false).Run();
      var subslab = results.GetResultsSection(ResultsSectionTypes.Subslab).ResultsItems.Single();
      // Toxic only: the concentration whose HI is 1.
      TestData.Near(5 / (0.03 * 20 * 350 / Year), subslab.ResidentialRecreationalAcceptableC.CFinal);
      Assert.False(subslab.ResidentialRecreationalAcceptableC.AcceptableExceeded);
      // Benzene: the lower of the HI and the R limits, here R.
      var depth = results.GetResultsSection(ResultsSectionTypes.DepthRelated).ResultsItems.Single();
      TestData.Near(1e-6 / (0.01 * (20 * 350 * (1 + 1 + 4) + 16 * 350 * 24) / (70 * Year) * 7.8e-6 * 1000), depth.ResidentialRecreationalAcceptableC.CFinal);
      Assert.True(depth.ResidentialRecreationalAcceptableC.AcceptableExceeded);

      // A sample measured at zero keeps its limit; the industrial run below is at zero too.
      simulation.GetSelectedChemicals().ForEach(c => c.SoilGasConcentration = 0);
      subslab = new SimulationCalculator(simulation, LocationTypes.Indoor, ResultsTypes.AcceptableC, false).Run().GetResultsSection(ResultsSectionTypes.Subslab).ResultsItems.Single();
      TestData.Near(5 / (0.03 * 20 * 350 / Year), subslab.ResidentialRecreationalAcceptableC.CFinal);
      Assert.False(subslab.ResidentialRecreationalAcceptableC.AcceptableExceeded);

      simulation.EnvironmentIndoor = EnvironmentTypes.IndustrialCommercial;
      simulation.GetSelectedChemicals().ForEach(c => Thresholds.RefreshThresholds(c, simulation));
      var industrial = new SimulationCalculator(simulation, LocationTypes.Indoor, ResultsTypes.AcceptableC, false).Run();
      var biodegradation = industrial.GetResultsSection(ResultsSectionTypes.BiodegradationSoil).ResultsItems.Single();
      Assert.True(biodegradation.IndustrialAcceptableC.CSedentary < biodegradation.IndustrialAcceptableC.CIntense);
    }

    /// <summary>
    /// Off site, the air is diluted by the ADF of the plume over open country, here in class F at
    /// 1000 m.
    /// </summary>
    [Fact]
    public void OffsiteRiskIsDilutedByTheRuralAdf()
    {
      var simulation = NewSimulation();
      simulation.Location = LocationTypes.Outdoor;
      simulation.EnvironmentOutdoor = simulation.EnvironmentOutdoorOffsite = EnvironmentTypes.Residential;
      simulation.GetSelectedChemicals().ForEach(c => { c.IsOutdoor = true; Thresholds.RefreshThresholds(c, simulation); });
      TestData.OffsiteSite(simulation, "F", 1000);
      var onsite = new SimulationCalculator(simulation, LocationTypes.Outdoor, ResultsTypes.Risk, false).Run().GetResultsSection(ResultsSectionTypes.Subslab).ResultsItems.Single();
      var offsite = new SimulationCalculator(simulation, LocationTypes.Outdoor, ResultsTypes.Risk, true).Run().GetResultsSection(ResultsSectionTypes.Subslab).ResultsItems.Single();
      double x = 1000, adf = TestData.Adf(x * 0.04 / Math.Sqrt(1 + x * 0.0001), x * 0.016 / (1 + x * 0.0003));
      TestData.Near(adf * (double)onsite.ResidentialRecreationalRisk.HiFinal, offsite.ResidentialRecreationalRisk.HiFinal);
    }
  }
}
