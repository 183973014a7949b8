/*
 * Runs the PellaTix library end to end from the command line, in a fixed order. First, all
 * reference workbooks are loaded into one Simulation, stored as its defaults, and the simulation
 * is reset. Next, location and environments are set. Then each imported sample is added and its
 * thresholds refreshed. Only after that are the results written and the project saved, so both
 * outputs reflect every sample.
 */
using EvlaFen.Common;
using EvlaFen.Common.BL.BO;
using EvlaFen.PellaTix.BL;
using System;
using System.IO;

namespace EvlaFen.PellaTix.Example
{
  /// <summary>
  /// Example of the PellaTix library: loads the shipped reference workbooks, imports the samples
  /// from a chemicals workbook, refreshes their thresholds, computes the indoor and outdoor
  /// residential results, writes them to a workbook and saves the project.
  /// Usage: EvlaFen.PellaTix.Example.exe [chemicals.xlsx] [output name]
  /// </summary>
  class Program
  {
    static void Main(string[] args)
    {
      string folder = AppDomain.CurrentDomain.BaseDirectory;
      // With no arguments, the chemicals workbook is taken from the executable's folder, and the
      // output name falls back to PellaTixResults.
      string chemicalsFile = args.Length > 0 ? args[0] : Path.Combine(folder, "Chemicals.xlsx");
      string output = args.Length > 1 ? args[1] : "PellaTixResults";

      // The workbooks hold numbers with "." decimals.
      using (new CultureHandler("en-US"))
      {
        // The master unit is set first, before any Simulation exists.
        Simulation.MasterDefaultUnit = Units.GetDefaultUnit();
        var simulation = new Simulation();
        simulation.LoadTranslations(ExcelReader.LoadTranslations(Path.Combine(folder, "Data", "Translations.xlsx")));
        var chemicals = ExcelReader.LoadChemicalsDb(Path.Combine(folder, "Data", "IssInail.xlsx"));
        // The extra workbook fills the same chemicals collection that IssInail produced, so it has
        // to follow that load and precede LoadChemicals.
        ExcelReader.LoadChemicalsExtraDb(Path.Combine(folder, "Data", "ExtraData.xlsx"), chemicals);
        simulation.LoadChemicals(chemicals);
        simulation.LoadExposureParameters(ExcelReader.LoadExposureParametersDb(Path.Combine(folder, "Data", "Exposures.xlsx")));
        simulation.LoadSiteCharacteristics(ExcelReader.LoadSiteCharacteristicsValuesDb(Path.Combine(folder, "Data", "SiteChars.xlsx")));
        simulation.LoadAlpha(ExcelReader.LoadAlphaDb(Path.Combine(folder, "Data", "Alphas.xlsx")));
        simulation.LoadThresholdValues(ExcelReader.LoadThresholdValuesDb(Path.Combine(folder, "Data", "Thresholds.xlsx")));
        // Defaults are saved only after all six reference loads, and the reset follows on top of
        // them.
        simulation.SaveDefaultData();
        simulation.ResetSimulation();

        // Location and both environments are set before the import, so every RefreshThresholds
        // call below sees residential indoor and outdoor.
        simulation.Location = LocationTypes.IndoorOutdoor;
        simulation.EnvironmentIndoor = EnvironmentTypes.Residential;
        simulation.EnvironmentOutdoor = EnvironmentTypes.Residential;
        foreach (ChemicalConfiguration sample in ExportImport.ImportChemicalsFromExcel(chemicalsFile, simulation))
        {
          simulation.AddSelectedChemical(sample);
          // Thresholds are refreshed right after each sample is added to the simulation.
          Thresholds.RefreshThresholds(sample, simulation);
          Console.WriteLine("{0}: {1} {2}", sample.DisplayName, sample.SoilGasConcentration, simulation.DefaultUnit.Description);
        }

        ExcelResults.WriteResultsDataToExcel(output + ".xlsx", null, null, simulation, new SimulationCalculator());
        // Both files share the output name; for example, "Site1" gives Site1.xlsx and Site1.rpt.
        LoadSave.SaveProject(output + ".rpt", simulation);
        Console.WriteLine("Results: {0}.xlsx, project: {0}.rpt", output);
      }
    }
  }
}
