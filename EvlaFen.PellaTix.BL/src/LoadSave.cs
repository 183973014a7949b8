namespace EvlaFen.PellaTix.BL
{
    using System;
    using System.Linq;
    using System.IO;
    using System.Text;
    using EvlaFen.Common;
    using EvlaFen.Common.BL.BO;
    using System.Collections.Generic;
    using EvlaFen.Common.BL.BO.Units;

    /// <summary>Load and Save of a Project File.</summary>
    public class LoadSave
    {
        /// <summary> The current serializer.</summary>
        private static IProjectSerializer CurrentSerializer = new Serializer005();

        /// <summary>Project serializer interface.</summary>
        interface IProjectSerializer
        {
            /// <summary>Loads a project.</summary>
            /// <param name="filename">  The filename.</param>
            /// <param name="simulation">The simulation.</param>
            /// <returns>A string.</returns>
            string LoadProject(string filename, Simulation simulation);

            /// <summary>Saves a project.</summary>
            /// <param name="filename">  The filename.</param>
            /// <param name="simulation">The simulation.</param>
            void SaveProject(string filename, Simulation simulation);
        }

        /// <summary>Serializer 001.</summary>
        class Serializer001 : IProjectSerializer
        {
            /// <summary>The serializer code.</summary>
            public static string SerializerCode { get { return "001"; } }

            /// <summary>Loads a project.</summary>
            /// <param name="filename">  The filename.</param>
            /// <param name="simulation">The simulation.</param>
            /// <returns>A string.</returns>
            public string LoadProject(string filename, Simulation simulation)
            {
                // The decrypted text is needed as one string, so the file is read to the end first
                // and only then handed to Decrypt. Nothing is parsed from the raw file.
                string data;
                // Disposing the StreamReader closes the file before decryption and parsing begin,
                // so the file is not held open while the simulation is filled, even if parsing
                // later throws.
                using (var file = new StreamReader(filename))
                {
                    data = file.ReadToEnd();
                }

                // Decryption happens before ResetSimulation, so if Decrypt throws, the exception
                // leaves this method before the simulation has been touched.
                data = new Encryption().Decrypt(data);

                // The simulation is reset before the version check. A file in another version
                // therefore still clears the project, and the caller loads it again with the
                // matching serializer.
                simulation.ResetSimulation();

                // int.Parse and decimal.Parse are called without a format provider and so use the
                // current culture, which means every parse must stay inside this CultureHandler
                // scope. A return from inside the block still disposes the reader first and then
                // the handler.
                using (new CultureHandler("it-IT"))
                using (var reader = new StringReader(data))
                {
                    // The first line of the decrypted text is the version code, compared as an
                    // exact string. For example, "001" matches but " 001" or "1" does not.
                    var readLine = reader.ReadLine();
                    // A first line that does not match is passed back as the file's version code.
                    // Nothing below it is read.
                    if (readLine != SerializerCode)
                        return readLine;

                    // Each header value is one integer per line, read in the order location,
                    // indoor environment, outdoor environment.
                    readLine = reader.ReadLine();
                    // int.Parse throws on a blank or non-numeric line, and nothing in this method
                    // catches it, so the exception reaches the caller with the simulation already
                    // reset and partly filled. Example: "2" gives (LocationTypes)2, and "-1" gives
                    // null.
                    var int_value = int.Parse(readLine);
                    // A negative number stands for "not set". Any number of zero or more is cast
                    // to the enum without a range check.
                    simulation.Location = int_value >= 0 ? (LocationTypes)int_value : (LocationTypes?)null;

                    readLine = reader.ReadLine();
                    int_value = int.Parse(readLine);
                    // The same sign rule as for Location applies: "-3" also gives null, since
                    // every negative number counts as unset.
                    simulation.EnvironmentIndoor = int_value >= 0 ? (EnvironmentTypes)int_value : (EnvironmentTypes?)null;

                    readLine = reader.ReadLine();
                    int_value = int.Parse(readLine);
                    // The outdoor environment is the last header value in this version. Version
                    // 003 adds an off-site one after it.
                    simulation.EnvironmentOutdoor = int_value >= 0 ? (EnvironmentTypes)int_value : (EnvironmentTypes?)null;

                    readLine = reader.ReadLine();
                    // The count gives how many fixed-length records follow. Each record is a run
                    // of lines in a fixed order, so one line too many or too few shifts every
                    // field after it.
                    int n_chem = int.Parse(readLine);
                    // With a count of 0 the body never runs, and the next line read is the one
                    // checked for the ALPHA marker.
                    for (int i = 0; i < n_chem; i++)
                    {
                        // A new configuration is built for each record and is added to the
                        // simulation only once all its lines have been read.
                        var sc = new ChemicalConfiguration();
                        // The id comes from the file and is stored as read, separately from the
                        // name lookup that follows.
                        sc.ChemicalId = int.Parse(reader.ReadLine());

                        var chemName = reader.ReadLine();
                        // A version 001 file carries no chemical list, so the name is resolved
                        // against whatever chemicals the simulation holds after ResetSimulation.
                        sc.Chemical = simulation.GetChemical(chemName);

                        sc.ConfigurationId = int.Parse(reader.ReadLine());
                        // Depth is a plain integer cast without a range check. Unlike the header
                        // values, it has no negative-means-unset rule.
                        sc.Depth = (DepthTypes)int.Parse(reader.ReadLine());
                        // Each flag is true only for the exact text "1". "0", a blank line or any
                        // other text gives false.
                        sc.IsIndoor = reader.ReadLine() == "1";
                        sc.IsOutdoor = reader.ReadLine() == "1";
                        sc.IsSubslab = reader.ReadLine() == "1";
                        // Sample date and location are kept as raw text. No date parsing takes
                        // place, so any string, including an empty one, is accepted.
                        sc.SampleDatetime = reader.ReadLine();
                        sc.SampleLocation = reader.ReadLine();
                        // The concentration is required: a blank line here makes decimal.Parse
                        // throw rather than leaving the value unset.
                        sc.SoilGasConcentration = decimal.Parse(reader.ReadLine());

                        readLine = reader.ReadLine();
                        // In this version a blank line means the value is missing and the property
                        // is left unset. From version 003 on, "-" is used for this.
                        if (!string.IsNullOrWhiteSpace(readLine))
                            sc.ThresholdValueIndoor = decimal.Parse(readLine);

                        readLine = reader.ReadLine();
                        if (!string.IsNullOrWhiteSpace(readLine))
                            sc.ThresholdValueOutdoor = decimal.Parse(readLine);

                        // For the two over-threshold flags, a non-blank line always gives a value:
                        // "1" sets true, and "0" or any other text sets false. Only a blank line
                        // leaves the flag unset.
                        readLine = reader.ReadLine();
                        if (!string.IsNullOrWhiteSpace(readLine))
                            sc.IsOverThresholdIndoor = readLine == "1";

                        readLine = reader.ReadLine();
                        if (!string.IsNullOrWhiteSpace(readLine))
                            sc.IsOverThresholdOutdoor = readLine == "1";

                        // In this version lithology is the last line of each record, after the
                        // threshold fields. From version 003 on it follows depth instead.
                        sc.SoilLithology = (SoilLithologyTypes)int.Parse(reader.ReadLine());

                        // Records are added one at a time, so a parse failure in a later record
                        // leaves the earlier ones in the simulation.
                        simulation.AddSelectedChemical(sc);
                    }

                    // Alpha
                    var line = reader.ReadLine();
                    // The alpha block is optional. If the line after the chemicals is not "ALPHA",
                    // nothing more is read.
                    if (line == "ALPHA")
                    {
                        line = reader.ReadLine();
                        // The block ends only at a literal "ENDALPHA" line. A file that ends
                        // before that line makes Split throw on a null line.
                        while (line != "ENDALPHA")
                        {
                            // Example: "2|-1|1|3" gives depth 2, lithology null, subslab true and
                            // alpha 3. A line with fewer than four fields makes the indexing below
                            // throw.
                            var txtAlpha = line.Split('|');
                            // Fields are separated by "|", in the order depth, lithology, subslab,
                            // value. In a depth or lithology field, "-1" means "any".
                            DepthTypes? depth = txtAlpha[0] != "-1" ? (DepthTypes?)int.Parse(txtAlpha[0]) : null;
                            SoilLithologyTypes? soilLith = txtAlpha[1] != "-1" ? (SoilLithologyTypes?)int.Parse(txtAlpha[1]) : null;
                            // Subslab, like the record flags, is true only for the exact text "1".
                            bool subslab = txtAlpha[2] == "1";
                            decimal alpha = decimal.Parse(txtAlpha[3]);

                            // Version 001 has no biodegradation flag, so every alpha value is
                            // stored as not biodegrading.
                            simulation.SetAlphaValue(depth, soilLith, false, subslab, alpha);
                            // The next line is read at the end of the body so that the while
                            // condition tests it before it is split.
                            line = reader.ReadLine();
                        }
                    }
                }

                // Returning null tells LoadProject that this serializer recognised the code and
                // read the file.
                return null;
            }

            /// <summary>Saves a project.</summary>
            /// <param name="filename">  The filename.</param>
            /// <param name="simulation">The simulation.</param>
            public void SaveProject(string filename, Simulation simulation)
            {
                //not needed
            }
        }

        /// <summary>Serializer 002.</summary>
        class Serializer002 : IProjectSerializer
        {
            /// <summary>The serializer code.</summary>
            public static string SerializerCode { get { return "002"; } }

            /// <summary>Loads a project.</summary>
            /// <param name="filename">  The filename.</param>
            /// <param name="simulation">The simulation.</param>
            /// <returns>A string.</returns>
            public string LoadProject(string filename, Simulation simulation)
            {
                // Reading, decryption and reset follow the same order as in version 001: the whole
                // file is read, then decrypted, then the simulation is reset.
                string data;
                using (var file = new StreamReader(filename))
                {
                    data = file.ReadToEnd();
                }

                data = new Encryption().Decrypt(data);

                simulation.ResetSimulation();

                using (new CultureHandler("it-IT"))
                using (var reader = new StringReader(data))
                {
                    var readLine = reader.ReadLine();
                    if (readLine != SerializerCode)
                        return readLine;

                    // From version 002 on, the second line must be "SG". Any other value rejects
                    // the file with a message the user can read.
                    if (reader.ReadLine() != "SG")
                        throw new UserMessageException(Texts.Get("PellaTix.LoadSave.InvalidSaveFile"));

                    // Apart from the marker line above, the header that follows has the same three
                    // integer lines as version 001.
                    readLine = reader.ReadLine();
                    var int_value = int.Parse(readLine);
                    simulation.Location = int_value >= 0 ? (LocationTypes)int_value : (LocationTypes?)null;

                    readLine = reader.ReadLine();
                    int_value = int.Parse(readLine);
                    simulation.EnvironmentIndoor = int_value >= 0 ? (EnvironmentTypes)int_value : (EnvironmentTypes?)null;

                    readLine = reader.ReadLine();
                    int_value = int.Parse(readLine);
                    simulation.EnvironmentOutdoor = int_value >= 0 ? (EnvironmentTypes)int_value : (EnvironmentTypes?)null;

                    readLine = reader.ReadLine();
                    // The selected-chemical count comes right after the header. Version 002 still
                    // has no chemical list or unit lines before it.
                    int n_chem = int.Parse(readLine);
                    for (int i = 0; i < n_chem; i++)
                    {
                        var sc = new ChemicalConfiguration();
                        sc.ChemicalId = int.Parse(reader.ReadLine());

                        var chemName = reader.ReadLine();
                        sc.Chemical = simulation?.GetChemical(chemName);

                        // In this version the configuration id follows the name. From version 003
                        // on it comes before the name.
                        sc.ConfigurationId = int.Parse(reader.ReadLine());
                        sc.Depth = (DepthTypes)int.Parse(reader.ReadLine());
                        sc.IsIndoor = reader.ReadLine() == "1";
                        sc.IsOutdoor = reader.ReadLine() == "1";
                        // Version 002 adds this flag between IsOutdoor and IsSubslab, which moves
                        // every later field down by one line compared with version 001.
                        sc.IsBiodegradazione = reader.ReadLine() == "1";
                        sc.IsSubslab = reader.ReadLine() == "1";
                        sc.SampleDatetime = reader.ReadLine();
                        sc.SampleLocation = reader.ReadLine();
                        // The concentration is still required here, while the four fields after it
                        // keep the blank-means-unset rule of version 001.
                        sc.SoilGasConcentration = decimal.Parse(reader.ReadLine());
                        readLine = reader.ReadLine();
                        if (!string.IsNullOrWhiteSpace(readLine))
                            sc.ThresholdValueIndoor = decimal.Parse(readLine);

                        readLine = reader.ReadLine();
                        if (!string.IsNullOrWhiteSpace(readLine))
                            sc.ThresholdValueOutdoor = decimal.Parse(readLine);

                        readLine = reader.ReadLine();
                        if (!string.IsNullOrWhiteSpace(readLine))
                            sc.IsOverThresholdIndoor = readLine == "1";

                        readLine = reader.ReadLine();
                        if (!string.IsNullOrWhiteSpace(readLine))
                            sc.IsOverThresholdOutdoor = readLine == "1";

                        // Lithology remains the last line of the record, so a version 002 record
                        // is one line longer than a version 001 record: sixteen lines instead of
                        // fifteen.
                        sc.SoilLithology = (SoilLithologyTypes)int.Parse(reader.ReadLine());

                        // As in version 001, each record is added to the simulation as soon as it
                        // has been read.
                        simulation.AddSelectedChemical(sc);
                    }

                    // Alpha
                    var line = reader.ReadLine();
                    // The optional ALPHA block uses the same start and end markers as in version
                    // 001. Only the number of fields inside each line changes.
                    if (line == "ALPHA")
                    {
                        line = reader.ReadLine();
                        while (line != "ENDALPHA")
                        {
                            // Example: "1|-1|0|1|2" gives depth 1, lithology null, subslab false,
                            // biodegradation true and alpha 2. A version 001 line of four fields
                            // would throw at the fifth index.
                            var txtAlpha = line.Split('|');
                            DepthTypes? depth = txtAlpha[0] != "-1" ? (DepthTypes?)int.Parse(txtAlpha[0]) : null;
                            SoilLithologyTypes? soilLith = txtAlpha[1] != "-1" ? (SoilLithologyTypes?)int.Parse(txtAlpha[1]) : null;
                            bool subslab = txtAlpha[2] == "1";
                            // Version 002 adds a biodegradation field, so the value moves to the
                            // fifth position.
                            bool biodeg = txtAlpha[3] == "1";
                            decimal alpha = decimal.Parse(txtAlpha[4]);

                            // The biodegradation flag read from the file is passed on here, where
                            // version 001 always passes false.
                            simulation.SetAlphaValue(depth, soilLith, biodeg, subslab, alpha);
                            line = reader.ReadLine();
                        }
                    }
                }

                return null;
            }

            /// <summary>Saves a project.</summary>
            /// <param name="filename">  The filename.</param>
            /// <param name="simulation">The simulation.</param>
            public void SaveProject(string filename, Simulation simulation)
            {
                //not needed
            }
        }

        /// <summary>
        /// Reads version 003 files. The selected chemicals are preceded by unit settings, a dirty
        /// flag and the project's own chemical list. They are followed by counted sections for
        /// exposure parameters, site characteristics, alpha values and thresholds, and each section
        /// is loaded as a whole array after its loop.
        /// </summary>
        class Serializer003 : IProjectSerializer
        {
            /// <summary>
            /// Compared with the first decrypted line, and matched in LoadProject against the code
            /// returned by CurrentSerializer.
            /// </summary>
            public static string SerializerCode { get { return "003"; } }

            public string LoadProject(string filename, Simulation simulation)
            {
                string data;
                // As in every serializer here, the file is read whole and decrypted, and the
                // simulation is reset before the code check.
                using (var file = new StreamReader(filename))
                {
                    data = file.ReadToEnd();
                }

                data = new Encryption().Decrypt(data);

                simulation.ResetSimulation();

                using (new CultureHandler("it-IT"))
                using (var reader = new StringReader(data))
                {
                    var readLine = reader.ReadLine();
                    if (readLine != SerializerCode)
                        return readLine;

                    // The "SG" marker is checked only after the version code matches, so a file
                    // with a different code is passed back rather than rejected.
                    if (reader.ReadLine() != "SG")
                        throw new UserMessageException(Texts.Get("PellaTix.LoadSave.InvalidSaveFile"));

                    // The header now has four integer lines, the fourth being the off-site outdoor
                    // environment. Each of them uses the negative-means-unset rule.
                    readLine = reader.ReadLine();
                    var int_value = int.Parse(readLine);
                    simulation.Location = int_value >= 0 ? (LocationTypes)int_value : (LocationTypes?)null;

                    readLine = reader.ReadLine();
                    int_value = int.Parse(readLine);
                    simulation.EnvironmentIndoor = int_value >= 0 ? (EnvironmentTypes)int_value : (EnvironmentTypes?)null;

                    readLine = reader.ReadLine();
                    int_value = int.Parse(readLine);
                    simulation.EnvironmentOutdoor = int_value >= 0 ? (EnvironmentTypes)int_value : (EnvironmentTypes?)null;

                    readLine = reader.ReadLine();
                    int_value = int.Parse(readLine);
                    // Version 003 adds the off-site outdoor environment after the outdoor one.
                    simulation.EnvironmentOutdoorOffsite = int_value >= 0 ? (EnvironmentTypes)int_value : (EnvironmentTypes?)null;

                    // Length, mass and time names are read as raw lines and resolved together by
                    // Unit.GetUnit into one unit object.
                    var dLengthUnitName = reader.ReadLine();
                    var dMassUnitName = reader.ReadLine();
                    var dTimeUnitName = reader.ReadLine();

                    // The three unit lines hold the names written by the save. Their order, length
                    // then mass then time, must match the order used there.
                    simulation.DefaultUnit = Unit.GetUnit(dLengthUnitName, dMassUnitName, dTimeUnitName);

                    // The current unit uses the same three-line layout and follows the default
                    // unit directly.
                    var cLengthUnitName = reader.ReadLine();
                    var cMassUnitName = reader.ReadLine();
                    var cTimeUnitName = reader.ReadLine();

                    simulation.CurrentUnit = Unit.GetUnit(cLengthUnitName, cMassUnitName, cTimeUnitName);

                    // This single flag line sits between the units and the chemical count. Version
                    // 005 adds a second flag after it.
                    simulation.IsDirtyExposureExcel = reader.ReadLine() == "1";

                    ///Chemicals
                    var nChem = int.Parse(reader.ReadLine());
                    // From version 003 on, the project stores its own chemical list, and this list
                    // is loaded before the selected chemicals. The GetChemical calls that follow
                    // resolve names against it.
                    var chems = new Chemical[nChem];
                    // Each chemical record has nine lines: name, category, category index, Rfc,
                    // Iur and four flags.
                    for (int i = 0; i < chems.Length; i++)
                    {
                        chems[i] = new Chemical();
                        chems[i].Name = reader.ReadLine();
                        chems[i].Category = reader.ReadLine();
                        // The category index is required. A blank or "-" line makes int.Parse
                        // throw, because "-" is the missing marker only for Rfc and Iur.
                        chems[i].CategoryIndex = int.Parse(reader.ReadLine());

                        readLine = reader.ReadLine();
                        // "-" marks a missing value and leaves the nullable property unset.
                        if (readLine != "-")
                            chems[i].Rfc = decimal.Parse(readLine);

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            chems[i].Iur = decimal.Parse(readLine);

                        // The four flags use "1" for true, and any other text gives false. They
                        // are never left unset.
                        chems[i].IsToxic = reader.ReadLine() == "1";
                        chems[i].IsCancerogene = reader.ReadLine() == "1";
                        chems[i].IsMutagene = reader.ReadLine() == "1";
                        chems[i].IsBiodegradation = reader.ReadLine() == "1";
                    }

                    // The whole array is passed in one call after the loop, so a parse failure
                    // inside the loop hands no partial chemical list to the simulation.
                    simulation.LoadChemicals(chems);

                    ////Selected Chemicals
                    var nSelChem = int.Parse(reader.ReadLine());
                    // A selected-chemical record here has sixteen lines, in a different order from
                    // versions 001 and 002: the ids first, then name, concentration, depth,
                    // lithology, the four flags, the two sample texts and the four optional
                    // threshold fields.
                    var selChems = new ChemicalConfiguration[nSelChem];
                    for (int i = 0; i < selChems.Length; i++)
                    {
                        selChems[i] = new ChemicalConfiguration();
                        // ChemicalId comes before ConfigurationId here, and both are required
                        // integers.
                        selChems[i].ChemicalId = int.Parse(reader.ReadLine());

                        ////ConfigurationId
                        selChems[i].ConfigurationId = int.Parse(reader.ReadLine());

                        ////Nome Chimico
                        var chemName = reader.ReadLine();
                        // GetChemical runs after LoadChemicals, so the name is resolved against
                        // the chemicals read from this file.
                        selChems[i].Chemical = simulation.GetChemical(chemName);
                        selChems[i].SoilGasConcentration = decimal.Parse(reader.ReadLine());
                        // Depth and lithology sit together right after the concentration and are
                        // cast without a range check.
                        selChems[i].Depth = (DepthTypes)int.Parse(reader.ReadLine());
                        selChems[i].SoilLithology = (SoilLithologyTypes)int.Parse(reader.ReadLine());
                        selChems[i].IsSubslab = reader.ReadLine() == "1";
                        selChems[i].IsIndoor = reader.ReadLine() == "1";
                        selChems[i].IsOutdoor = reader.ReadLine() == "1";
                        selChems[i].IsBiodegradazione = reader.ReadLine() == "1";
                        // The sample texts may be empty lines. They are then stored as empty
                        // strings, not left unset.
                        selChems[i].SampleDatetime = reader.ReadLine();
                        selChems[i].SampleLocation = reader.ReadLine();

                        // From this version on, only "-" marks a missing value. A blank line is
                        // not treated as missing and makes decimal.Parse throw.
                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            selChems[i].ThresholdValueIndoor = decimal.Parse(readLine);
                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            selChems[i].ThresholdValueOutdoor = decimal.Parse(readLine);

                        readLine = reader.ReadLine();
                        // Any line other than "-" sets the flag: "1" gives true, and "0" or any
                        // other text gives false.
                        if (readLine != "-")
                            selChems[i].IsOverThresholdIndoor = readLine == "1";

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            selChems[i].IsOverThresholdOutdoor = readLine == "1";
                    }

                    // The selected chemicals are passed as a list in one call, after every record
                    // has been read.
                    simulation.LoadSelectedChemicals(selChems.ToList());

                    ////Exposure Parameters All
                    var nExpParams = int.Parse(reader.ReadLine());
                    var expParams = new ExposureParameter[nExpParams];
                    for (int i = 0; i < expParams.Length; i++)
                    {
                        // Each exposure parameter record has seven lines in this version: type,
                        // name, chemical name, unit, environment, subtype and value.
                        expParams[i] = new ExposureParameter();
                        expParams[i].ExposureParameterType = (ExposureParameterTypes)int.Parse(reader.ReadLine());
                        expParams[i].Name = reader.ReadLine();
                        readLine = reader.ReadLine();
                        // A blank chemical name means the parameter applies to all chemicals. In
                        // that case it is stored as null, so no chemical lookup is made.
                        expParams[i].ChemicalName = string.IsNullOrWhiteSpace(readLine) ? null : readLine;
                        // The unit is stored as the raw text line. It does not go through
                        // Unit.GetUnit like the project units.
                        expParams[i].Unit = reader.ReadLine();
                        expParams[i].Environment = (EnvironmentTypes)int.Parse(reader.ReadLine());
                        expParams[i].EnvironmentSubtype = (EnvironmentSubTypes)int.Parse(reader.ReadLine());
                        // Value is required, and it has no "-" marker.
                        expParams[i].Value = decimal.Parse(reader.ReadLine());

                        // The lookup runs after LoadChemicals, so it resolves against this file's
                        // chemicals. A null name skips the lookup and leaves Chemical null.
                        expParams[i].Chemical = expParams[i].ChemicalName == null ? null : simulation.GetChemical(expParams[i].ChemicalName);
                    }

                    simulation.LoadExposureParameters(expParams);

                    ////Site Characteristicss
                    var nSiteChs = int.Parse(reader.ReadLine());
                    var siteChs = new SiteCharacteristics[nSiteChs];
                    for (int i = 0; i < siteChs.Length; i++)
                    {
                        // Each site characteristic takes eight lines. IsOffsite, Environment and
                        // ValueText may be "-", and the others are required.
                        siteChs[i] = new SiteCharacteristics();
                        siteChs[i].SiteCharacteristicType = (SiteCharacteristicTypes)int.Parse(reader.ReadLine());
                        // Location here is a required integer cast. Unlike the header Location,
                        // there is no negative-means-unset rule.
                        siteChs[i].Location = (LocationTypes)int.Parse(reader.ReadLine());

                        readLine = reader.ReadLine();
                        // IsOffsite has three states: "-" leaves it unset, "1" sets true, and any
                        // other text sets false.
                        if (readLine != "-")
                            siteChs[i].IsOffsite = readLine == "1";

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            siteChs[i].Environment = (EnvironmentTypes)int.Parse(readLine);

                        // A decimal Value line is read in every record, even when a text value
                        // follows.
                        siteChs[i].Value = decimal.Parse(reader.ReadLine());

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            siteChs[i].ValueText = readLine;

                        siteChs[i].Symbol = reader.ReadLine();
                        siteChs[i].Unit = reader.ReadLine();
                    }

                    simulation.LoadSiteCharacteristics(siteChs);

                    //Alpha
                    var nAlpha = int.Parse(reader.ReadLine());
                    // From version 003 on, alpha is a counted list of records rather than the
                    // "ALPHA" block used before. "-" in depth or lithology leaves that property
                    // unset.
                    var alpha = new Alpha[nAlpha];
                    for (int i = 0; i < alpha.Length; i++)
                    {
                        // Each alpha record takes five lines: depth, lithology, subslab, value and
                        // biodegradation. Example: the lines "-", "2", "1", "4", "0" leave depth
                        // unset and give lithology 2, subslab true, value 4 and biodegradation
                        // false.
                        alpha[i] = new Alpha();
                        readLine = reader.ReadLine();
                        // Only "-" leaves the depth unset. "-1", the "any" marker of the older
                        // ALPHA block, would be cast to a DepthTypes value here.
                        if (readLine != "-")
                            alpha[i].DepthTypeApp = (DepthTypes)int.Parse(readLine);

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            alpha[i].SoilLithologyTypeApp = (SoilLithologyTypes)int.Parse(readLine);

                        alpha[i].IsSubslab = reader.ReadLine() == "1";
                        alpha[i].Value = decimal.Parse(reader.ReadLine());
                        alpha[i].IsBiodegradation = reader.ReadLine() == "1";
                    }

                    // Alpha values go to the simulation in one LoadAlpha call, whereas versions
                    // 001 and 002 call SetAlphaValue once per line.
                    simulation.LoadAlpha(alpha);


                    ///Threshold
                    var nThreshold = int.Parse(reader.ReadLine());
                    // Each threshold record takes four lines: chemical name, location, environment
                    // and value. None of them has a missing marker.
                    var thresholds = new ThresholdValue[nThreshold];
                    for (int i = 0; i < thresholds.Length; i++)
                    {
                        thresholds[i] = new ThresholdValue();
                        // A blank line is kept here as an empty string, unlike in exposure
                        // parameters, so it still goes through GetChemical.
                        thresholds[i].ChemicalName = reader.ReadLine();
                        thresholds[i].Location = (LocationTypes)int.Parse(reader.ReadLine());
                        thresholds[i].Environment = (EnvironmentTypes)int.Parse(reader.ReadLine());
                        thresholds[i].Value = decimal.Parse(reader.ReadLine());
                        thresholds[i].Chemical = thresholds[i].ChemicalName == null ? null : simulation.GetChemical(thresholds[i].ChemicalName);
                    }

                    simulation.LoadThresholdValues(thresholds);
                }

                // Returning null marks a successful read. LoadProject then sets a unit warning if
                // the default and current units differ.
                return null;
            }

            public void SaveProject(string filename, Simulation simulation)
            {
                //not needed
            }
        }

        /// <summary>
        /// Reads version 004 files. The line layout is the same as in version 003. The difference
        /// lies in the processing after parsing: chemicals with neither Rfc nor Iur are dropped,
        /// chemicals and thresholds are merged in from the simulation, and thresholds are dropped
        /// for chemicals whose entries are all zero.
        /// </summary>
        class Serializer004 : IProjectSerializer
        {
            public static string SerializerCode { get { return "004"; } }

            public string LoadProject(string filename, Simulation simulation)
            {
                string data;
                using (var file = new StreamReader(filename))
                {
                    data = file.ReadToEnd();
                }

                data = new Encryption().Decrypt(data);

                simulation.ResetSimulation();

                using (new CultureHandler("it-IT"))
                using (var reader = new StringReader(data))
                {
                    // The same code comparison and "SG" marker check as in version 003 apply.
                    var readLine = reader.ReadLine();
                    if (readLine != SerializerCode)
                        return readLine;

                    if (reader.ReadLine() != "SG")
                        throw new UserMessageException(Texts.Get("PellaTix.LoadSave.InvalidSaveFile"));

                    readLine = reader.ReadLine();
                    var int_value = int.Parse(readLine);
                    simulation.Location = int_value >= 0 ? (LocationTypes)int_value : (LocationTypes?)null;

                    readLine = reader.ReadLine();
                    int_value = int.Parse(readLine);
                    simulation.EnvironmentIndoor = int_value >= 0 ? (EnvironmentTypes)int_value : (EnvironmentTypes?)null;

                    readLine = reader.ReadLine();
                    int_value = int.Parse(readLine);
                    simulation.EnvironmentOutdoor = int_value >= 0 ? (EnvironmentTypes)int_value : (EnvironmentTypes?)null;

                    readLine = reader.ReadLine();
                    int_value = int.Parse(readLine);
                    simulation.EnvironmentOutdoorOffsite = int_value >= 0 ? (EnvironmentTypes)int_value : (EnvironmentTypes?)null;

                    var dLengthUnitName = reader.ReadLine();
                    var dMassUnitName = reader.ReadLine();
                    var dTimeUnitName = reader.ReadLine();

                    simulation.DefaultUnit = Unit.GetUnit(dLengthUnitName, dMassUnitName, dTimeUnitName);

                    var cLengthUnitName = reader.ReadLine();
                    var cMassUnitName = reader.ReadLine();
                    var cTimeUnitName = reader.ReadLine();

                    simulation.CurrentUnit = Unit.GetUnit(cLengthUnitName, cMassUnitName, cTimeUnitName);

                    simulation.IsDirtyExposureExcel = reader.ReadLine() == "1";

                    ///Chemicals
                    var nChem = int.Parse(reader.ReadLine());
                    var chems = new Chemical[nChem];
                    for (int i = 0; i < chems.Length; i++)
                    {
                        chems[i] = new Chemical();
                        chems[i].Name = reader.ReadLine();
                        chems[i].Category = reader.ReadLine();
                        chems[i].CategoryIndex = int.Parse(reader.ReadLine());

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            chems[i].Rfc = decimal.Parse(readLine);

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            chems[i].Iur = decimal.Parse(readLine);

                        chems[i].IsToxic = reader.ReadLine() == "1";
                        chems[i].IsCancerogene = reader.ReadLine() == "1";
                        chems[i].IsMutagene = reader.ReadLine() == "1";
                        chems[i].IsBiodegradation = reader.ReadLine() == "1";
                    }

                    //load chemicals only if excel data are present
                    chems = chems.Where(c => c.Rfc.HasValue || c.Iur.HasValue).ToArray();
                    // The merge reads the simulation's current chemicals, so it must run before
                    // LoadChemicals replaces them. It only adds names that are absent from the
                    // file. A name saved in the file keeps the file's values.
                    chems = MergeChemicalsWithDatabase(simulation, chems);

                    // Example: the file holds A with Rfc set and B with neither value, and the
                    // simulation holds A and C. The filter drops B, the merge adds C, and
                    // LoadChemicals receives the file's A followed by the simulation's C.
                    simulation.LoadChemicals(chems);

                    ////Selected Chemicals
                    var nSelChem = int.Parse(reader.ReadLine());
                    var selChems = new ChemicalConfiguration[nSelChem];
                    for (int i = 0; i < selChems.Length; i++)
                    {
                        selChems[i] = new ChemicalConfiguration();
                        selChems[i].ChemicalId = int.Parse(reader.ReadLine());

                        ////ConfigurationId
                        selChems[i].ConfigurationId = int.Parse(reader.ReadLine());

                        ////Nome Chimico
                        var chemName = reader.ReadLine();
                        // The name is resolved after the filter and the merge. A chemical dropped
                        // for having no Rfc or Iur is therefore found only if the merge brought
                        // the same name back from the simulation.
                        selChems[i].Chemical = simulation.GetChemical(chemName);
                        selChems[i].SoilGasConcentration = decimal.Parse(reader.ReadLine());
                        selChems[i].Depth = (DepthTypes)int.Parse(reader.ReadLine());
                        selChems[i].SoilLithology = (SoilLithologyTypes)int.Parse(reader.ReadLine());
                        selChems[i].IsSubslab = reader.ReadLine() == "1";
                        selChems[i].IsIndoor = reader.ReadLine() == "1";
                        selChems[i].IsOutdoor = reader.ReadLine() == "1";
                        selChems[i].IsBiodegradazione = reader.ReadLine() == "1";
                        selChems[i].SampleDatetime = reader.ReadLine();
                        selChems[i].SampleLocation = reader.ReadLine();

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            selChems[i].ThresholdValueIndoor = decimal.Parse(readLine);
                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            selChems[i].ThresholdValueOutdoor = decimal.Parse(readLine);

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            selChems[i].IsOverThresholdIndoor = readLine == "1";

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            selChems[i].IsOverThresholdOutdoor = readLine == "1";
                    }

                    simulation.LoadSelectedChemicals(selChems.ToList());

                    ////Exposure Parameters All
                    var nExpParams = int.Parse(reader.ReadLine());
                    var expParams = new ExposureParameter[nExpParams];
                    for (int i = 0; i < expParams.Length; i++)
                    {
                        expParams[i] = new ExposureParameter();
                        expParams[i].ExposureParameterType = (ExposureParameterTypes)int.Parse(reader.ReadLine());
                        expParams[i].Name = reader.ReadLine();
                        readLine = reader.ReadLine();
                        expParams[i].ChemicalName = string.IsNullOrWhiteSpace(readLine) ? null : readLine;
                        expParams[i].Unit = reader.ReadLine();
                        expParams[i].Environment = (EnvironmentTypes)int.Parse(reader.ReadLine());
                        expParams[i].EnvironmentSubtype = (EnvironmentSubTypes)int.Parse(reader.ReadLine());
                        expParams[i].Value = decimal.Parse(reader.ReadLine());

                        expParams[i].Chemical = expParams[i].ChemicalName == null ? null : simulation.GetChemical(expParams[i].ChemicalName);
                    }

                    simulation.LoadExposureParameters(expParams);

                    ////Site Characteristicss
                    var nSiteChs = int.Parse(reader.ReadLine());
                    var siteChs = new SiteCharacteristics[nSiteChs];
                    for (int i = 0; i < siteChs.Length; i++)
                    {
                        siteChs[i] = new SiteCharacteristics();
                        siteChs[i].SiteCharacteristicType = (SiteCharacteristicTypes)int.Parse(reader.ReadLine());
                        siteChs[i].Location = (LocationTypes)int.Parse(reader.ReadLine());

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            siteChs[i].IsOffsite = readLine == "1";

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            siteChs[i].Environment = (EnvironmentTypes)int.Parse(readLine);

                        siteChs[i].Value = decimal.Parse(reader.ReadLine());

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            siteChs[i].ValueText = readLine;

                        siteChs[i].Symbol = reader.ReadLine();
                        siteChs[i].Unit = reader.ReadLine();
                    }

                    simulation.LoadSiteCharacteristics(siteChs);

                    //Alpha
                    var nAlpha = int.Parse(reader.ReadLine());
                    var alpha = new Alpha[nAlpha];
                    for (int i = 0; i < alpha.Length; i++)
                    {
                        alpha[i] = new Alpha();
                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            alpha[i].DepthTypeApp = (DepthTypes)int.Parse(readLine);

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            alpha[i].SoilLithologyTypeApp = (SoilLithologyTypes)int.Parse(readLine);

                        alpha[i].IsSubslab = reader.ReadLine() == "1";
                        alpha[i].Value = decimal.Parse(reader.ReadLine());
                        alpha[i].IsBiodegradation = reader.ReadLine() == "1";
                    }

                    simulation.LoadAlpha(alpha);


                    ///Threshold
                    var nThreshold = int.Parse(reader.ReadLine());
                    var thresholds = new ThresholdValue[nThreshold];
                    for (int i = 0; i < thresholds.Length; i++)
                    {
                        thresholds[i] = new ThresholdValue();
                        thresholds[i].ChemicalName = reader.ReadLine();
                        thresholds[i].Location = (LocationTypes)int.Parse(reader.ReadLine());
                        thresholds[i].Environment = (EnvironmentTypes)int.Parse(reader.ReadLine());
                        thresholds[i].Value = decimal.Parse(reader.ReadLine());
                        thresholds[i].Chemical = thresholds[i].ChemicalName == null ? null : simulation.GetChemical(thresholds[i].ChemicalName);
                    }

                    //remove threshold with 0 values (fix for new project management)
                    var toKeepNames = thresholds.Where(c => c.Value > 0).Select(t => t.ChemicalName);
                    // Example: entries (A, 0), (A, 5) and (B, 0) keep both A entries, because one
                    // A value is above zero, and drop B. toKeepNames is deferred and is enumerated
                    // again on each Contains call, but its source array was fixed when Where was
                    // called, and ToArray finishes before thresholds is reassigned.
                    thresholds = thresholds.Where(c => toKeepNames.Contains(c.ChemicalName)).ToArray();

                    //merge thresholds with DB values (fix for versioning of DB)
                    thresholds = MergeThresholdsWithDatabase(simulation, thresholds);


                    // The merge above reads simulation.GetThresholdValues(), so it must run before
                    // this call hands the file's thresholds to the simulation. A chemical whose
                    // file entries were all zero is dropped above and then added again by the
                    // merge if the simulation has thresholds for that name.
                    simulation.LoadThresholdValues(thresholds);

                    FixChemicalNames(simulation, chems);
                }

                return null;
            }

            public void SaveProject(string filename, Simulation simulation)
            {
                //not needed
            }
        }

        /// <summary>
        /// Reads and writes version 005, the layout of CurrentSerializer. It extends version 004
        /// with an IsDirtyInput line after IsDirtyExposureExcel and a symbol line in each exposure
        /// parameter, and it applies the same filtering and merging after parsing. Its SaveProject
        /// writes the fields in the order its LoadProject reads them.
        /// </summary>
        class Serializer005 : IProjectSerializer
        {
            public static string SerializerCode { get { return "005"; } }

            public string LoadProject(string filename, Simulation simulation)
            {
                string data;
                using (var file = new StreamReader(filename))
                {
                    data = file.ReadToEnd();
                }

                data = new Encryption().Decrypt(data);

                simulation.ResetSimulation();

                using (new CultureHandler("it-IT"))
                using (var reader = new StringReader(data))
                {
                    var readLine = reader.ReadLine();
                    // This is the first serializer LoadProject tries, so for any older file this
                    // return hands the code back after the simulation has already been reset.
                    if (readLine != SerializerCode)
                        return readLine;

                    if (reader.ReadLine() != "SG")
                        throw new UserMessageException(Texts.Get("PellaTix.LoadSave.InvalidSaveFile"));

                    readLine = reader.ReadLine();
                    var int_value = int.Parse(readLine);
                    simulation.Location = int_value >= 0 ? (LocationTypes)int_value : (LocationTypes?)null;

                    readLine = reader.ReadLine();
                    int_value = int.Parse(readLine);
                    simulation.EnvironmentIndoor = int_value >= 0 ? (EnvironmentTypes)int_value : (EnvironmentTypes?)null;

                    readLine = reader.ReadLine();
                    int_value = int.Parse(readLine);
                    simulation.EnvironmentOutdoor = int_value >= 0 ? (EnvironmentTypes)int_value : (EnvironmentTypes?)null;

                    readLine = reader.ReadLine();
                    int_value = int.Parse(readLine);
                    simulation.EnvironmentOutdoorOffsite = int_value >= 0 ? (EnvironmentTypes)int_value : (EnvironmentTypes?)null;

                    var dLengthUnitName = reader.ReadLine();
                    var dMassUnitName = reader.ReadLine();
                    var dTimeUnitName = reader.ReadLine();

                    simulation.DefaultUnit = Unit.GetUnit(dLengthUnitName, dMassUnitName, dTimeUnitName);

                    var cLengthUnitName = reader.ReadLine();
                    var cMassUnitName = reader.ReadLine();
                    var cTimeUnitName = reader.ReadLine();

                    simulation.CurrentUnit = Unit.GetUnit(cLengthUnitName, cMassUnitName, cTimeUnitName);

                    simulation.IsDirtyExposureExcel = reader.ReadLine() == "1";
                    // Version 005 adds this flag, which is stored right after
                    // IsDirtyExposureExcel.
                    simulation.IsDirtyInput = reader.ReadLine() == "1";

                    ///Chemicals
                    var nChem = int.Parse(reader.ReadLine());
                    // The chemical section layout is unchanged from version 003, with nine lines
                    // per chemical.
                    var chems = new Chemical[nChem];
                    for (int i = 0; i < chems.Length; i++)
                    {
                        chems[i] = new Chemical();
                        chems[i].Name = reader.ReadLine();
                        chems[i].Category = reader.ReadLine();
                        chems[i].CategoryIndex = int.Parse(reader.ReadLine());

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            chems[i].Rfc = decimal.Parse(readLine);

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            chems[i].Iur = decimal.Parse(readLine);

                        chems[i].IsToxic = reader.ReadLine() == "1";
                        chems[i].IsCancerogene = reader.ReadLine() == "1";
                        chems[i].IsMutagene = reader.ReadLine() == "1";
                        chems[i].IsBiodegradation = reader.ReadLine() == "1";
                    }

                    //load chemicals only if excel data are present
                    chems = chems.Where(c => c.Rfc.HasValue || c.Iur.HasValue).ToArray();
                    // As in version 004, the merge runs on the filtered array, so a name dropped
                    // for lacking Rfc and Iur can come back from the simulation's own list.
                    chems = MergeChemicalsWithDatabase(simulation, chems);

                    simulation.LoadChemicals(chems);

                    ////Selected Chemicals
                    var nSelChem = int.Parse(reader.ReadLine());
                    // Selected-chemical records keep the sixteen-line layout of versions 003 and
                    // 004.
                    var selChems = new ChemicalConfiguration[nSelChem];
                    for (int i = 0; i < selChems.Length; i++)
                    {
                        selChems[i] = new ChemicalConfiguration();
                        selChems[i].ChemicalId = int.Parse(reader.ReadLine());

                        ////ConfigurationId
                        selChems[i].ConfigurationId = int.Parse(reader.ReadLine());

                        ////Nome Chimico
                        var chemName = reader.ReadLine();
                        selChems[i].Chemical = simulation.GetChemical(chemName);
                        selChems[i].SoilGasConcentration = decimal.Parse(reader.ReadLine());
                        selChems[i].Depth = (DepthTypes)int.Parse(reader.ReadLine());
                        selChems[i].SoilLithology = (SoilLithologyTypes)int.Parse(reader.ReadLine());
                        selChems[i].IsSubslab = reader.ReadLine() == "1";
                        selChems[i].IsIndoor = reader.ReadLine() == "1";
                        selChems[i].IsOutdoor = reader.ReadLine() == "1";
                        selChems[i].IsBiodegradazione = reader.ReadLine() == "1";
                        selChems[i].SampleDatetime = reader.ReadLine();
                        selChems[i].SampleLocation = reader.ReadLine();

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            selChems[i].ThresholdValueIndoor = decimal.Parse(readLine);
                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            selChems[i].ThresholdValueOutdoor = decimal.Parse(readLine);

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            selChems[i].IsOverThresholdIndoor = readLine == "1";

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            selChems[i].IsOverThresholdOutdoor = readLine == "1";
                    }

                    simulation.LoadSelectedChemicals(selChems.ToList());

                    ////Exposure Parameters All
                    var nExpParams = int.Parse(reader.ReadLine());
                    var expParams = new ExposureParameter[nExpParams];
                    for (int i = 0; i < expParams.Length; i++)
                    {
                        // Each exposure parameter record has eight lines in this version, one more
                        // than in versions 003 and 004 because of the symbol.
                        expParams[i] = new ExposureParameter();
                        expParams[i].ExposureParameterType = (ExposureParameterTypes)int.Parse(reader.ReadLine());
                        expParams[i].Name = reader.ReadLine();
                        // Version 005 adds a symbol line after the name.
                        expParams[i].Symbol = reader.ReadLine();
                        readLine = reader.ReadLine();
                        expParams[i].ChemicalName = string.IsNullOrWhiteSpace(readLine) ? null : readLine;
                        expParams[i].Unit = reader.ReadLine();
                        expParams[i].Environment = (EnvironmentTypes)int.Parse(reader.ReadLine());
                        expParams[i].EnvironmentSubtype = (EnvironmentSubTypes)int.Parse(reader.ReadLine());
                        expParams[i].Value = decimal.Parse(reader.ReadLine());

                        expParams[i].Chemical = expParams[i].ChemicalName == null ? null : simulation.GetChemical(expParams[i].ChemicalName);
                    }

                    simulation.LoadExposureParameters(expParams);

                    ////Site Characteristicss
                    var nSiteChs = int.Parse(reader.ReadLine());
                    // The site characteristic and alpha sections are unchanged from version 003.
                    var siteChs = new SiteCharacteristics[nSiteChs];
                    for (int i = 0; i < siteChs.Length; i++)
                    {
                        siteChs[i] = new SiteCharacteristics();
                        siteChs[i].SiteCharacteristicType = (SiteCharacteristicTypes)int.Parse(reader.ReadLine());
                        siteChs[i].Location = (LocationTypes)int.Parse(reader.ReadLine());

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            siteChs[i].IsOffsite = readLine == "1";

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            siteChs[i].Environment = (EnvironmentTypes)int.Parse(readLine);

                        siteChs[i].Value = decimal.Parse(reader.ReadLine());

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            siteChs[i].ValueText = readLine;

                        siteChs[i].Symbol = reader.ReadLine();
                        siteChs[i].Unit = reader.ReadLine();
                    }

                    simulation.LoadSiteCharacteristics(siteChs);

                    //Alpha
                    var nAlpha = int.Parse(reader.ReadLine());
                    var alpha = new Alpha[nAlpha];
                    for (int i = 0; i < alpha.Length; i++)
                    {
                        alpha[i] = new Alpha();
                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            alpha[i].DepthTypeApp = (DepthTypes)int.Parse(readLine);

                        readLine = reader.ReadLine();
                        if (readLine != "-")
                            alpha[i].SoilLithologyTypeApp = (SoilLithologyTypes)int.Parse(readLine);

                        alpha[i].IsSubslab = reader.ReadLine() == "1";
                        alpha[i].Value = decimal.Parse(reader.ReadLine());
                        alpha[i].IsBiodegradation = reader.ReadLine() == "1";
                    }

                    simulation.LoadAlpha(alpha);


                    ///Threshold
                    var nThreshold = int.Parse(reader.ReadLine());
                    // Threshold records keep the four-line layout. The zero filter and the merge
                    // below then adjust the array.
                    var thresholds = new ThresholdValue[nThreshold];
                    for (int i = 0; i < thresholds.Length; i++)
                    {
                        thresholds[i] = new ThresholdValue();
                        thresholds[i].ChemicalName = reader.ReadLine();
                        thresholds[i].Location = (LocationTypes)int.Parse(reader.ReadLine());
                        thresholds[i].Environment = (EnvironmentTypes)int.Parse(reader.ReadLine());
                        thresholds[i].Value = decimal.Parse(reader.ReadLine());
                        thresholds[i].Chemical = thresholds[i].ChemicalName == null ? null : simulation.GetChemical(thresholds[i].ChemicalName);
                    }

                    //remove threshold with 0 values (fix for new project management)
                    var toKeepNames = thresholds.Where(c => c.Value > 0).Select(t => t.ChemicalName);
                    // The zero filter is the same as in version 004: a chemical name survives if
                    // at least one of its entries is above zero, and all its entries are then
                    // kept.
                    thresholds = thresholds.Where(c => toKeepNames.Contains(c.ChemicalName)).ToArray();

                    //merge thresholds with DB values (fix for versioning of DB)
                    thresholds = MergeThresholdsWithDatabase(simulation, thresholds);


                    simulation.LoadThresholdValues(thresholds);

                    FixChemicalNames(simulation, chems);
                }

                // LoadProject treats null as a finished load and skips its switch cases for older
                // versions.
                return null;
            }

            /// <summary>
            /// The write order must match Serializer005.LoadProject line for line. Adding or moving
            /// a field needs a new version code and a new serializer, so that older files can still
            /// be read.
            /// </summary>
            public void SaveProject(string filename, Simulation simulation)
            {
                // All lines go into this builder first. The file is written only after the text is
                // complete and encrypted.
                var builder = new StringBuilder();
                
                // The writer sits inside the same CultureHandler scope as the loaders, so the
                // numeric ToString calls below use the culture that the matching Parse calls
                // expect.
                using (new CultureHandler("it-IT"))
                using (StringWriter writer = new StringWriter(builder))
                {
                    // The code comes first because every loader compares the first line before it
                    // reads anything else.
                    writer.WriteLine(SerializerCode);

                    // The marker must be the second line. The loaders for versions 002 to 005
                    // reject the file without it.
                    writer.WriteLine("SG");

                    // A missing value is written as "-1" here, to match the negative check on
                    // load. Elsewhere in the file, "-" is used instead.
                    writer.WriteLine(simulation.Location.HasValue ? ((int)simulation.Location).ToString() : "-1");
                    writer.WriteLine(simulation.EnvironmentIndoor.HasValue ? ((int)simulation.EnvironmentIndoor).ToString() : "-1");
                    writer.WriteLine(simulation.EnvironmentOutdoor.HasValue ? ((int)simulation.EnvironmentOutdoor).ToString() : "-1");
                    writer.WriteLine(simulation.EnvironmentOutdoorOffsite.HasValue ? ((int)simulation.EnvironmentOutdoorOffsite).ToString() : "-1");

                    // Units are saved by description, three lines each for the default and the
                    // current unit. The loader rebuilds them by passing these same strings to
                    // Unit.GetUnit.
                    writer.WriteLine(simulation.DefaultUnit.LengthUnitType.Description);
                    writer.WriteLine(simulation.DefaultUnit.MassUnitType.Description);
                    writer.WriteLine(simulation.DefaultUnit.TimeUnitType.Description);

                    writer.WriteLine(simulation.CurrentUnit.LengthUnitType.Description);
                    writer.WriteLine(simulation.CurrentUnit.MassUnitType.Description);
                    writer.WriteLine(simulation.CurrentUnit.TimeUnitType.Description);

                    writer.WriteLine(simulation.IsDirtyExposureExcel ? "1" : "0");
                    writer.WriteLine(simulation.IsDirtyInput ? "1" : "0");

                    // Every chemical the simulation holds is written, including any added by the
                    // merge during an earlier load.
                    var chems = simulation.GetChemicals();
                    ////Chemicals
                    writer.WriteLine(chems.Length.ToString());
                    // The count is written before the records so that the loader can size its
                    // array. Each record then takes nine lines.
                    for (int i = 0; i < chems.Length; i++)
                    {
                        var chem = chems[i];
                        writer.WriteLine(chem.Name);
                        writer.WriteLine(chem.Category);
                        writer.WriteLine(chem.CategoryIndex.ToString());
                        // Decimals are written and parsed under the it-IT culture, so a file
                        // reads back the same whatever the machine's decimal separator.
                        writer.WriteLine(chem.Rfc.HasValue ? chem.Rfc.Value.ToString() : "-");
                        writer.WriteLine(chem.Iur.HasValue ? chem.Iur.Value.ToString() : "-");
                        writer.WriteLine(chem.IsToxic ? "1" : "0");
                        writer.WriteLine(chem.IsCancerogene ? "1" : "0");
                        writer.WriteLine(chem.IsMutagene ? "1" : "0");
                        writer.WriteLine(chem.IsBiodegradation ? "1" : "0");
                    }

                    // ToArray gives a fixed snapshot whose Length is the count written on the next
                    // line, so the count matches the number of records written.
                    var selChems = simulation.GetSelectedChemicals().ToArray();
                    ////Selected Chemicals
                    writer.WriteLine(selChems.Length.ToString());
                    for (int i = 0; i < selChems.Length; i++)
                    {
                        var chem = selChems[i];
                        // Fields follow the version 003 record order: both ids, then chemical
                        // name, concentration, depth and lithology. The name line dereferences
                        // chem.Chemical, so a configuration without a chemical throws there.
                        writer.WriteLine(chem.ChemicalId.ToString());
                        writer.WriteLine(chem.ConfigurationId.ToString());

                        ////Chemical Name
                        writer.WriteLine(chem.Chemical.Name);
                        writer.WriteLine(chem.SoilGasConcentration.ToString());
                        // Enums are written as their integer values, which the loader casts back
                        // without a range check.
                        writer.WriteLine(((int)chem.Depth).ToString());
                        writer.WriteLine(((int)chem.SoilLithology).ToString());
                        writer.WriteLine(chem.IsSubslab ? "1" : "0");
                        writer.WriteLine(chem.IsIndoor ? "1" : "0");
                        writer.WriteLine(chem.IsOutdoor ? "1" : "0");
                        writer.WriteLine(chem.IsBiodegradazione ? "1" : "0");
                        // Every field occupies exactly one line. Line breaks are stripped or
                        // turned into "|" so that free text cannot shift the following fields.
                        // Loading does not turn them back, so the text reads back with "|" in it.
                        writer.WriteLine(chem.SampleDatetime?.Replace("\r", "").Replace("\n", "|") ?? "");
                        writer.WriteLine(chem.SampleLocation?.Replace("\r", "").Replace("\n", "|") ?? "");
                        // Each optional value is written as "-" when unset, to match the "-" check
                        // in the loader. Otherwise the flags are written as "1" or "0".
                        writer.WriteLine(chem.ThresholdValueIndoor.HasValue ? chem.ThresholdValueIndoor.Value.ToString() : "-");
                        writer.WriteLine(chem.ThresholdValueOutdoor.HasValue ? chem.ThresholdValueOutdoor.Value.ToString() : "-");
                        writer.WriteLine(chem.IsOverThresholdIndoor.HasValue ? (chem.IsOverThresholdIndoor.Value ? "1" : "0") : "-");
                        writer.WriteLine(chem.IsOverThresholdOutdoor.HasValue ? (chem.IsOverThresholdOutdoor.Value ? "1" : "0") : "-");
                    }

                    var expParams = simulation.GetExposureParameters(true);
                    ////Exposure Parameters
                    writer.WriteLine(expParams.Length.ToString());
                    // Each parameter writes eight lines, matching the exposure parameter loop of
                    // the version 005 loader.
                    for (int i = 0; i < expParams.Length; i++)
                    {
                        var param = expParams[i];
                        writer.WriteLine(((int)param.ExposureParameterType).ToString());
                        writer.WriteLine(param.Name);
                        // Symbol is the line the version 005 loader reads between the name and the
                        // chemical name.
                        writer.WriteLine(param.Symbol);
                        // A null name is written as an empty line, which the loader reads back as
                        // null.
                        writer.WriteLine(param.ChemicalName);
                        writer.WriteLine(param.Unit);
                        writer.WriteLine(((int)param.Environment).ToString());
                        writer.WriteLine(((int)param.EnvironmentSubtype).ToString());
                        writer.WriteLine(param.Value.ToString());
                    }

                    var siteChs = simulation.GetSiteCharacteristics();
                    ////Site Characteristics
                    writer.WriteLine(siteChs.Length.ToString());
                    // Each site characteristic writes eight lines, in the order the loader reads
                    // them.
                    for (int i = 0; i < siteChs.Length; i++)
                    {
                        var site = siteChs[i];
                        writer.WriteLine(((int)site.SiteCharacteristicType).ToString());
                        writer.WriteLine(((int)site.Location).ToString());
                        // IsOffsite and Environment are written as "-" when unset, and the loader
                        // leaves them unset when it reads "-".
                        writer.WriteLine(site.IsOffsite.HasValue ? (site.IsOffsite.Value ? "1" : "0") : "-");
                        writer.WriteLine(site.Environment.HasValue ? ((int)site.Environment).ToString() : "-");
                        writer.WriteLine(site.Value.ToString());
                        // A null ValueText is written as "-". Because of this, a text that is
                        // exactly "-" reads back as null.
                        writer.WriteLine(site.ValueText == null ? "-" : site.ValueText);
                        writer.WriteLine(site.Symbol);
                        writer.WriteLine(site.Unit);
                    }

                    //Alpha
                    var alphas = simulation.GetAlphaAll();
                    // The alpha section is a count followed by five lines per record, matching the
                    // loader's Alpha loop.
                    writer.WriteLine(alphas.Length.ToString());
                    for (int i = 0; i < alphas.Length; i++)
                    {
                        var alpha = alphas[i];
                        // Depth and lithology are written from DepthType and SoilLithologyType.
                        // The loader fills DepthTypeApp and SoilLithologyTypeApp.
                        writer.WriteLine(alpha.DepthType.HasValue ? ((int)alpha.DepthType).ToString() : "-");
                        writer.WriteLine(alpha.SoilLithologyType.HasValue ? ((int)alpha.SoilLithologyType).ToString() : "-");
                        writer.WriteLine(alpha.IsSubslab ? "1" : "0");
                        writer.WriteLine(alpha.Value.ToString());
                        writer.WriteLine(alpha.IsBiodegradation ? "1" : "0");
                    }

                    var thresholds = simulation.GetThresholdValues();
                    //////Thresholds
                    writer.WriteLine(thresholds.Length.ToString());
                    for (int i = 0; i < thresholds.Length; i++)
                    {
                        var threshold = thresholds[i];
                        // Threshold records have no missing marker: name, location, environment
                        // and value are always written.
                        writer.WriteLine(threshold.ChemicalName);
                        writer.WriteLine(((int)threshold.Location).ToString());
                        writer.WriteLine(((int)threshold.Environment).ToString());
                        writer.WriteLine(threshold.Value.ToString());
                    }
                }

                // The whole text is built in memory and encrypted in one step. The file is opened
                // only after that, so a failure while building the text leaves the old file
                // untouched.
                var data = new Encryption().Encrypt(builder.ToString());
                
                // Passing false overwrites any existing file instead of appending to it.
                using (var file = new StreamWriter(filename, false))
                {
                    file.Write(data);
                    file.Flush();
                }
            }
        }

        /// <summary>Loads a project.</summary>
        /// <param name="filename">  The filename.</param>
        /// <param name="simulation">The simulation model.</param>
        /// <param name="message">   [out] The message.</param>
        public static void LoadProject(string filename, Simulation simulation, out string message)
        {
            // The message stays null unless a version 003 or 004 file has different default and
            // current units.
            message = null;

            // This is cleared before loading and set again at the end from the loaded chemicals,
            // so a load that throws leaves it false.
            simulation.IsExcelLoaded = false;

            /// the current serializer returns the code of the file when it cannot read it
            var currentSerializeCode = CurrentSerializer.LoadProject(filename, simulation);

            // Each older serializer reads the same file again from the start and resets the
            // simulation again, so what the failed attempt did is not kept. An unknown code
            // reaches default and leaves the project just as it was after the reset, with no
            // message.
            switch (currentSerializeCode)
            {
                // The current serializer recognised the file and has already loaded it, so the
                // switch does nothing more.
                case null: /// loaded by the current serializer
                    break;
                // SerializerCode is a property rather than a constant, so each case matches
                // through a when guard. Example: a file starting with "004" makes Serializer005
                // reset the simulation and return "004", and this case reads the file again.
                case var s when s == Serializer004.SerializerCode:
                    new Serializer004().LoadProject(filename, simulation);
                    // Only files in versions 003 and 004 carry both a default and a current unit.
                    // When they differ the user is warned, because the values read may not be in
                    // the default unit.
                    if (simulation.CurrentUnit.GetDescription() != simulation.DefaultUnit.GetDescription())
                    {
                        // Example: a file whose current unit description differs from its default
                        // unit description is loaded fully and then returns this warning text
                        // through message.
                        message = Texts.Get("PellaTix.LoadSave.WarningInputData");
                    }
                    break;
                case var s when s == Serializer003.SerializerCode:
                    new Serializer003().LoadProject(filename, simulation);
                    if (simulation.CurrentUnit.GetDescription() != simulation.DefaultUnit.GetDescription())
                    {
                        message = Texts.Get("PellaTix.LoadSave.WarningInputData");
                    }
                    break;
                case var s when s == Serializer002.SerializerCode:
                    // Version 002 and 001 files have no unit lines, so no unit warning is checked
                    // for them.
                    new Serializer002().LoadProject(filename, simulation);
                    break;
                case var s when s == Serializer001.SerializerCode:
                    new Serializer001().LoadProject(filename, simulation);
                    break;
                // The threshold refresh and the IsExcelLoaded update after the switch still run
                // for this case, on the simulation as the reset left it.
                default:
                    break;
            }

            //// inizialize selected chemical
            if (simulation.GetSelectedChemicals() != null)
                simulation.GetSelectedChemicals().ForEach(c => Thresholds.RefreshThresholds(c, simulation));
            // This is true only when at least one chemical is present after loading and merging.
            simulation.IsExcelLoaded = simulation.GetChemicals().Count() > 0;
        }

        /// <summary>Saves a project.</summary>
        /// <param name="filename">  The filename.</param>
        /// <param name="simulation">The simulation.</param>
        public static void SaveProject(string filename, Simulation simulation)
        {
            // Projects are always saved in the current version's layout. The older serializers can
            // only read files.
            CurrentSerializer.SaveProject(filename, simulation);
        }

        /// <summary>Merges the chemicals with database.</summary>
        /// <param name="simulation">The simulation.</param>
        /// <param name="chemicals"> The chemicals.</param>
        /// <returns>A copy of the chemicals.</returns>
        private static Chemical[] MergeChemicalsWithDatabase(Simulation simulation, Chemical[] chemicals)
        {
            //check if db has new chemicals
            var chems = new List<Chemical>(chemicals);
            // Except also removes duplicate names, and only names missing from the given array
            // count as new. All reference entries with such a name are added, after the given
            // ones.
            var newNames = simulation.GetChemicals().Select(c => c.Name).Except(chemicals.Select(c => c.Name));
            // Example: for given names A and B and simulation names A, C and C, newNames is C, so
            // both simulation entries named C are appended after A and B. newNames is deferred and
            // is recomputed for each Contains call.
            chems.AddRange(simulation.GetChemicals().Where(c => newNames.Contains(c.Name)));

            // A new array is returned and the input array is left unchanged, so callers must use
            // the return value.
            return chems.ToArray();
        }

        /// <summary>Merges the thresholds with database.</summary>
        /// <param name="simulation">The simulation.</param>
        /// <param name="thresholds">The thresholds.</param>
        /// <returns>A copy of the thresholds.</returns>
        private static ThresholdValue[] MergeThresholdsWithDatabase(Simulation simulation, ThresholdValue[] thresholds)
        {
            //check if db has new thresholds
            var thres = new List<ThresholdValue>(thresholds);
            // A threshold set is matched by chemical name only. A name that has any entry in the
            // list gets no reference entries for its other locations or environments.
            var newNames = simulation.GetThresholdValues().Select(c => c.ChemicalName).Except(thresholds.Select(c => c.ChemicalName));
            // Example: given (A, indoor), with simulation entries (A, indoor), (A, outdoor) and
            // (B, indoor), only (B, indoor) is added, since A already has an entry.
            thres.AddRange(simulation.GetThresholdValues().Where(c => newNames.Contains(c.ChemicalName)));

            // Entries from the file come first in the result, followed by the added ones.
            return thres.ToArray();
        }

        /// <summary>Hook for aligning chemical names after loading; currently does nothing.</summary>
        /// <param name="simulation">The simulation.</param>
        /// <param name="chemicals"> The chemicals.</param>
        private static void FixChemicalNames(Simulation simulation, Chemical[] chemicals)
        {
        }
    }
}
