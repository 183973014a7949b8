/*
 * Checks SimulationCalculator's Fori results against values recomputed by hand in each test.
 * NewSimulation fixes the location and the indoor, outdoor and off-site environments, and samples
 * are added with TestData.Sample. Run then picks one chemical's result row. Each expected value is
 * the air concentration times the exposed share of the time, divided by a per-chemical constant
 * for HI or multiplied by one and by 1000 for R. TestData.Near does the comparison.
 */
using EvlaFen.Common.BL.BO;
using EvlaFen.Fori.BL;
using System;
using System.Linq;
using Xunit;

namespace EvlaFen.Tests
{
  /// <summary>
  /// Fori on the shipped data: the air concentration from the flux (indoor Ab/(Vb*ER), outdoor
  /// Lwind/(Uwind*Dair), off-site times the ADF), then HI and R from the exposure parameters.
  /// </summary>
  public class ForiCalculationTests
  {
    /// <summary>
    /// Hours in a year, 8760; hours per day times days per year divided by it gives the fraction of
    /// the year exposed.
    /// </summary>
    const double Year = 365 * 24;

    static Simulation NewSimulation()
    {
      TestData.UseLanguage("en-US");
      var simulation = TestData.Load(Units.GetDefaultUnit());
      simulation.Location = LocationTypes.IndoorOutdoor;
      simulation.EnvironmentIndoor = EnvironmentTypes.Residential;
      simulation.EnvironmentOutdoor = EnvironmentTypes.Recreational;
      simulation.EnvironmentOutdoorOffsite = EnvironmentTypes.IndustrialCommercial;
      return simulation;
    }

    static SimulationResults.SimulationResultSectionDataItem Run(Simulation simulation, LocationTypes location, bool offsite, string chemical)
    {
      // Always a Risk run. Single throws when the chemical is missing from the results or listed
      // twice, which is why the absent Toluene below is checked with DoesNotContain instead.
      return new SimulationCalculator(simulation, location, ResultsTypes.Risk, offsite).Run().GenericResults.ResultsItems.Single(i => i.ChemicalName == chemical);
    }

    [Fact]
    public void ResidentialIndoorRiskFollowsTheExposureParameters()
    {
      var simulation = NewSimulation();
      simulation.AddSelectedChemical(TestData.Sample(simulation, "Benzene", 0.0000002m));
      simulation.AddSelectedChemical(TestData.Sample(simulation, "Tricloroetilene", 0.0000002m));
      simulation.AddSelectedChemical(TestData.Sample(simulation, "Toluene", 0.01m, outdoor: false));

      // 170 × 0.00014 = 0.0238 in the denominator gives about 5.88e-4 for the 2e-7 flux.
      double air = 2e-7 * 70 / (170 * 0.00014);
      var benzene = Run(simulation, LocationTypes.Indoor, false, "Benzene");
      TestData.Near(air, benzene.ResidentialRecreationalRisk.CAria);
      // Baby and senior weigh the most: 20 h/d, 350 d/y over their own duration.
      TestData.Near(air * 20 * 350 / Year / 0.03, benzene.ResidentialRecreationalRisk.HiFinal);
      Assert.True(benzene.ResidentialRecreationalRisk.IsHiAcceptable);
      // Hours over the four age rows: 7000 + 7000 + 134400 + 28000 = 176400. Over 70 years of 8760
      // h that is about 0.288 of a lifetime, so R ≈ 5.88e-4 × 0.288 × 7.8e-3 ≈ 1.32e-6, which the
      // next assert finds not acceptable.
      double exposure = 20 * 1 * 350 + 20 * 1 * 350 + 16 * 24 * 350 + 20 * 4 * 350;
      TestData.Near(air * exposure / (70 * Year) * 7.8e-6 * 1000, benzene.ResidentialRecreationalRisk.R);
      Assert.False(benzene.ResidentialRecreationalRisk.IsRAcceptable);

      // The mutagenic carcinogen takes its own ADAF row (10, 10, 3, 1).
      var trichloroethylene = Run(simulation, LocationTypes.Indoor, false, "Trichloroethylene");
      // 571200 weighted hours, about 3.24 times the unweighted 176400.
      double adafExposure = 20 * 1 * 350 * 10 + 20 * 1 * 350 * 10 + 16 * 24 * 350 * 3 + 20 * 4 * 350;
      TestData.Near(air * adafExposure / (70 * Year) * 4.1e-6 * 1000, trichloroethylene.ResidentialRecreationalRisk.R);

      // Toxic only: no R; a high flux is not acceptable.
      var toluene = Run(simulation, LocationTypes.Indoor, false, "Toluene");
      Assert.Null(toluene.ResidentialRecreationalRisk.R);
      Assert.False(toluene.ResidentialRecreationalRisk.IsHiAcceptable);
      Assert.Equal(Texts.Get("AcceptableTypes.NotAcceptable"), toluene.ResidentialRecreationalRisk.IsHiAcceptableText);
      // Toluene was added with outdoor: false, so the outdoor run has no row for it at all.
      Assert.DoesNotContain(new SimulationCalculator(simulation, LocationTypes.Outdoor, ResultsTypes.Risk, false).Run().GenericResults.ResultsItems, i => i.ChemicalName == "Toluene");
    }

    [Fact]
    public void RecreationalOutdoorOnsiteRisk()
    {
      var simulation = NewSimulation();
      simulation.AddSelectedChemical(TestData.Sample(simulation, "Benzene", 0.00000002m));
      var benzene = Run(simulation, LocationTypes.Outdoor, false, "Benzene");
      // 2e-8 × 45 / 4.5 = 2e-7.
      double air = 2e-8 * 45 / (2.25 * 2);
      TestData.Near(air, benzene.ResidentialRecreationalRisk.CAria);
      TestData.Near(air * 3 * 52 / Year / 0.03, benzene.ResidentialRecreationalRisk.HiFinal);
      // 3 × 52 × 30 = 4680 hours over 613200 gives R near 1.2e-11, well within acceptance.
      TestData.Near(air * (3 * 52 * (1 + 1 + 24 + 4)) / (70 * Year) * 7.8e-6 * 1000, benzene.ResidentialRecreationalRisk.R);
      Assert.True(benzene.ResidentialRecreationalRisk.IsRAcceptable);
    }

    [Fact]
    public void IndustrialOffsiteRiskWithTheAdfAndCriticalLevels()
    {
      var simulation = NewSimulation();
      simulation.AddSelectedChemical(TestData.Sample(simulation, "Toluene", 6.5m));
      simulation.AddSelectedChemical(TestData.Sample(simulation, "Benzene", 0.0000002m));
      var toluene = Run(simulation, LocationTypes.Outdoor, true, "Toluene");

      // ADF at 100 m, rural class D: sigma-y and sigma-z of the plume over open country.
      double x = 100, adf = TestData.Adf(x * 0.08 / Math.Sqrt(1 + x * 0.0001), x * 0.06 / Math.Sqrt(1 + x * 0.0015));
      // The on-site outdoor concentration scaled by the dispersion factor.
      double air = 6.5 * 45 / (2.25 * 2) * adf;
      TestData.Near(air, toluene.IndustrialRisk.CAria);
      // The 25 in the numerator and denominator cancel. The intense and sedentary figures differ
      // only by 7 against 0.5, so the intense HI is 14 times the sedentary one.
      TestData.Near(air * 7 * 250 * 25 / (25 * Year) / 5, toluene.IndustrialRisk.HiIntense);
      TestData.Near(air * 0.5 * 250 * 25 / (25 * Year) / 5, toluene.IndustrialRisk.HiSedentary);
      // Outdoor, the mainly outdoor activity is the critical one.
      Assert.True(toluene.IndustrialRisk.IsHiIntenseCritical);
      Assert.False(toluene.IndustrialRisk.IsHiSedentaryCritical);
      Assert.False(toluene.IndustrialRisk.IsHiAcceptable);
      Assert.Equal("Mainly outdoor activity", toluene.IndustrialRisk.HiCriticals);
      Assert.Equal("Intense", toluene.IndustrialRisk.HiCriticalsShort);

      var benzene = Run(simulation, LocationTypes.Outdoor, true, "Benzene");
      Assert.True(benzene.IndustrialRisk.RIntense > benzene.IndustrialRisk.RSedentary);
      // RCriticals is empty exactly when R is acceptable, whichever way the result goes.
      Assert.Equal(benzene.IndustrialRisk.IsRAcceptable, benzene.IndustrialRisk.RCriticals == "");

      // Class F at 1000 m: the narrowest rural plume.
      TestData.OffsiteSite(simulation, "F", 1000);
      // TestData.OffsiteSite has just set class F at 1000 m for this run; unlike class D, the
      // vertical spread here divides by 1 + 0.0003x without a square root.
      x = 1000;
      TestData.Near(6.5 * 45 / (2.25 * 2) * TestData.Adf(x * 0.04 / Math.Sqrt(1 + x * 0.0001), x * 0.016 / (1 + x * 0.0003)), Run(simulation, LocationTypes.Outdoor, true, "Toluene").IndustrialRisk.CAria);
    }

    [Fact]
    public void IndustrialIndoorRisk()
    {
      var simulation = NewSimulation();
      simulation.EnvironmentIndoor = EnvironmentTypes.IndustrialCommercial;
      simulation.AddSelectedChemical(TestData.Sample(simulation, "Toluene", 0.15m));
      var toluene = Run(simulation, LocationTypes.Indoor, false, "Toluene");
      // 105 / 1.743 ≈ 60.2, so HiSedentary ≈ 60.2 × 2000 / 8760 / 5 ≈ 2.75.
      double air = 0.15 * 700 / (2100 * 0.00083);
      TestData.Near(air * 8 * 250 / Year / 5, toluene.IndustrialRisk.HiSedentary);
      Assert.True(toluene.IndustrialRisk.IsHiSedentaryCritical);
      Assert.True(toluene.IndustrialRisk.IsHiAverageCritical);
      Assert.False(toluene.IndustrialRisk.IsHiIntenseCritical);
      Assert.Equal("Sedentary, Average", toluene.IndustrialRisk.HiCriticalsShort);
      // For this indoor industrial setup an AcceptableC run returns no results object.
      Assert.Null(new SimulationCalculator(simulation, LocationTypes.Indoor, ResultsTypes.AcceptableC, false).Run());
    }
  }
}
