/*
 * Reads and writes a simulation project as an encrypted, line-based text file, with one value per
 * line and each list preceded by its count. LoadProject always starts with Serializer005, which
 * decrypts the whole file, resets the simulation and compares the first line with its own format
 * code. On a mismatch it returns that line, and LoadProject passes the same file to the matching
 * older reader, which decrypts and resets again before filling the simulation. The five readers
 * share the opening lines of the layout and differ in which fields follow: 001 and 002 mark
 * missing values with blank lines, while 003 and later mostly use "-". Only Serializer005 writes
 * anything, so a saved project is always in the newest layout, written and parsed inside a
 * CultureHandler("it-IT") scope.
 */
namespace EvlaFen.Fori.BL
{
    using Common;
    using Common.BL.BO;
    using Common.BL.BO.Units;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using static Common.BL.BO.Units.Unit;
    using BO = Common.BL.BO;

    /// <summary>
    /// Static entry points with no state of their own apart from the shared CurrentSerializer, so
    /// each call gets everything it needs from its arguments.
    /// </summary>
    public class LoadSave
    {
        /// <summary>
        /// Serializer005 has two roles: it parses files in its own layout and, by returning the
        /// first line of any other file, tells LoadProject which older reader to use; it is also
        /// the only writer.
        /// </summary>
        private static IProjectSerializer CurrentSerializer = new Serializer005();

        /// <summary>
        /// Loads the project.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="simulation">The simulation.</param>
        public static void LoadProject(string filename, Simulation simulation, out string message)
        {
            // Stays null unless a 003 or 004 file is loaded whose current unit differs from its
            // default unit.
            message = null;
            // Cleared before any reading, so if a reader throws, the flag stays false; it is
            // recomputed only after a load that returns normally.
            simulation.IsExcelLoaded = false;
            // Returns null when the file was in 005 layout and is now loaded, otherwise the file's
            // first line, which is its format code. In both cases Serializer005 has already called
            // ResetSimulation.
            var serializer = CurrentSerializer.LoadProject(filename, simulation);
            // Null means the load is done. A code that matches none of the branches below leaves
            // the simulation in the reset state that Serializer005 left it in.
            if (serializer != null)
            {
                // For 004 the file is read from disk a second time by the 004 reader, which
                // decrypts it again and resets the simulation once more before filling it.
                if (serializer == Serializer004.SerializerCode)
                {
                    new Serializer004().LoadProject(filename, simulation);
                    // The 004 reader sets both DefaultUnit and CurrentUnit from the file. When
                    // their descriptions differ, the localized warning text goes back through
                    // message; the load itself is not stopped.
                    if (simulation.CurrentUnit.GetDescription() != simulation.DefaultUnit.GetDescription())
                    {
                        // Texts.Get returns the localized text for this key; the caller decides
                        // how to show it.
                        message = Texts.Get("Fori.LoadSave.WarningInputData");
                    }
                }
                // This is a separate if and not part of the else chain above. After a 004 load the
                // code is still "004", so none of the branches from here on runs.
                if (serializer == Serializer003.SerializerCode)
                {
                    new Serializer003().LoadProject(filename, simulation);
                    // Same unit check as for 004, since the 003 layout also stores a default and a
                    // current unit.
                    if (simulation.CurrentUnit.GetDescription() != simulation.DefaultUnit.GetDescription())
                    {
                        message = Texts.Get("Fori.LoadSave.WarningInputData");
                    }
                }
                else if (serializer == Serializer002.SerializerCode)
                {
                    // The 002 and 001 layouts store no units, so no unit warning can come from
                    // them and message stays null.
                    new Serializer002().LoadProject(filename, simulation);
                }
                else if (serializer == Serializer001.SerializerCode)
                {
                    // Oldest layout; like every reader here, it rereads and decrypts the file
                    // itself.
                    new Serializer001().LoadProject(filename, simulation);
                }
            }

            // Derived from the chemical list left after loading: true when at least one chemical
            // is present. For example, a 003 file whose chemical count line is 0 leaves it false.
            // For 004 and 005 the merge with the simulation's own chemicals can make it true even
            // then.
            simulation.IsExcelLoaded = simulation.GetChemicals().Count() > 0;
        }

        /// <summary>
        /// Saves the project.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="simulation">The simulation.</param>
        public static void SaveProject(string filename, Simulation simulation)
        {
            // Always writes the 005 layout, whatever layout the project was loaded from, so an
            // older file is turned into 005 the first time it is saved.
            CurrentSerializer.SaveProject(filename, simulation);
        }


        /// <summary>
        /// Merges the chemicals with database.
        /// </summary>
        private static BO.Chemical[] MergeChemicalsWithDatabase(BO.Simulation simulation, BO.Chemical[] chemicals)
        {
            // Starts from the file's chemicals, so they keep their order and take the place of any
            // same-named chemical the simulation holds.
            List<BO.Chemical> cs = new List<BO.Chemical>(chemicals);
            // Names the simulation holds that the file's list lacks; Except also removes repeated
            // names. The query is deferred and is enumerated again for each Contains call in the
            // next line.
            var newNames = simulation.GetChemicals().Select(c => c.Name).Except(chemicals.Select(c => c.Name));
            // Worked example: file chemicals A and B with simulation chemicals B and C give
            // newNames {C}, so the result is A and B from the file followed by C from the
            // simulation.
            cs.AddRange(simulation.GetChemicals().Where(c => newNames.Contains(c.Name)));
            return cs.ToArray();
        }

        /// <summary>
        /// Merges the thresholds with database.
        /// </summary>
        private static BO.ThresholdValue[] MergeThresholdsWithDatabase(BO.Simulation simulation, BO.ThresholdValue[] thresholds)
        {
            // Same merge as for chemicals, keyed on ChemicalName; the file's rows come first in
            // their original order.
            List<BO.ThresholdValue> cs = new List<BO.ThresholdValue>(thresholds);
            // Matching is by name only: once a name appears in the file's rows, none of the
            // simulation's rows for that name are added, whatever their location or environment.
            var newNames = simulation.GetThresholdValues().Select(c => c.ChemicalName).Except(thresholds.Select(c => c.ChemicalName));
            // Worked example: file row X/indoor with simulation rows X/outdoor, Y/indoor and
            // Y/outdoor gives X/indoor from the file followed by both Y rows from the simulation.
            cs.AddRange(simulation.GetThresholdValues().Where(c => newNames.Contains(c.ChemicalName)));
            return cs.ToArray();
        }

        private static void FixChemicalNames(BO.Simulation simulation, BO.Chemical[] chemicals)
        {
        }

        /// <summary>
        /// Contract for one file layout: LoadProject returns null after loading the file, or the
        /// file's first line when it is not this layout's code, so the caller can choose another
        /// reader. SaveProject writes the layout.
        /// </summary>
        private interface IProjectSerializer
        {
            /// <summary>
            /// Loads the project.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="simulation">The simulation.</param>
            string LoadProject(string filename, Simulation simulation);

            /// <summary>
            /// Saves the project.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="simulation">The simulation.</param>
            void SaveProject(string filename, Simulation simulation);
        }

        /// <summary>
        /// Oldest layout: the code line is followed directly by three environment and location
        /// values, then the configuration records, each added to the simulation one at a time, and
        /// an optional ALPHA block. It stores no FORI marker, units, chemical table or thresholds
        /// list.
        /// </summary>
        private class Serializer001 : IProjectSerializer
        {
            /// <summary>
            /// Compared with the first line of the decrypted text here and with the returned line
            /// in LoadSave.LoadProject.
            /// </summary>
            public static string SerializerCode { get { return "001"; } }

            /// <summary>
            /// Loads the project.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="simulation">The simulation.</param>
            public string LoadProject(string filename, Simulation simulation)
            {
                string source, value;
                int intValue;

                // Decrypt takes the complete text, so the whole file is read into memory first and
                // the reader is closed before parsing starts.
                using (var fi = new StreamReader(filename))
                {
                    source = fi.ReadToEnd();
                }

                source = new Encryption().Decrypt(source);
                // The reset happens before the code check, so a call that only finds another
                // layout's code has still cleared the simulation.
                simulation.ResetSimulation();
                // Every reader parses inside this culture scope, as SaveProject writes in one, so
                // decimal and integer text is read with the same settings it is written with.
                using (new CultureHandler("it-IT"))
                using (StringReader sr = new StringReader(source))
                {
                    // The first line is the format code. Any other value is returned unchanged so
                    // LoadSave can choose a reader; null is returned when the text is empty.
                    value = sr.ReadLine();
                    if (value != SerializerCode)
                        return value;

                    // Enums are stored as their integer values, and any negative number means
                    // unset: "-1" gives a null Location and "2" gives (LocationTypes)2. int.Parse
                    // throws FormatException on non-numeric text and ArgumentNullException once
                    // the text has run out.
                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.Location = null;
                    else
                        simulation.Location = (LocationTypes)intValue;

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.EnvironmentIndoor = null;
                    else
                        simulation.EnvironmentIndoor = (EnvironmentTypes)intValue;

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.EnvironmentOutdoor = null;
                    else
                        simulation.EnvironmentOutdoor = (EnvironmentTypes)intValue;

                    value = sr.ReadLine();
                    // Number of configuration records that follow. Each record is a fixed run of
                    // 15 lines, so a wrong count or a missing line shifts every field after it.
                    int count = int.Parse(value);

                    for (int index = 0; index < count; index++)
                    {
                        BO.ChemicalConfiguration cc = new BO.ChemicalConfiguration();

                        cc.ChemicalId = int.Parse(sr.ReadLine());
                        string chemicalName = sr.ReadLine();
                        // This layout stores only the name, so the chemical is resolved against
                        // the list the simulation holds after ResetSimulation.
                        cc.Chemical = simulation.GetChemical(chemicalName);
                        cc.ConfigurationId = int.Parse(sr.ReadLine());
                        cc.Depth = (DepthTypes)int.Parse(sr.ReadLine());
                        // Flags are true only for "1"; "0", an empty line or any other text gives
                        // false.
                        cc.IsIndoor = sr.ReadLine() == "1";
                        cc.IsOutdoor = sr.ReadLine() == "1";
                        cc.IsSubslab = sr.ReadLine() == "1";
                        // Date and location are kept as free text, one line each, and are not
                        // parsed.
                        cc.SampleDatetime = sr.ReadLine();
                        cc.SampleLocation = sr.ReadLine();
                        // A malformed number throws FormatException and ends the load with the
                        // simulation only partly filled.
                        cc.SoilGasConcentration = decimal.Parse(sr.ReadLine());
                        value = sr.ReadLine();
                        // A blank line means no threshold, and the property keeps the value a new
                        // ChemicalConfiguration starts with.
                        if (!string.IsNullOrWhiteSpace(value))
                            cc.ThresholdValueIndoor = decimal.Parse(value);

                        value = sr.ReadLine();
                        if (!string.IsNullOrWhiteSpace(value))
                            cc.ThresholdValueOutdoor = decimal.Parse(value);

                        value = sr.ReadLine();
                        // Three cases: blank leaves the flag unset, "1" sets true, and any other
                        // non-blank text sets false.
                        if (!string.IsNullOrWhiteSpace(value))
                            cc.IsOverThresholdIndoor = value == "1";

                        value = sr.ReadLine();
                        if (!string.IsNullOrWhiteSpace(value))
                            cc.IsOverThresholdOutdoor = value == "1";

                        // In 001 and 002, lithology is the last line of the record; from 003 on it
                        // directly follows depth.
                        cc.SoilLithology = (SoilLithologyTypes)int.Parse(sr.ReadLine());

                        // Each configuration is handed over as soon as it is complete; from 003 on
                        // the whole list is loaded at once instead.
                        simulation.AddSelectedChemical(cc);
                    }

                    string line = sr.ReadLine();
                    // The ALPHA block is optional. Any other line, including null at the end of
                    // the text, ends the load at this point.
                    if (line == "ALPHA")
                    {
                        line = sr.ReadLine();
                        // Precondition: the block ends with an ENDALPHA line, and every line
                        // before it holds pipe-separated fields.
                        while (line != "ENDALPHA")
                        {
                            // Four fields: depth, lithology, subslab flag and value. For example,
                            // "2|-1|1|3" gives depth (DepthTypes)2, no lithology, subslab true and
                            // an alpha of 3.
                            var splits = line.Split('|');

                            // Only the exact text "-1" means no depth; any other text must parse
                            // as an integer.
                            var depthType = splits[0] != "-1" ? (DepthTypes?)int.Parse(splits[0]) : null;
                            var lithologyType = splits[1] != "-1" ? (SoilLithologyTypes?)int.Parse(splits[1]) : null;
                            bool isSubslab = splits[2] == "1";
                            decimal alphaValue = decimal.Parse(splits[3]);

                            // This layout has no default flag, so false is passed for it.
                            simulation.SetAlphaValue(depthType, lithologyType, false, isSubslab, alphaValue);

                            line = sr.ReadLine();
                        }

                    }
                }

                // Null tells LoadSave that this reader has loaded the file.
                return null;
            }

            /// <summary>
            /// Saves the project.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="simulation">The simulation.</param>
            public void SaveProject(string filename, Simulation simulation)
            {
            }
        }

        /// <summary>
        /// Same record-by-record layout as 001, with three additions: a FORI marker after the code,
        /// a biodegradation flag in each configuration record and a default flag in each alpha
        /// line.
        /// </summary>
        private class Serializer002 : IProjectSerializer
        {
            /// <summary>
            /// LoadSave sends files whose first line is this code to this reader.
            /// </summary>
            public static string SerializerCode { get { return "002"; } }

            /// <summary>
            /// Loads the project.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="simulation">The simulation.</param>
            public string LoadProject(string filename, Simulation simulation)
            {
                string source, value;
                int intValue;

                using (var fi = new StreamReader(filename))
                {
                    source = fi.ReadToEnd();
                }

                // Decrypts and resets again, independently of the pass Serializer005 made over the
                // same file.
                source = new Encryption().Decrypt(source);
                simulation.ResetSimulation();
                using (new CultureHandler("it-IT"))
                using (StringReader sr = new StringReader(source))
                {
                    value = sr.ReadLine();
                    // Only reached with a matching code when LoadSave dispatches here; the check
                    // is kept so the interface contract holds.
                    if (value != SerializerCode)
                        return value;

                    var calc = sr.ReadLine();
                    // The second line must be FORI. Anything else throws a UserMessageException
                    // with the localized invalid-file text, after the simulation has already been
                    // reset.
                    if (calc != "FORI")
                    {
                        throw new UserMessageException(Texts.Get("Fori.LoadSave.InvalidSaveFile"));
                    }

                    // Same negative-means-unset rule for Location and the two environments as in
                    // 001.
                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.Location = null;
                    else
                        simulation.Location = (LocationTypes)intValue;

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.EnvironmentIndoor = null;
                    else
                        simulation.EnvironmentIndoor = (EnvironmentTypes)intValue;

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.EnvironmentOutdoor = null;
                    else
                        simulation.EnvironmentOutdoor = (EnvironmentTypes)intValue;

                    value = sr.ReadLine();
                    // Each 002 record is 16 lines, one more than in 001 because of the
                    // biodegradation flag.
                    int count = int.Parse(value);

                    for (int index = 0; index < count; index++)
                    {
                        BO.ChemicalConfiguration cc = new BO.ChemicalConfiguration();

                        cc.ChemicalId = int.Parse(sr.ReadLine());
                        string chemicalName = sr.ReadLine();
                        cc.Chemical = simulation?.GetChemical(chemicalName);
                        cc.ConfigurationId = int.Parse(sr.ReadLine());
                        cc.Depth = (DepthTypes)int.Parse(sr.ReadLine());
                        cc.IsIndoor = sr.ReadLine() == "1";
                        cc.IsOutdoor = sr.ReadLine() == "1";
                        // Position matters: this flag sits between IsOutdoor and IsSubslab, so
                        // every later field in the record depends on its being present.
                        cc.IsBiodegradazione = sr.ReadLine() == "1";
                        cc.IsSubslab = sr.ReadLine() == "1";
                        cc.SampleDatetime = sr.ReadLine();
                        cc.SampleLocation = sr.ReadLine();
                        cc.SoilGasConcentration = decimal.Parse(sr.ReadLine());
                        value = sr.ReadLine();
                        if (!string.IsNullOrWhiteSpace(value))
                            cc.ThresholdValueIndoor = decimal.Parse(value);

                        value = sr.ReadLine();
                        if (!string.IsNullOrWhiteSpace(value))
                            cc.ThresholdValueOutdoor = decimal.Parse(value);

                        value = sr.ReadLine();
                        if (!string.IsNullOrWhiteSpace(value))
                            cc.IsOverThresholdIndoor = value == "1";

                        value = sr.ReadLine();
                        if (!string.IsNullOrWhiteSpace(value))
                            cc.IsOverThresholdOutdoor = value == "1";

                        // Last line of the record, as in 001.
                        cc.SoilLithology = (SoilLithologyTypes)int.Parse(sr.ReadLine());

                        simulation.AddSelectedChemical(cc);
                    }

                    string line = sr.ReadLine();
                    // Optional block, ended the same way as in 001.
                    if (line == "ALPHA")
                    {
                        line = sr.ReadLine();
                        while (line != "ENDALPHA")
                        {
                            // Five fields: depth, lithology, subslab flag, default flag and value.
                            // For example, "-1|3|0|1|3" gives no depth, lithology
                            // (SoilLithologyTypes)3, subslab false, default true and an alpha of
                            // 3.
                            var splits = line.Split('|');

                            var depthType = splits[0] != "-1" ? (DepthTypes?)int.Parse(splits[0]) : null;
                            var lithologyType = splits[1] != "-1" ? (SoilLithologyTypes?)int.Parse(splits[1]) : null;
                            bool isSubslab = splits[2] == "1";
                            bool isDefault = splits[3] == "1";
                            decimal alphaValue = decimal.Parse(splits[4]);

                            // Unlike 001, the default flag comes from the file.
                            simulation.SetAlphaValue(depthType, lithologyType, isDefault, isSubslab, alphaValue);

                            line = sr.ReadLine();
                        }

                    }
                }

                // Null tells LoadSave that this reader has loaded the file.
                return null;
            }

            /// <summary>
            /// Saves the project.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="simulation">The simulation.</param>
            public void SaveProject(string filename, Simulation simulation)
            {
            }
        }

        /// <summary>
        /// First layout that stores the whole model: offsite environment, default and current
        /// units, the chemical table, configurations, exposure parameters, site characteristics,
        /// alpha rows and thresholds, each list preceded by its count. Missing values are written
        /// as "-", except an exposure parameter's chemical name, which is left blank.
        /// </summary>
        private class Serializer003 : IProjectSerializer
        {
            /// <summary>
            /// LoadSave sends files whose first line is this code to this reader and then checks
            /// the units for a warning.
            /// </summary>
            public static string SerializerCode { get { return "003"; } }

            /// <summary>
            /// Loads the project.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="simulation">The simulation.</param>
            public string LoadProject(string filename, Simulation simulation)
            {
                string source, value;
                int intValue;

                using (var fi = new StreamReader(filename))
                {
                    source = fi.ReadToEnd();
                }

                source = new Encryption().Decrypt(source);
                simulation.ResetSimulation();
                using (new CultureHandler("it-IT"))
                using (StringReader sr = new StringReader(source))
                {
                    value = sr.ReadLine();
                    if (value != SerializerCode)
                        return value;

                    var calc = sr.ReadLine();
                    // Same FORI marker check as in 002; a wrong marker aborts the load.
                    if (calc != "FORI")
                    {
                        throw new UserMessageException(Texts.Get("Fori.LoadSave.InvalidSaveFile"));
                    }

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.Location = null;
                    else
                        simulation.Location = (LocationTypes)intValue;

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.EnvironmentIndoor = null;
                    else
                        simulation.EnvironmentIndoor = (EnvironmentTypes)intValue;

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.EnvironmentOutdoor = null;
                    else
                        simulation.EnvironmentOutdoor = (EnvironmentTypes)intValue;

                    // Fourth enum line, for the offsite outdoor environment, with the same
                    // negative-means-unset rule.
                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.EnvironmentOutdoorOffsite = null;
                    else
                        simulation.EnvironmentOutdoorOffsite = (EnvironmentTypes)intValue;

                    // The default unit and the current unit are each stored as three descriptions:
                    // length, mass and time. They are read back as flux units.
                    var defLength = sr.ReadLine();
                    var defMass = sr.ReadLine();
                    var defTime = sr.ReadLine();
                    // These descriptions must match what SaveProject writes from LengthUnitType,
                    // MassUnitType and TimeUnitType. LoadSave later compares the descriptions of
                    // this unit and CurrentUnit to decide whether to return the unit warning.
                    simulation.DefaultUnit = GetUnit(
                        defLength,
                        defMass,
                        defTime,
                        MeasurementTypes.Flux);

                    var curLength = sr.ReadLine();
                    var curMass = sr.ReadLine();
                    var curTime = sr.ReadLine();
                    simulation.CurrentUnit = GetUnit(
                        curLength,
                        curMass,
                        curTime,
                        MeasurementTypes.Flux);

                    // Flag stored as "1" or "0".
                    simulation.IsDirtyExposureExcel = sr.ReadLine() == "1";

                    // The array is sized from the count line; a count of 0 gives an empty array
                    // and the loop reads nothing.
                    BO.Chemical[] chemicals = new BO.Chemical[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < chemicals.Length; i++)
                    {
                        chemicals[i] = new BO.Chemical();
                        chemicals[i].Name = sr.ReadLine();
                        chemicals[i].Category = sr.ReadLine();
                        chemicals[i].CategoryIndex = int.Parse(sr.ReadLine());
                        value = sr.ReadLine();
                        // "-" means no value and leaves Rfc unset; anything else must parse as a
                        // decimal, and the same rule holds for Iur.
                        if (value != "-")
                            chemicals[i].Rfc = decimal.Parse(value);
                        value = sr.ReadLine();
                        if (value != "-")
                            chemicals[i].Iur = decimal.Parse(value);
                        // Four flags, each true only for "1".
                        chemicals[i].IsToxic = sr.ReadLine() == "1";
                        chemicals[i].IsCancerogene = sr.ReadLine() == "1";
                        chemicals[i].IsMutagene = sr.ReadLine() == "1";
                        chemicals[i].IsBiodegradation = sr.ReadLine() == "1";
                    }
                    // Chemicals are loaded before configurations, exposure parameters and
                    // thresholds because those sections look chemicals up by name through
                    // GetChemical.
                    simulation.LoadChemicals(chemicals);

                    // The field order differs from 001 and 002: the chemical name follows
                    // ConfigurationId, and lithology follows depth.
                    BO.ChemicalConfiguration[] cc = new BO.ChemicalConfiguration[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < cc.Length; i++)
                    {
                        cc[i] = new BO.ChemicalConfiguration();
                        cc[i].ChemicalId = int.Parse(sr.ReadLine());
                        cc[i].ConfigurationId = int.Parse(sr.ReadLine());
                        var chemName = sr.ReadLine();
                        // Resolves against the chemicals just loaded from this file.
                        cc[i].Chemical = simulation.GetChemical(chemName);
                        cc[i].SoilGasConcentration = decimal.Parse(sr.ReadLine());
                        cc[i].Depth = (DepthTypes)int.Parse(sr.ReadLine());
                        cc[i].SoilLithology = (SoilLithologyTypes)int.Parse(sr.ReadLine());
                        cc[i].IsSubslab = sr.ReadLine() == "1";
                        cc[i].IsIndoor = sr.ReadLine() == "1";
                        cc[i].IsOutdoor = sr.ReadLine() == "1";
                        cc[i].IsBiodegradazione = sr.ReadLine() == "1";
                        cc[i].SampleDatetime = sr.ReadLine();
                        cc[i].SampleLocation = sr.ReadLine();
                        value = sr.ReadLine();
                        // "-" means no threshold; the same marker means unset for the two
                        // over-threshold flags below.
                        if (value != "-")
                            cc[i].ThresholdValueIndoor = decimal.Parse(value);
                        value = sr.ReadLine();
                        if (value != "-")
                            cc[i].ThresholdValueOutdoor = decimal.Parse(value);
                        value = sr.ReadLine();
                        // Three cases, as in SaveProject: "-" unset, "1" true, anything else
                        // false.
                        if (value != "-")
                            cc[i].IsOverThresholdIndoor = value == "1";
                        value = sr.ReadLine();
                        if (value != "-")
                            cc[i].IsOverThresholdOutdoor = value == "1";
                    }
                    // The whole list is handed over at once rather than one configuration at a
                    // time.
                    simulation.LoadSelectedChemicals(cc.ToList());

                    // Each exposure parameter takes seven lines: type, name, chemical name, unit,
                    // environment, subtype and value.
                    BO.ExposureParameter[] ep = new BO.ExposureParameter[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < ep.Length; i++)
                    {
                        ep[i] = new BO.ExposureParameter();
                        ep[i].ExposureParameterType = (ExposureParameterTypes)int.Parse(sr.ReadLine());
                        ep[i].Name = sr.ReadLine();
                        value = sr.ReadLine();
                        // A blank line means the parameter is not tied to a chemical. SaveProject
                        // writes a null ChemicalName as an empty line, which becomes null again
                        // here.
                        ep[i].ChemicalName = string.IsNullOrWhiteSpace(value) ? null : value;
                        ep[i].Unit = sr.ReadLine();
                        ep[i].Environment = (EnvironmentTypes)int.Parse(sr.ReadLine());
                        ep[i].EnvironmentSubtype = (EnvironmentSubTypes)int.Parse(sr.ReadLine());
                        ep[i].Value = decimal.Parse(sr.ReadLine());

                        // Only chemical-specific parameters get a Chemical reference; the others
                        // keep null.
                        ep[i].Chemical = ep[i].ChemicalName == null ? null : simulation.GetChemical(ep[i].ChemicalName);
                    }
                    simulation.LoadExposureParameters(ep);

                    // Each site characteristic takes eight lines, two of them optional with "-".
                    BO.SiteCharacteristics[] sc = new BO.SiteCharacteristics[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < sc.Length; i++)
                    {
                        sc[i] = new BO.SiteCharacteristics();
                        sc[i].SiteCharacteristicType = (SiteCharacteristicTypes)int.Parse(sr.ReadLine());
                        sc[i].Location = (LocationTypes)int.Parse(sr.ReadLine());
                        value = sr.ReadLine();
                        // Three cases: "-" leaves IsOffsite unset, "1" sets true and any other
                        // text false.
                        if (value != "-")
                            sc[i].IsOffsite = value == "1";
                        value = sr.ReadLine();
                        if (value != "-")
                            sc[i].Environment = (EnvironmentTypes)int.Parse(value);
                        // Value is always numeric. ValueText is optional with "-" for none, so a
                        // ValueText of exactly "-" reads back as null.
                        sc[i].Value = decimal.Parse(sr.ReadLine());
                        value = sr.ReadLine();
                        if (value != "-")
                            sc[i].ValueText = value;
                        sc[i].Symbol = sr.ReadLine();
                        sc[i].Unit = sr.ReadLine();
                    }
                    simulation.LoadSiteCharacteristics(sc);

                    // Alpha rows: depth and lithology may each be "-" for none; subslab, value and
                    // biodegradation are always present.
                    BO.Alpha[] a = new BO.Alpha[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < a.Length; i++)
                    {
                        a[i] = new BO.Alpha();

                        value = sr.ReadLine();
                        if (value != "-")
                            a[i].DepthTypeApp = (DepthTypes)int.Parse(value);
                        value = sr.ReadLine();
                        if (value != "-")
                            a[i].SoilLithologyTypeApp = (SoilLithologyTypes)int.Parse(value);
                        a[i].IsSubslab = sr.ReadLine() == "1";
                        a[i].Value = decimal.Parse(sr.ReadLine());
                        a[i].IsBiodegradation = sr.ReadLine() == "1";
                    }
                    simulation.LoadAlpha(a);

                    // Each threshold takes four lines: chemical name, location, environment and
                    // value.
                    BO.ThresholdValue[] thresholds = new BO.ThresholdValue[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < thresholds.Length; i++)
                    {
                        thresholds[i] = new BO.ThresholdValue();
                        thresholds[i].ChemicalName = sr.ReadLine();
                        thresholds[i].Location = (LocationTypes)int.Parse(sr.ReadLine());
                        thresholds[i].Environment = (EnvironmentTypes)int.Parse(sr.ReadLine());
                        thresholds[i].Value = decimal.Parse(sr.ReadLine());
                        // ReadLine returns null only once the text has run out, so an empty name
                        // line is still looked up as an empty string.
                        thresholds[i].Chemical = thresholds[i].ChemicalName == null ? null : simulation.GetChemical(thresholds[i].ChemicalName);
                    }
                    simulation.LoadThresholdValues(thresholds);
                }

                return null;
            }

            /// <summary>
            /// Saves the project.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="simulation">The simulation.</param>
            public void SaveProject(string filename, Simulation simulation)
            {
            }
        }

        /// <summary>
        /// Same layout as 003. After reading, it drops chemicals and thresholds without usable
        /// values and merges in what the simulation holds after ResetSimulation.
        /// </summary>
        private class Serializer004 : IProjectSerializer
        {
            /// <summary>
            /// LoadSave sends files whose first line is this code to this reader and then checks
            /// the units for a warning.
            /// </summary>
            public static string SerializerCode { get { return "004"; } }

            /// <summary>
            /// Loads the project.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="simulation">The simulation.</param>
            public string LoadProject(string filename, Simulation simulation)
            {
                string source, value;
                int intValue;

                using (var fi = new StreamReader(filename))
                {
                    source = fi.ReadToEnd();
                }

                source = new Encryption().Decrypt(source);
                simulation.ResetSimulation();
                using (new CultureHandler("it-IT"))
                using (StringReader sr = new StringReader(source))
                {
                    value = sr.ReadLine();
                    if (value != SerializerCode)
                        return value;

                    var calc = sr.ReadLine();
                    // Same FORI marker check as in 002 and 003.
                    if (calc != "FORI")
                    {
                        throw new UserMessageException(Texts.Get("Fori.LoadSave.InvalidSaveFile"));
                    }

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.Location = null;
                    else
                        simulation.Location = (LocationTypes)intValue;

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.EnvironmentIndoor = null;
                    else
                        simulation.EnvironmentIndoor = (EnvironmentTypes)intValue;

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.EnvironmentOutdoor = null;
                    else
                        simulation.EnvironmentOutdoor = (EnvironmentTypes)intValue;

                    // Offsite outdoor environment, present from 003 on.
                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.EnvironmentOutdoorOffsite = null;
                    else
                        simulation.EnvironmentOutdoorOffsite = (EnvironmentTypes)intValue;

                    var defLength = sr.ReadLine();
                    var defMass = sr.ReadLine();
                    var defTime = sr.ReadLine();
                    // Default unit first and current unit second, matching the order SaveProject
                    // writes.
                    simulation.DefaultUnit = GetUnit(
                        defLength,
                        defMass,
                        defTime,
                        MeasurementTypes.Flux);

                    var curLength = sr.ReadLine();
                    var curMass = sr.ReadLine();
                    var curTime = sr.ReadLine();
                    simulation.CurrentUnit = GetUnit(
                        curLength,
                        curMass,
                        curTime,
                        MeasurementTypes.Flux);

                    simulation.IsDirtyExposureExcel = sr.ReadLine() == "1";

                    // Chemical table in the 003 layout; filtering happens only after all records
                    // are read, so the line positions stay aligned.
                    BO.Chemical[] chemicals = new BO.Chemical[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < chemicals.Length; i++)
                    {
                        chemicals[i] = new BO.Chemical();
                        chemicals[i].Name = sr.ReadLine();
                        chemicals[i].Category = sr.ReadLine();
                        chemicals[i].CategoryIndex = int.Parse(sr.ReadLine());
                        value = sr.ReadLine();
                        if (value != "-")
                            chemicals[i].Rfc = decimal.Parse(value);
                        value = sr.ReadLine();
                        if (value != "-")
                            chemicals[i].Iur = decimal.Parse(value);
                        chemicals[i].IsToxic = sr.ReadLine() == "1";
                        chemicals[i].IsCancerogene = sr.ReadLine() == "1";
                        chemicals[i].IsMutagene = sr.ReadLine() == "1";
                        chemicals[i].IsBiodegradation = sr.ReadLine() == "1";
                    }
                    // Keeps only chemicals with Rfc or Iur set. For example, a chemical saved with
                    // "-" on both lines is dropped, and the merge below supplies the simulation's
                    // entry of that name if it has one.
                    chemicals = chemicals.Where(c => c.Rfc.HasValue || c.Iur.HasValue).ToArray();
                    // The database side of the merge is simulation.GetChemicals(), meaning the
                    // chemicals present right after ResetSimulation.
                    chemicals = MergeChemicalsWithDatabase(simulation, chemicals);
                    simulation.LoadChemicals(chemicals);

                    BO.ChemicalConfiguration[] cc = new BO.ChemicalConfiguration[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < cc.Length; i++)
                    {
                        cc[i] = new BO.ChemicalConfiguration();
                        cc[i].ChemicalId = int.Parse(sr.ReadLine());
                        cc[i].ConfigurationId = int.Parse(sr.ReadLine());
                        var chemName = sr.ReadLine();
                        // Names resolve against the filtered and merged list, so a configuration
                        // whose chemical was dropped above gets the simulation's entry of that
                        // name, if there is one.
                        cc[i].Chemical = simulation.GetChemical(chemName);
                        cc[i].SoilGasConcentration = decimal.Parse(sr.ReadLine());
                        cc[i].Depth = (DepthTypes)int.Parse(sr.ReadLine());
                        cc[i].SoilLithology = (SoilLithologyTypes)int.Parse(sr.ReadLine());
                        cc[i].IsSubslab = sr.ReadLine() == "1";
                        cc[i].IsIndoor = sr.ReadLine() == "1";
                        cc[i].IsOutdoor = sr.ReadLine() == "1";
                        cc[i].IsBiodegradazione = sr.ReadLine() == "1";
                        cc[i].SampleDatetime = sr.ReadLine();
                        cc[i].SampleLocation = sr.ReadLine();
                        value = sr.ReadLine();
                        if (value != "-")
                            cc[i].ThresholdValueIndoor = decimal.Parse(value);
                        value = sr.ReadLine();
                        if (value != "-")
                            cc[i].ThresholdValueOutdoor = decimal.Parse(value);
                        value = sr.ReadLine();
                        if (value != "-")
                            cc[i].IsOverThresholdIndoor = value == "1";
                        value = sr.ReadLine();
                        if (value != "-")
                            cc[i].IsOverThresholdOutdoor = value == "1";
                    }
                    // Configurations are loaded unfiltered, whatever happened to their chemicals
                    // above.
                    simulation.LoadSelectedChemicals(cc.ToList());

                    BO.ExposureParameter[] ep = new BO.ExposureParameter[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < ep.Length; i++)
                    {
                        ep[i] = new BO.ExposureParameter();
                        ep[i].ExposureParameterType = (ExposureParameterTypes)int.Parse(sr.ReadLine());
                        ep[i].Name = sr.ReadLine();
                        value = sr.ReadLine();
                        ep[i].ChemicalName = string.IsNullOrWhiteSpace(value) ? null : value;
                        ep[i].Unit = sr.ReadLine();
                        ep[i].Environment = (EnvironmentTypes)int.Parse(sr.ReadLine());
                        ep[i].EnvironmentSubtype = (EnvironmentSubTypes)int.Parse(sr.ReadLine());
                        ep[i].Value = decimal.Parse(sr.ReadLine());

                        // Chemical-specific parameters are also resolved against the merged list.
                        ep[i].Chemical = ep[i].ChemicalName == null ? null : simulation.GetChemical(ep[i].ChemicalName);
                    }
                    simulation.LoadExposureParameters(ep);

                    BO.SiteCharacteristics[] sc = new BO.SiteCharacteristics[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < sc.Length; i++)
                    {
                        sc[i] = new BO.SiteCharacteristics();
                        sc[i].SiteCharacteristicType = (SiteCharacteristicTypes)int.Parse(sr.ReadLine());
                        sc[i].Location = (LocationTypes)int.Parse(sr.ReadLine());
                        value = sr.ReadLine();
                        if (value != "-")
                            sc[i].IsOffsite = value == "1";
                        value = sr.ReadLine();
                        if (value != "-")
                            sc[i].Environment = (EnvironmentTypes)int.Parse(value);
                        sc[i].Value = decimal.Parse(sr.ReadLine());
                        value = sr.ReadLine();
                        if (value != "-")
                            sc[i].ValueText = value;
                        sc[i].Symbol = sr.ReadLine();
                        sc[i].Unit = sr.ReadLine();
                    }
                    simulation.LoadSiteCharacteristics(sc);

                    BO.Alpha[] a = new BO.Alpha[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < a.Length; i++)
                    {
                        a[i] = new BO.Alpha();

                        value = sr.ReadLine();
                        if (value != "-")
                            a[i].DepthTypeApp = (DepthTypes)int.Parse(value);
                        value = sr.ReadLine();
                        if (value != "-")
                            a[i].SoilLithologyTypeApp = (SoilLithologyTypes)int.Parse(value);
                        a[i].IsSubslab = sr.ReadLine() == "1";
                        a[i].Value = decimal.Parse(sr.ReadLine());
                        a[i].IsBiodegradation = sr.ReadLine() == "1";
                    }
                    // Alpha rows are loaded as read, without filtering or merging.
                    simulation.LoadAlpha(a);

                    BO.ThresholdValue[] thresholds = new BO.ThresholdValue[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < thresholds.Length; i++)
                    {
                        thresholds[i] = new BO.ThresholdValue();
                        thresholds[i].ChemicalName = sr.ReadLine();
                        thresholds[i].Location = (LocationTypes)int.Parse(sr.ReadLine());
                        thresholds[i].Environment = (EnvironmentTypes)int.Parse(sr.ReadLine());
                        thresholds[i].Value = decimal.Parse(sr.ReadLine());
                        // Same name lookup as in 003, now against the merged chemical list.
                        thresholds[i].Chemical = thresholds[i].ChemicalName == null ? null : simulation.GetChemical(thresholds[i].ChemicalName);
                    }
                    // Keeps every row of any chemical that has at least one positive value. For
                    // example, rows X/indoor 0 and X/outdoor 5 are both kept, while a chemical Y
                    // whose rows are all 0 is dropped and may then be added back from the
                    // simulation by the merge.
                    var toKeepNames = thresholds.Where(c => c.Value > 0).Select(t => t.ChemicalName);
                    // ToArray runs the filter at once. toKeepNames is a deferred query over the
                    // array read above and is enumerated again for each row checked.
                    thresholds = thresholds.Where(c => toKeepNames.Contains(c.ChemicalName)).ToArray();
                    // Adds the simulation's threshold rows for names that no longer appear after
                    // filtering, as in the example above.
                    thresholds = MergeThresholdsWithDatabase(simulation, thresholds);
                    simulation.LoadThresholdValues(thresholds);

                    FixChemicalNames(simulation, chemicals);
                }

                // Null tells LoadSave that this reader has loaded the file.
                return null;
            }

            /// <summary>
            /// Saves the project.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="simulation">The simulation.</param>
            public void SaveProject(string filename, Simulation simulation)
            {
            }
        }

        /// <summary>
        /// Current layout, both read and written here: it matches 004 plus an IsDirtyInput flag, a
        /// Symbol line in each exposure parameter and a CAS line in each threshold. SaveProject
        /// writes fields in exactly the order LoadProject reads them, so any change on one side
        /// needs the matching change on the other.
        /// </summary>
        private class Serializer005 : IProjectSerializer
        {
            /// <summary>
            /// Written as the first line by SaveProject and used by LoadSave to recognise files
            /// this class has already loaded.
            /// </summary>
            public static string SerializerCode { get { return "005"; } }

            /// <summary>
            /// Loads the project.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="simulation">The simulation.</param>
            public string LoadProject(string filename, Simulation simulation)
            {
                string source, value;
                int intValue;

                using (var fi = new StreamReader(filename))
                {
                    source = fi.ReadToEnd();
                }

                source = new Encryption().Decrypt(source);
                // Reset before the code check, so an older file reaches its own reader with the
                // simulation already cleared.
                simulation.ResetSimulation();
                using (new CultureHandler("it-IT"))
                using (StringReader sr = new StringReader(source))
                {
                    value = sr.ReadLine();
                    // Returning the first line is how LoadSave learns the file is older; nothing
                    // after this point has run.
                    if (value != SerializerCode)
                        return value;

                    var calc = sr.ReadLine();
                    // Same FORI marker check as in the older readers; SaveProject writes it as the
                    // second line.
                    if (calc != "FORI")
                    {
                        throw new UserMessageException(Texts.Get("Fori.LoadSave.InvalidSaveFile"));
                    }

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.Location = null;
                    else
                        simulation.Location = (LocationTypes)intValue;

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.EnvironmentIndoor = null;
                    else
                        simulation.EnvironmentIndoor = (EnvironmentTypes)intValue;

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.EnvironmentOutdoor = null;
                    else
                        simulation.EnvironmentOutdoor = (EnvironmentTypes)intValue;

                    value = sr.ReadLine();
                    intValue = int.Parse(value);
                    if (intValue < 0)
                        simulation.EnvironmentOutdoorOffsite = null;
                    else
                        simulation.EnvironmentOutdoorOffsite = (EnvironmentTypes)intValue;

                    var defLength = sr.ReadLine();
                    var defMass = sr.ReadLine();
                    var defTime = sr.ReadLine();
                    simulation.DefaultUnit = GetUnit(
                        defLength,
                        defMass,
                        defTime,
                        MeasurementTypes.Flux);

                    var curLength = sr.ReadLine();
                    var curMass = sr.ReadLine();
                    var curTime = sr.ReadLine();
                    simulation.CurrentUnit = GetUnit(
                        curLength,
                        curMass,
                        curTime,
                        MeasurementTypes.Flux);

                    simulation.IsDirtyExposureExcel = sr.ReadLine() == "1";
                    // New in 005, directly after IsDirtyExposureExcel.
                    simulation.IsDirtyInput = sr.ReadLine() == "1";

                    BO.Chemical[] chemicals = new BO.Chemical[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < chemicals.Length; i++)
                    {
                        chemicals[i] = new BO.Chemical();
                        chemicals[i].Name = sr.ReadLine();
                        chemicals[i].Category = sr.ReadLine();
                        chemicals[i].CategoryIndex = int.Parse(sr.ReadLine());
                        value = sr.ReadLine();
                        if (value != "-")
                            chemicals[i].Rfc = decimal.Parse(value);
                        value = sr.ReadLine();
                        if (value != "-")
                            chemicals[i].Iur = decimal.Parse(value);
                        chemicals[i].IsToxic = sr.ReadLine() == "1";
                        chemicals[i].IsCancerogene = sr.ReadLine() == "1";
                        chemicals[i].IsMutagene = sr.ReadLine() == "1";
                        chemicals[i].IsBiodegradation = sr.ReadLine() == "1";
                    }
                    // Same filter and merge as in 004: only chemicals with Rfc or Iur set are
                    // kept, and the simulation's chemicals fill in the missing names.
                    chemicals = chemicals.Where(c => c.Rfc.HasValue || c.Iur.HasValue).ToArray();
                    chemicals = MergeChemicalsWithDatabase(simulation, chemicals);
                    simulation.LoadChemicals(chemicals);

                    BO.ChemicalConfiguration[] cc = new BO.ChemicalConfiguration[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < cc.Length; i++)
                    {
                        cc[i] = new BO.ChemicalConfiguration();
                        cc[i].ChemicalId = int.Parse(sr.ReadLine());
                        cc[i].ConfigurationId = int.Parse(sr.ReadLine());
                        var chemName = sr.ReadLine();
                        // Resolves against the filtered and merged list, as in 004.
                        cc[i].Chemical = simulation.GetChemical(chemName);
                        cc[i].SoilGasConcentration = decimal.Parse(sr.ReadLine());
                        cc[i].Depth = (DepthTypes)int.Parse(sr.ReadLine());
                        cc[i].SoilLithology = (SoilLithologyTypes)int.Parse(sr.ReadLine());
                        cc[i].IsSubslab = sr.ReadLine() == "1";
                        cc[i].IsIndoor = sr.ReadLine() == "1";
                        cc[i].IsOutdoor = sr.ReadLine() == "1";
                        cc[i].IsBiodegradazione = sr.ReadLine() == "1";
                        cc[i].SampleDatetime = sr.ReadLine();
                        cc[i].SampleLocation = sr.ReadLine();
                        value = sr.ReadLine();
                        if (value != "-")
                            cc[i].ThresholdValueIndoor = decimal.Parse(value);
                        value = sr.ReadLine();
                        if (value != "-")
                            cc[i].ThresholdValueOutdoor = decimal.Parse(value);
                        value = sr.ReadLine();
                        if (value != "-")
                            cc[i].IsOverThresholdIndoor = value == "1";
                        value = sr.ReadLine();
                        if (value != "-")
                            cc[i].IsOverThresholdOutdoor = value == "1";
                    }
                    simulation.LoadSelectedChemicals(cc.ToList());

                    // Each exposure parameter takes eight lines in this layout.
                    BO.ExposureParameter[] ep = new BO.ExposureParameter[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < ep.Length; i++)
                    {
                        ep[i] = new BO.ExposureParameter();
                        ep[i].ExposureParameterType = (ExposureParameterTypes)int.Parse(sr.ReadLine());
                        ep[i].Name = sr.ReadLine();
                        // Symbol is new in 005 and sits between Name and ChemicalName.
                        ep[i].Symbol = sr.ReadLine();
                        value = sr.ReadLine();
                        // Blank becomes null, the reverse of SaveProject writing a null
                        // ChemicalName as an empty line.
                        ep[i].ChemicalName = string.IsNullOrWhiteSpace(value) ? null : value;
                        ep[i].Unit = sr.ReadLine();
                        ep[i].Environment = (EnvironmentTypes)int.Parse(sr.ReadLine());
                        ep[i].EnvironmentSubtype = (EnvironmentSubTypes)int.Parse(sr.ReadLine());
                        ep[i].Value = decimal.Parse(sr.ReadLine());

                        ep[i].Chemical = ep[i].ChemicalName == null ? null : simulation.GetChemical(ep[i].ChemicalName);
                    }
                    simulation.LoadExposureParameters(ep);

                    BO.SiteCharacteristics[] sc = new BO.SiteCharacteristics[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < sc.Length; i++)
                    {
                        sc[i] = new BO.SiteCharacteristics();
                        sc[i].SiteCharacteristicType = (SiteCharacteristicTypes)int.Parse(sr.ReadLine());
                        sc[i].Location = (LocationTypes)int.Parse(sr.ReadLine());
                        value = sr.ReadLine();
                        if (value != "-")
                            sc[i].IsOffsite = value == "1";
                        value = sr.ReadLine();
                        if (value != "-")
                            sc[i].Environment = (EnvironmentTypes)int.Parse(value);
                        sc[i].Value = decimal.Parse(sr.ReadLine());
                        value = sr.ReadLine();
                        if (value != "-")
                            sc[i].ValueText = value;
                        sc[i].Symbol = sr.ReadLine();
                        sc[i].Unit = sr.ReadLine();
                    }
                    simulation.LoadSiteCharacteristics(sc);

                    // Alpha rows in the same five-line form as 003 and 004.
                    BO.Alpha[] a = new BO.Alpha[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < a.Length; i++)
                    {
                        a[i] = new BO.Alpha();

                        value = sr.ReadLine();
                        if (value != "-")
                            a[i].DepthTypeApp = (DepthTypes)int.Parse(value);
                        value = sr.ReadLine();
                        if (value != "-")
                            a[i].SoilLithologyTypeApp = (SoilLithologyTypes)int.Parse(value);
                        a[i].IsSubslab = sr.ReadLine() == "1";
                        a[i].Value = decimal.Parse(sr.ReadLine());
                        a[i].IsBiodegradation = sr.ReadLine() == "1";
                    }
                    simulation.LoadAlpha(a);

                    BO.ThresholdValue[] thresholds = new BO.ThresholdValue[int.Parse(sr.ReadLine())];
                    for (int i = 0; i < thresholds.Length; i++)
                    {
                        thresholds[i] = new BO.ThresholdValue();
                        thresholds[i].ChemicalName = sr.ReadLine();
                        // CAS is new in 005 and comes right after the chemical name.
                        thresholds[i].CAS = sr.ReadLine();
                        thresholds[i].Location = (LocationTypes)int.Parse(sr.ReadLine());
                        thresholds[i].Environment = (EnvironmentTypes)int.Parse(sr.ReadLine());
                        thresholds[i].Value = decimal.Parse(sr.ReadLine());
                        thresholds[i].Chemical = thresholds[i].ChemicalName == null ? null : simulation.GetChemical(thresholds[i].ChemicalName);
                    }
                    // Same positive-value filter and merge as in 004.
                    var toKeepNames = thresholds.Where(c => c.Value > 0).Select(t => t.ChemicalName);
                    thresholds = thresholds.Where(c => toKeepNames.Contains(c.ChemicalName)).ToArray();
                    thresholds = MergeThresholdsWithDatabase(simulation, thresholds);
                    simulation.LoadThresholdValues(thresholds);

                    FixChemicalNames(simulation, chemicals);
                }

                // Null tells LoadSave that this reader has loaded the file.
                return null;
            }

            /// <summary>
            /// Saves the project.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="simulation">The simulation.</param>
            public void SaveProject(string filename, Simulation simulation)
            {
                // The whole text is built in memory and encrypted as one string before the file is
                // opened, so a failure while building it leaves the existing file as it was.
                StringBuilder sb = new StringBuilder();
                using (new CultureHandler("it-IT"))
                using (StringWriter sw = new StringWriter(sb))
                {
                    // Code and marker come first, in the order every loader from 002 on checks
                    // them.
                    sw.WriteLine(SerializerCode);
                    sw.WriteLine("FORI");

                    // Unset enums are written as "-1", which the loaders turn back into null
                    // because it is negative.
                    sw.WriteLine(simulation.Location != null ?
                        ((int)simulation.Location).ToString() :
                        "-1");
                    sw.WriteLine(simulation.EnvironmentIndoor != null ?
                        ((int)simulation.EnvironmentIndoor).ToString() :
                        "-1");
                    sw.WriteLine(simulation.EnvironmentOutdoor != null ?
                        ((int)simulation.EnvironmentOutdoor).ToString() :
                        "-1");
                    sw.WriteLine(simulation.EnvironmentOutdoorOffsite != null ?
                        ((int)simulation.EnvironmentOutdoorOffsite).ToString() :
                        "-1");
                    // Only the three descriptions of each unit are stored; loading rebuilds both
                    // units as flux units from them.
                    sw.WriteLine(simulation.DefaultUnit.LengthUnitType.Description);
                    sw.WriteLine(simulation.DefaultUnit.MassUnitType.Description);
                    sw.WriteLine(simulation.DefaultUnit.TimeUnitType.Description);
                    sw.WriteLine(simulation.CurrentUnit.LengthUnitType.Description);
                    sw.WriteLine(simulation.CurrentUnit.MassUnitType.Description);
                    sw.WriteLine(simulation.CurrentUnit.TimeUnitType.Description);
                    // Booleans are written as "1" or "0"; the loaders read anything but "1" as
                    // false.
                    sw.WriteLine(simulation.IsDirtyExposureExcel ? "1" : "0");
                    sw.WriteLine(simulation.IsDirtyInput ? "1" : "0");

                    // Each list is written as its count followed by its records, and the loader
                    // sizes its array from that count.
                    var chemicals = simulation.GetChemicals();
                    sw.WriteLine(chemicals.Length.ToString());
                    for (int i = 0; i < chemicals.Length; i++)
                    {
                        Chemical ch = chemicals[i];
                        sw.WriteLine(ch.Name);
                        sw.WriteLine(ch.Category);
                        sw.WriteLine(ch.CategoryIndex.ToString());
                        // Decimals are written with ToString and read with decimal.Parse, both
                        // under the it-IT culture the program works in, so a file reads back the
                        // same on any machine.
                        sw.WriteLine(ch.Rfc != null ? ch.Rfc.Value.ToString() : "-");
                        sw.WriteLine(ch.Iur != null ? ch.Iur.Value.ToString() : "-");
                        sw.WriteLine(ch.IsToxic ? "1" : "0");
                        sw.WriteLine(ch.IsCancerogene ? "1" : "0");
                        sw.WriteLine(ch.IsMutagene ? "1" : "0");
                        sw.WriteLine(ch.IsBiodegradation ? "1" : "0");
                    }

                    // ToArray fixes the sequence once, so the count written matches the records
                    // written.
                    var cc = simulation.GetSelectedChemicals().ToArray();
                    sw.WriteLine(cc.Length.ToString());
                    for (int i = 0; i < cc.Length; i++)
                    {
                        ChemicalConfiguration c = cc[i];
                        sw.WriteLine(c.ChemicalId.ToString());
                        sw.WriteLine(c.ConfigurationId.ToString());
                        // Only the chemical's name is stored, and loading resolves it with
                        // GetChemical. Precondition: every configuration has a Chemical, since
                        // Name is read from it directly.
                        sw.WriteLine(c.Chemical.Name);
                        sw.WriteLine(c.SoilGasConcentration.ToString());
                        sw.WriteLine(((int)c.Depth).ToString());
                        sw.WriteLine(((int)c.SoilLithology).ToString());
                        sw.WriteLine(c.IsSubslab ? "1" : "0");
                        sw.WriteLine(c.IsIndoor ? "1" : "0");
                        sw.WriteLine(c.IsOutdoor ? "1" : "0");
                        sw.WriteLine(c.IsBiodegradazione ? "1" : "0");
                        // Keeps each field on one line: "\r" is removed and "\n" becomes "|", so
                        // "a\r\nb" is written as "a|b" and read back in that form. Null is written
                        // as an empty line.
                        sw.WriteLine(c.SampleDatetime?.Replace("\r", "").Replace("\n", "|") ?? "");
                        sw.WriteLine(c.SampleLocation?.Replace("\r", "").Replace("\n", "|") ?? "");
                        // A null threshold is written as "-", the marker the loaders test for.
                        sw.WriteLine(c.ThresholdValueIndoor != null ? c.ThresholdValueIndoor.Value.ToString() : "-");
                        sw.WriteLine(c.ThresholdValueOutdoor != null ? c.ThresholdValueOutdoor.Value.ToString() : "-");
                        // Nullable flags take three states: "1", "0", or "-" for unset.
                        sw.WriteLine(c.IsOverThresholdIndoor != null ? (c.IsOverThresholdIndoor.Value ? "1" : "0") : "-");
                        sw.WriteLine(c.IsOverThresholdOutdoor != null ? (c.IsOverThresholdOutdoor.Value ? "1" : "0") : "-");
                    }

                    // The exposure parameters are requested with all: true, and the array's length
                    // is written as the count.
                    var ep = simulation.GetExposureParameters(all: true);
                    sw.WriteLine(ep.Length.ToString());
                    for (int i = 0; i < ep.Length; i++)
                    {
                        ExposureParameter e = ep[i];
                        sw.WriteLine(((int)e.ExposureParameterType).ToString());
                        sw.WriteLine(e.Name);
                        sw.WriteLine(e.Symbol);
                        // A null ChemicalName is written as an empty line, which the loader reads
                        // back as null.
                        sw.WriteLine(e.ChemicalName);
                        sw.WriteLine(e.Unit);
                        sw.WriteLine(((int)e.Environment).ToString());
                        sw.WriteLine(((int)e.EnvironmentSubtype).ToString());
                        sw.WriteLine(e.Value.ToString());
                    }

                    var sc = simulation.GetSiteCharacteristics();
                    sw.WriteLine(sc.Length.ToString());
                    for (int i = 0; i < sc.Length; i++)
                    {
                        SiteCharacteristics s = sc[i];
                        sw.WriteLine(((int)s.SiteCharacteristicType).ToString());
                        sw.WriteLine(((int)s.Location).ToString());
                        // Optional fields use "-" for null, matching the loader's checks.
                        sw.WriteLine(s.IsOffsite != null ? (s.IsOffsite.Value ? "1" : "0") : "-");
                        sw.WriteLine(s.Environment != null ? ((int)s.Environment.Value).ToString() : "-");
                        sw.WriteLine(s.Value.ToString());
                        // "-" marks no text; the loader turns it back into null.
                        sw.WriteLine(s.ValueText == null ? "-" : s.ValueText);
                        sw.WriteLine(s.Symbol);
                        sw.WriteLine(s.Unit);
                    }

                    // The writer reads DepthType and SoilLithologyType, while the loader assigns
                    // DepthTypeApp and SoilLithologyTypeApp from the same lines.
                    var alphas = simulation.GetAlphaAll();
                    sw.WriteLine(alphas.Length.ToString());
                    for (int i = 0; i < alphas.Length; i++)
                    {
                        Alpha a = alphas[i];
                        // Unset depth or lithology is written as "-".
                        sw.WriteLine(
                            a.DepthType != null ? ((int)a.DepthType).ToString() : "-");
                        sw.WriteLine(
                            a.SoilLithologyType != null ? ((int)a.SoilLithologyType).ToString() : "-");
                        sw.WriteLine(a.IsSubslab ? "1" : "0");
                        sw.WriteLine(a.Value.ToString());
                        sw.WriteLine(a.IsBiodegradation ? "1" : "0");
                    }

                    // Rows are written as they are; the filter on positive values and the merge
                    // happen only when the file is loaded.
                    var thrs = simulation.GetThresholdValues();
                    sw.WriteLine(thrs.Length.ToString());
                    for (int i = 0; i < thrs.Length; i++)
                    {
                        ThresholdValue t = thrs[i];
                        sw.WriteLine(t.ChemicalName);
                        // CAS goes right after the name, the position the 005 loader reads it
                        // from.
                        sw.WriteLine(t.CAS);
                        sw.WriteLine(((int)t.Location).ToString());
                        sw.WriteLine(((int)t.Environment).ToString());
                        sw.WriteLine(t.Value.ToString());
                    }
                }

                // The whole text is encrypted as one block; the loaders pass the complete file
                // text to Decrypt.
                var result = new Encryption().Encrypt(sb.ToString());

                // append: false replaces any earlier content of the file.
                using (StreamWriter sw = new StreamWriter(filename, append: false))
                {
                    sw.Write(result);
                    sw.Flush();
                }
            }
        }
    }
}
