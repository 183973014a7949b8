/*
 * Saves and loads Fori (.rfr) and PellaTix (.rpt) project files and checks that the loaded
 * Simulation matches the saved one. Fori and PellaTix each build a filled simulation, and
 * AssertSameSimulation compares the environments, the unit and every sample as one joined string
 * per sample, in order. Projects are saved under en-US and loaded under it-IT, which checks that
 * decimals do not depend on the machine's culture. OldProject writes a file in the oldest format
 * so the older reader is exercised.
 */
using EvlaFen.Common;
using EvlaFen.Common.BL.BO;
using System;
using System.IO;
using System.Linq;
using Xunit;
using ForiLoadSave = EvlaFen.Fori.BL.LoadSave;
using PellaTixLoadSave = EvlaFen.PellaTix.BL.LoadSave;

namespace EvlaFen.Tests
{
  /// <summary>
  /// Each test builds its own simulations with the two builders below, so no test reuses another's
  /// objects.
  /// </summary>
  public class LoadSaveTests
  {
    static Simulation Fori()
    {
      TestData.UseLanguage("en-US");
      var simulation = TestData.Load(EvlaFen.Fori.BL.Units.GetDefaultUnit());
      simulation.Location = LocationTypes.IndoorOutdoor;
      simulation.EnvironmentIndoor = EnvironmentTypes.Residential;
      simulation.EnvironmentOutdoor = EnvironmentTypes.Recreational;
      simulation.EnvironmentOutdoorOffsite = EnvironmentTypes.IndustrialCommercial;
      simulation.AddSelectedChemical(TestData.Sample(simulation, "Benzene", 0.0000002m));
      simulation.AddSelectedChemical(TestData.Sample(simulation, "Toluene", 0.01m, outdoor: false));
      return simulation;
    }

    static Simulation PellaTix()
    {
      TestData.UseLanguage("en-US");
      var simulation = TestData.Load(EvlaFen.PellaTix.BL.Units.GetDefaultUnit());
      simulation.Location = LocationTypes.Indoor;
      simulation.EnvironmentIndoor = EnvironmentTypes.Residential;
      var toluene = TestData.Sample(simulation, "Toluene", 100m, outdoor: false);
      toluene.IsSubslab = true;
      toluene.Depth = DepthTypes.Between4And9;
      toluene.SoilLithology = SoilLithologyTypes.Fine;
      simulation.AddSelectedChemical(toluene);
      return simulation;
    }

    static void AssertSameSimulation(Simulation expected, Simulation actual)
    {
      Assert.Equal(expected.Location, actual.Location);
      Assert.Equal(expected.EnvironmentIndoor, actual.EnvironmentIndoor);
      Assert.Equal(expected.EnvironmentOutdoor, actual.EnvironmentOutdoor);
      Assert.Equal(expected.CurrentUnit.Description, actual.CurrentUnit.Description);
      // Joining the fields turns each sample into one string, so a mismatch shows which sample and
      // which field differ; the off-site environment is not among the fields compared here.
      Assert.Equal(
        expected.GetSelectedChemicals().Select(c => string.Join("|", c.Chemical.Name, c.SoilGasConcentration, c.IsIndoor, c.IsOutdoor, c.IsSubslab, c.Depth, c.SoilLithology, c.SampleLocation, c.SampleDatetime)),
        actual.GetSelectedChemicals().Select(c => string.Join("|", c.Chemical.Name, c.SoilGasConcentration, c.IsIndoor, c.IsOutdoor, c.IsSubslab, c.Depth, c.SoilLithology, c.SampleLocation, c.SampleDatetime)));
    }

    /// <summary>
    /// A project in the oldest format (code 001): environments, then one block a sample, with the
    /// decimals of the program's it-IT culture.
    /// </summary>
    static string OldProject(string chemical, decimal value)
    {
      // Values are joined with \n, and the sample value is formatted in it-IT, so 0.0000003 is
      // written as 0,0000003 and 12.5 as 12,5.
      string text = string.Join("\n", "001", "0", "1", "0", "1", "1", chemical, "1", "2", "1", "0", "1", "2025-05-05", "S3", value.ToString(System.Globalization.CultureInfo.GetCultureInfo("it-IT")), "", "", "", "", "2", "");
      string file = TestData.TempFile(".rfr");
      // The text is encrypted with Encryption before it is written; the plain-text file in
      // CorruptOrForeignFilesAreRefused is refused.
      File.WriteAllText(file, new Encryption().Encrypt(text));
      return file;
    }

    [Fact]
    public void ForiProjectSavedIsLoadedBack()
    {
      var saved = Fori();
      string file = TestData.TempFile(".rfr");
      // Saved on a machine with decimal points, opened on one with decimal commas.
      using (new CultureHandler("en-US"))
        ForiLoadSave.SaveProject(file, saved);
      // Benzene does not appear in the file text, so the content is not stored in the clear.
      Assert.DoesNotContain("Benzene", File.ReadAllText(file));

      var loaded = new Simulation();
      // A new Simulation has no reference data loaded; loading a project brings it in, as the last
      // assert shows.
      Assert.False(loaded.IsExcelLoaded);
      string message;
      using (new CultureHandler("it-IT"))
        ForiLoadSave.LoadProject(file, loaded, out message);
      // The message stays null when the load has nothing to report.
      Assert.Null(message);
      AssertSameSimulation(saved, loaded);
      Assert.Equal(saved.EnvironmentOutdoorOffsite, loaded.EnvironmentOutdoorOffsite);
      Assert.True(loaded.IsExcelLoaded);
    }

    [Fact]
    public void PellaTixProjectSavedIsLoadedBack()
    {
      var saved = PellaTix();
      string file = TestData.TempFile(".rpt");
      using (new CultureHandler("en-US"))
        PellaTixLoadSave.SaveProject(file, saved);

      var loaded = new Simulation();
      string message;
      using (new CultureHandler("it-IT"))
        PellaTixLoadSave.LoadProject(file, loaded, out message);
      Assert.Null(message);
      AssertSameSimulation(saved, loaded);
      // Loading refreshes the thresholds of the samples.
      Assert.Equal(170m, loaded.GetSelectedChemicals().Single().ThresholdValueIndoor);
    }

    [Fact]
    public void OlderProjectsLoadThroughTheirReader()
    {
      var fori = Fori();
      // Loading into a simulation that already has samples replaces them: one sample remains.
      ForiLoadSave.LoadProject(OldProject("Benzene", 0.0000003m), fori, out string message);
      var sample = fori.GetSelectedChemicals().Single();
      Assert.Equal("Benzene", sample.Chemical.Name);
      Assert.Equal(0.0000003m, sample.SoilGasConcentration);
      Assert.Equal("S3", sample.SampleLocation);
      // The environment read from the old file replaces the Residential one the builder set.
      Assert.Equal(EnvironmentTypes.Recreational, fori.EnvironmentIndoor);
      // The oldest format has no off-site environment: the one chosen before is cleared.
      Assert.Null(fori.EnvironmentOutdoorOffsite);

      var pellaTix = PellaTix();
      PellaTixLoadSave.LoadProject(OldProject("Toluene", 12.5m), pellaTix, out message);
      sample = pellaTix.GetSelectedChemicals().Single();
      // These values equal the ones the PellaTix builder set before the load.
      Assert.Equal(DepthTypes.Between4And9, sample.Depth);
      Assert.Equal(SoilLithologyTypes.Fine, sample.SoilLithology);
      Assert.True(sample.IsSubslab);
      Assert.Equal(12.5m, sample.SoilGasConcentration);
    }

    [Fact]
    public void CorruptOrForeignFilesAreRefused()
    {
      string text = TestData.TempFile(".rfr");
      File.WriteAllText(text, "this is not a project");
      // Any exception type is accepted for a file that is not a project at all.
      Assert.ThrowsAny<Exception>(() => ForiLoadSave.LoadProject(text, new Simulation(), out string message));
      Assert.ThrowsAny<Exception>(() => PellaTixLoadSave.LoadProject(text, new Simulation(), out string message));

      string pellaTix = TestData.TempFile(".rpt");
      PellaTixLoadSave.SaveProject(pellaTix, PellaTix());
      // A valid file of the other program is refused with this loader's own message.
      var error = Assert.Throws<UserMessageException>(() => ForiLoadSave.LoadProject(pellaTix, Fori(), out string message));
      Assert.Equal(Texts.Get("Fori.LoadSave.InvalidSaveFile"), error.Message);

      string fori = TestData.TempFile(".rfr");
      ForiLoadSave.SaveProject(fori, Fori());
      error = Assert.Throws<UserMessageException>(() => PellaTixLoadSave.LoadProject(fori, PellaTix(), out string message));
      Assert.Equal(Texts.Get("PellaTix.LoadSave.InvalidSaveFile"), error.Message);
    }
  }
}
