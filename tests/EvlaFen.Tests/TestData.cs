using EvlaFen.Common;
using EvlaFen.Common.BL.BO;
using EvlaFen.Common.BL.BO.Units;
using System;
using System.IO;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// The simulation's master data, the texts' language and the registry are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("EvlaFen.Tests.EmailFirst", "EvlaFen.Tests")]

namespace EvlaFen.Tests
{
  /// <summary>
  /// Once Mono's System.Web is loaded (the activation encodes its request with HttpUtility), the
  /// tests' AppDomain reads its settings from a web configuration instead of the test's config.
  /// The e-mail test reads them, so it runs first.
  /// </summary>
  public class EmailFirst : ITestCollectionOrderer
  {
    public System.Collections.Generic.IEnumerable<ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<ITestCollection> testCollections)
    {
      return System.Linq.Enumerable.OrderBy(testCollections, c => c.DisplayName.Contains("EmailTests") ? 0 : 1);
    }
  }

  /// <summary>
  /// The shipped reference workbooks, loaded as the program loads them.
  /// </summary>
  static class TestData
  {
    public static string Workbook(string name)
    {
      // The registry names the ISS-INAIL workbook IssInail and the others as their files.
      return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name + ".xlsx");
    }

    public static Simulation Load(Unit defaultUnit)
    {
      using (new CultureHandler("en-US"))
      {
        Simulation.MasterDefaultUnit = defaultUnit;
        var simulation = new Simulation();
        simulation.LoadTranslations(ExcelReader.LoadTranslations(Workbook("Translations")));
        var chemicals = ExcelReader.LoadChemicalsDb(Workbook("IssInail"));
        ExcelReader.LoadChemicalsExtraDb(Workbook("ExtraData"), chemicals);
        simulation.LoadChemicals(chemicals);
        simulation.LoadExposureParameters(ExcelReader.LoadExposureParametersDb(Workbook("Exposures")));
        simulation.LoadSiteCharacteristics(ExcelReader.LoadSiteCharacteristicsValuesDb(Workbook("SiteChars")));
        simulation.LoadAlpha(ExcelReader.LoadAlphaDb(Workbook("Alphas")));
        simulation.LoadThresholdValues(ExcelReader.LoadThresholdValuesDb(Workbook("Thresholds")));
        simulation.SaveDefaultData();
        simulation.ResetSimulation();
        return simulation;
      }
    }

    public static ChemicalConfiguration Sample(Simulation simulation, string chemical, decimal value, bool indoor = true, bool outdoor = true)
    {
      return new ChemicalConfiguration()
      {
        Chemical = simulation.GetChemical(chemical),
        SoilGasConcentration = value,
        IsIndoor = indoor,
        IsOutdoor = outdoor,
        SampleLocation = "P1",
        SampleDatetime = "2026-01-10",
      };
    }

    /// <summary>
    /// The same value up to the rounding of the decimal operations.
    /// </summary>
    public static void Near(double expected, decimal? actual)
    {
      Assert.True(actual.HasValue);
      Assert.InRange((double)actual.Value / expected, 0.999999, 1.000001);
    }

    /// <summary>
    /// The off-site plume in the given stability class and at the given distance. The first
    /// outdoor on-site row loses its off-site flag, which still counts as on-site.
    /// </summary>
    public static void OffsiteSite(Simulation simulation, string stabilityClass, decimal distance)
    {
      var site = simulation.GetSiteCharacteristics();
      site.Single(c => c.SiteCharacteristicType == SiteCharacteristicTypes.AthmosfericStabilityClass).ValueText = stabilityClass;
      site.Single(c => c.SiteCharacteristicType == SiteCharacteristicTypes.OffsiteReceptorDistance).Value = distance;
      site.First(c => c.Location == LocationTypes.Outdoor && c.IsOffsite == false).IsOffsite = null;
      simulation.LoadSiteCharacteristics(site);
    }

    /// <summary>
    /// The ADF of the shipped off-site rows (45 m source, 2 m mixing) for the plume's spreads.
    /// </summary>
    public static double Adf(double sigmaY, double sigmaZ)
    {
      return 45 * 2 * 2 * Math.Exp(-(2.0 * 2) / (2 * sigmaZ * sigmaZ)) / (2 * Math.PI * sigmaY * sigmaZ);
    }

    public static string TempFile(string extension)
    {
      return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
    }

    /// <summary>
    /// Runs the program's texts in Italian or English for the test.
    /// </summary>
    public static void UseLanguage(string culture)
    {
      TestRegistry.Ensure();
      Languages.SetLanguage(culture);
    }
  }
}
