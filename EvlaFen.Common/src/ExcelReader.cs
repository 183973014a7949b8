/*
 * Reads reference data for chemicals, exposure parameters, threshold concentrations, translations,
 * site characteristics and alpha factors from named worksheets, and writes exposure parameters and
 * site characteristics back. Every method gets its reader from ExcelReaderManager.GetReader and
 * selects sheets by exact name with SetWorksheet. The loaders walk rows with GetValues until five
 * rows in a row have an empty first column. Each qualifying row becomes one or more business
 * objects, often one per environment or location column, and the loaders return them as arrays.
 * LoadChemicalsExtraDb updates the Chemical objects that LoadChemicalsDb returned. The site
 * characteristics export writes the same sheet names and column positions that the import reads.
 */
using EvlaFen.Common.BL.BO;
using EvlaFen.Common.ExcelFiles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace EvlaFen.Common
{
    /// <summary>
    /// All members are static, and each method makes its own GetReader call on the file name it
    /// receives, so no reader object is passed between these methods.
    /// </summary>
    public class ExcelReader
    {
        /// <summary>
        /// The val group sits inside a repeated group, so .NET keeps every capture and
        /// Groups["val"].Value returns the last one. Tokens are split only by spaces, and a tab
        /// inside the text stays part of a token. For "2,6E-06 1,1E-05" the value returned is
        /// "1,1E-05".
        /// </summary>
        private static Regex _RxMultivaluesSpaces = new Regex(@"((?<val>[^\x20]+)[\x20\t]*)+", RegexOptions.Compiled);

        /// <summary>
        /// Returns false for a missing path without calling GetReader; otherwise it reports whether
        /// GetReader succeeds. Any exception it throws is logged through Logging.LogError and
        /// turned into false, not passed to the caller.
        /// </summary>
        public static bool TestOpenFile(string fileName)
        {
            if (!File.Exists(fileName)) return false;

            try
            {
                // The returned reader is discarded; only whether opening succeeds decides the
                // result.
                ExcelReaderManager.GetReader(fileName);
                return true;
            }
            catch (Exception ex)
            {
                Logging.LogError(new LogException(ex).GetLogMessage());
                return false;
            }
        }

        /// <summary>
        /// Builds the chemical list in two passes over one reader. The three physico-chemical
        /// sheets create Chemical objects with name, CAS and category. The three toxicological
        /// sheets then fill Rfc and Iur on chemicals already created, matched by name, and ignore
        /// rows whose name matches nothing. IsToxic and IsCancerogene are derived only after both
        /// passes. A failure inside a row is rethrown with a pass label and the chemical name.
        /// </summary>
        public static Chemical[] LoadChemicalsDb(string fileName)
        {
            var excel = ExcelReaderManager.GetReader(fileName);

            var chemicals = new List<Chemical>();

            // SetWorksheet receives these names verbatim, including the trailing space on the
            // second and third names.
            foreach (var sheetToLoad in new string[] { "Tab. 1a - Propr. Chim-fis", "Tab. 2a - Propr. Chim-fis ", "Tab. 3a - Propr. Chim-fis " })
            {
                excel.SetWorksheet(sheetToLoad);

                int emptyRows = 0;
                // The row counter starts at 0 and is incremented before reading, so the first row
                // read is 1. The emptyRows counter ends the sheet after five blank column A cells
                // in a row, so gaps of up to four blank rows are crossed.
                int i = 0;
                // A row whose column C is empty is a category heading, and its text becomes the
                // category of the chemical rows after it. Chemicals before any heading get an
                // empty category and index 0, and the first heading sets index 1. Both values are
                // declared inside the sheet loop, so they restart on each sheet.
                string currentCategory = "";
                int currentCategoryIndex = 0;

                while (emptyRows < 5)
                {
                    i++;
                    // Reads six cells of row i. Index 0 is column A, 1 is B, 2 is C and 5 is F; D
                    // and E are not used.
                    var values = excel.GetValues(i, 6);

                    var chemicalName = values[0];  // A
                    var cas = values[1];  // B
                    var categoryCheck = values[2]; // C
                    var check = values[5]; // F

                    try
                    {
                        // A blank name means null, DBNull or empty text. Whitespace-only text
                        // counts as a name and resets the counter.
                        if (chemicalName == null || chemicalName is DBNull || chemicalName.ToString() == "")
                        {
                            emptyRows++;
                            continue;
                        }
                        else
                        {
                            emptyRows = 0;
                        }
                        // A filled column C marks a chemical row. The chemical is kept only when
                        // column F is exactly "V"; lowercase, padded or other text drops the row
                        // silently.
                        if (categoryCheck != null && !(categoryCheck is DBNull))
                        {
                            if ((check != null && !(check is DBNull) && check.ToString() == "V"))
                            {
                                var item = new Chemical();
                                item.Name = chemicalName.ToString().Trim();
                                // Text from the first "[" onwards is cut off only when "[" is not
                                // the first character. "Benzene [1]" becomes "Benzene", while "[x]
                                // Benzene" stays whole.
                                if (item.Name.IndexOf("[") > 0)
                                {
                                    item.Name = item.Name.Substring(0, item.Name.IndexOf("[")).Trim();
                                }
                                // Carriage returns are removed and line feeds become "|", so a
                                // two-line cell "A\r\nB" is stored as "A|B". The second pass
                                // compares against this stored form.
                                item.Name = item.Name.Replace("\r", "").Replace("\n", "|");
                                item.Category = currentCategory;
                                if (item.Category.IndexOf("[") > 0)
                                {
                                    item.Category = item.Category.Substring(0, item.Category.IndexOf("[")).Trim();
                                }
                                item.CategoryIndex = currentCategoryIndex;

                                // CAS is optional: a null cell gives an empty string, and a DBNull
                                // cell also gives one because DBNull.ToString returns an empty
                                // string.
                                item.CAS = cas?.ToString().Trim().Replace("\r", "").Replace("\n", "|") ?? "";

                                chemicals.Add(item);
                            }
                        }
                        else
                        {
                            // The heading text gets the same line-break handling as names. The
                            // index counts headings on this sheet, so the third heading gives
                            // index 3.
                            currentCategory = chemicalName.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                            currentCategoryIndex++;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The original exception is kept as the inner exception, so the message
                        // names the row's chemical without losing the cause.
                        throw new Exception(string.Format("Error in step 1, chemical: {0}", chemicalName), ex);
                    }
                }
            }

            // The same exact-name rule applies; the third name ends with two spaces.
            foreach (var sheetToLoad in new string[] { "Tab. 1b - Propr. Toss", "Tab. 2b - Propr. Toss ", "Tab. 3b - Propr. Toss  " })
            {
                excel.SetWorksheet(sheetToLoad);

                int emptyRows = 0;
                int i = 0;

                while (emptyRows < 5)
                {
                    i++;
                    // Twelve cells are read, and only A (name), H (IUR) and L (RfC) are used.
                    var values = excel.GetValues(i, 12);

                    var chemicalName = values[0]; // A
                    var rfc = values[11]; // L
                    var iur = values[7];  // H

                    try
                    {
                        if (chemicalName == null || chemicalName is DBNull || chemicalName.ToString() == "")
                        {
                            emptyRows++;
                            continue;
                        }
                        else
                        {
                            emptyRows = 0;
                        }


                        // The bracket suffix is cut the same way as in the first pass, so "Benzene
                        // [1]" here looks up "Benzene".
                        var chemicalNameString = chemicalName.ToString();

                        if (chemicalNameString.IndexOf("[") > 0)
                        {
                            chemicalNameString = chemicalNameString.Substring(0, chemicalNameString.IndexOf("[")).Trim();
                        }
                        // The match is exact and case-sensitive against the names stored in the
                        // first pass, and the first chemical with that name wins. When several
                        // rows match the same chemical, the last row read sets its Rfc and Iur.
                        var chemical = chemicals.FirstOrDefault(c => c.Name == chemicalNameString.Trim());

                        if (chemical != null)
                        {
                            // RfC text containing a space after its first character is cut at the
                            // first space, its comma becomes a dot, and it is parsed with the
                            // invariant culture. For example, "0,003 mg/kg" gives "0.003" and then
                            // 0.003.
                            if (rfc is string && rfc != null && ((string)rfc).IndexOf(" ") > 0) // Specifically for RFC, the txt value needs transformation
                            {
                                rfc = ((string)rfc).Substring(0, ((string)rfc).IndexOf(" ")).Replace(",", ".");
                                rfc = double.Parse((string)rfc, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                            }
                            // IUR text containing a space is reduced by the regex to its last
                            // space-separated token and then parsed the same way. For example,
                            // "2,6E-06 1,1E-05" gives 1.1E-05.
                            if (iur is string && iur != null && ((string)iur).IndexOf(" ") > 0) // Specifically for IUR, the txt value needs transformation
                            {
                                var regexValue = (string)iur;
                                var regexMatch = _RxMultivaluesSpaces.Match(regexValue);

                                regexValue = regexMatch.Groups["val"].Value.Replace(",", ".");
                                iur = double.Parse(regexValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            // Both casts expect a boxed double by this point. Null or DBNull gives
                            // a null value. Both properties are overwritten on every matching row,
                            // so a later row with an empty cell resets a value set by an earlier
                            // one.
                            chemical.Rfc = rfc is DBNull || rfc == null ? (decimal?)null : (decimal?)(double)rfc;
                            chemical.Iur = iur is DBNull || iur == null ? (decimal?)null : (decimal?)(double)iur;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        throw new System.Exception(string.Format("Error in step 3, chemical: {0}", chemicalName), ex);
                    }
                }
            }

            // A chemical is toxic when it has a non-zero Rfc and carcinogenic when it has a
            // non-zero Iur. Null and zero both give false.
            chemicals.ForEach(i => i.IsToxic = i.Rfc != null && (i.Rfc.HasValue) && i.Rfc.Value != 0);
            chemicals.ForEach(i => i.IsCancerogene = i.Iur != null && (i.Iur.HasValue) && i.Iur.Value != 0);

            return chemicals.ToArray();
        }

        /// <summary>
        /// Updates the given chemicals in place from the "Sostanze" sheet: column C sets IsMutagene
        /// and column D sets IsBiodegradation. It returns nothing and adds no chemicals. Rows whose
        /// name matches no element of the array are skipped.
        /// </summary>
        public static void LoadChemicalsExtraDb(string fileName, Chemical[] chemicals)
        {

            var excel = ExcelReaderManager.GetReader(fileName);

            excel.SetWorksheet("Sostanze");
            int emptyRows = 0;
            int i = 0;

            while (emptyRows < 5)
            {
                i++;
                var values = excel.GetValues(i, 4);

                var chemicalName = values[0]; // A
                var cas = values[1];          // B
                var mutagen = values[2];      // C
                var biodegrability = values[3]; // D

                if (chemicalName == null || chemicalName is DBNull || chemicalName.ToString() == "")
                {
                    emptyRows++;
                    continue;
                }
                else
                {
                    emptyRows = 0;
                }

                // The bracket suffix is cut as in LoadChemicalsDb, so the lookup uses the same
                // shortened name that was stored there.
                var chemicalNameString = chemicalName.ToString();

                if (chemicalNameString.IndexOf("[") > 0)
                {
                    chemicalNameString = chemicalNameString.Substring(0, chemicalNameString.IndexOf("[")).Trim();
                }
                // The lookup first tries Chemical.Equals against the name string. If that finds
                // nothing, it compares trimmed names, and a chemical with a null Name never
                // matches.
                var item = chemicals.FirstOrDefault(c => c.Equals(chemicalNameString));

                if (item == null)
                {
                    item = chemicals.FirstOrDefault(c => c.Name?.Trim() == chemicalNameString?.Trim());
                }

                if (item != null)
                {
                    // Each flag is true only when the trimmed cell text is exactly "Sì". Any other
                    // text, a blank cell or DBNull sets it to false and replaces any earlier
                    // value.
                    item.IsMutagene = (mutagen != null && !(mutagen is DBNull) && mutagen.ToString().Trim() == "Sì");
                    item.IsBiodegradation = (biodegrability != null && !(biodegrability is DBNull) && biodegrability.ToString().Trim() == "Sì");
                }
            }
        }

        /// <summary>
        /// Each accepted row expands into eleven ExposureParameter objects, one for each
        /// environment and subtype in columns E to O: four residential age groups, four
        /// recreational age groups and three industrial-commercial settings. All eleven share the
        /// type looked up from the symbol, plus the name, symbol, unit and optional chemical name.
        /// A row is used only when column E parses as a number, so heading and text rows are
        /// skipped.
        /// </summary>
        public static ExposureParameter[] LoadExposureParametersDb(string fileName)
        {
            var excel = ExcelReaderManager.GetReader(fileName);

            var exparams = new List<ExposureParameter>();
            excel.SetWorksheet("Parametri Esposizione");
            int emptyRows = 0;
            decimal parsedValue;
            int i = 0;

            while (emptyRows < 5)
            {
                i++;
                // Fifteen cells cover columns A to O. Index 4 is column E, the first value column.
                var values = excel.GetValues(i, 15);

                ExposureParameterTypes extype;

                var descr = values[0];              // A
                var symbol = values[1];             // B
                var code = values[2];               // C
                var unit = values[3];               // D
                var valBaby = values[4];            // E
                var valTeen = values[5];            // F
                var valAdult = values[6];           // G
                var valSenior = values[7];          // H
                var valRecBaby = values[8];         // I
                var valRecTeen = values[9];         // J
                var valRecAdult = values[10];        // K
                var valRecSenior = values[11];     // L
                var valIndMainlyIndoor = values[12]; // M
                var valIndIndOutd = values[13];      // N
                var valIndMainlyOutdoor = values[14]; // O

                // Column C ties the parameter to one chemical. A blank, whitespace-only or DBNull
                // cell leaves ChemicalName null.
                string chemicalName = (code == null || code is DBNull || code.ToString().Trim() == "")
                    ? null
                    : code.ToString().Replace("\r", "").Replace("\n", "|");

                if (descr == null || descr is DBNull || descr.ToString() == "")
                {
                    emptyRows++;
                    continue;
                }
                else
                {
                    emptyRows = 0;
                }

                // The comma is swapped for a dot and parsing uses the invariant culture, so both
                // "1,5" and "1.5" give 1.5. This check only decides whether the row is used; the
                // value for column E is parsed again below.
                if (decimal.TryParse(valBaby.ToString().Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedValue))
                {
                    // The type is looked up from the symbol text in column B. A non-string cell is
                    // passed as null.
                    extype = EnumString.GetExposureParameterTypesBySymbol(symbol as string);

                    var item = new ExposureParameter();
                    item.ExposureParameterType = extype;
                    // Name, symbol and unit are trimmed and have their line breaks normalised.
                    // ToString is called directly on symbol and unit, so those cells are expected
                    // to be non-null on any row that passes the column E check.
                    item.Name = descr.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Symbol = symbol.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.ChemicalName = chemicalName;
                    item.Unit = unit.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Environment = EnvironmentTypes.Residential;
                    item.EnvironmentSubtype = EnvironmentSubTypes.Baby;
                    // When a cell fails to parse, TryParse leaves parsedValue at 0. A non-numeric cell
                    // in F to O therefore becomes a value of 0 rather than skipping the row.
                    decimal.TryParse(values[4].ToString().Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedValue);
                    item.Value = parsedValue;
                    exparams.Add(item);

                    item = new ExposureParameter();
                    item.ExposureParameterType = extype;
                    item.Name = descr.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Symbol = symbol.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.ChemicalName = chemicalName;
                    item.Unit = unit.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Environment = EnvironmentTypes.Residential;
                    item.EnvironmentSubtype = EnvironmentSubTypes.Teenager;
                    decimal.TryParse(values[5].ToString().Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedValue);
                    item.Value = parsedValue;
                    exparams.Add(item);

                    item = new ExposureParameter();
                    item.ExposureParameterType = extype;
                    item.Name = descr.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Symbol = symbol.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.ChemicalName = chemicalName;
                    item.Unit = unit.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Environment = EnvironmentTypes.Residential;
                    item.EnvironmentSubtype = EnvironmentSubTypes.Adult;
                    decimal.TryParse(values[6].ToString().Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedValue);
                    item.Value = parsedValue;
                    exparams.Add(item);

                    item = new ExposureParameter();
                    item.ExposureParameterType = extype;
                    item.Name = descr.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Symbol = symbol.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.ChemicalName = chemicalName;
                    item.Unit = unit.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Environment = EnvironmentTypes.Residential;
                    item.EnvironmentSubtype = EnvironmentSubTypes.Senior;
                    decimal.TryParse(values[7].ToString().Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedValue);
                    item.Value = parsedValue;
                    exparams.Add(item);

                    item = new ExposureParameter();
                    item.ExposureParameterType = extype;
                    item.Name = descr.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Symbol = symbol.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.ChemicalName = chemicalName;
                    item.Unit = unit.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Environment = EnvironmentTypes.Recreational;
                    item.EnvironmentSubtype = EnvironmentSubTypes.Baby;
                    decimal.TryParse(values[8].ToString().Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedValue);
                    item.Value = parsedValue;
                    exparams.Add(item);

                    item = new ExposureParameter();
                    item.ExposureParameterType = extype;
                    item.Name = descr.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Symbol = symbol.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.ChemicalName = chemicalName;
                    item.Unit = unit.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Environment = EnvironmentTypes.Recreational;
                    item.EnvironmentSubtype = EnvironmentSubTypes.Teenager;
                    decimal.TryParse(values[9].ToString().Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedValue);
                    item.Value = parsedValue;
                    exparams.Add(item);

                    item = new ExposureParameter();
                    item.ExposureParameterType = extype;
                    item.Name = descr.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Symbol = symbol.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.ChemicalName = chemicalName;
                    item.Unit = unit.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Environment = EnvironmentTypes.Recreational;
                    item.EnvironmentSubtype = EnvironmentSubTypes.Adult;
                    decimal.TryParse(values[10].ToString().Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedValue);
                    item.Value = parsedValue;
                    exparams.Add(item);

                    item = new ExposureParameter();
                    item.ExposureParameterType = extype;
                    item.Name = descr.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Symbol = symbol.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.ChemicalName = chemicalName;
                    item.Unit = unit.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Environment = EnvironmentTypes.Recreational;
                    item.EnvironmentSubtype = EnvironmentSubTypes.Senior;
                    decimal.TryParse(values[11].ToString().Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedValue);
                    item.Value = parsedValue;
                    exparams.Add(item);

                    item = new ExposureParameter();
                    item.ExposureParameterType = extype;
                    item.Name = descr.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Symbol = symbol.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.ChemicalName = chemicalName;
                    item.Unit = unit.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Environment = EnvironmentTypes.IndustrialCommercial;
                    item.EnvironmentSubtype = EnvironmentSubTypes.MainlyIndoor;
                    decimal.TryParse(values[12].ToString().Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedValue);
                    item.Value = parsedValue;
                    exparams.Add(item);

                    item = new ExposureParameter();
                    item.ExposureParameterType = extype;
                    item.Name = descr.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Symbol = symbol.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.ChemicalName = chemicalName;
                    item.Unit = unit.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Environment = EnvironmentTypes.IndustrialCommercial;
                    item.EnvironmentSubtype = EnvironmentSubTypes.IndoorOutdoor;
                    decimal.TryParse(values[13].ToString().Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedValue);
                    item.Value = parsedValue;
                    exparams.Add(item);

                    item = new ExposureParameter();
                    item.ExposureParameterType = extype;
                    item.Name = descr.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Symbol = symbol.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.ChemicalName = chemicalName;
                    item.Unit = unit.ToString().Trim().Replace("\r", "").Replace("\n", "|");
                    item.Environment = EnvironmentTypes.IndustrialCommercial;
                    item.EnvironmentSubtype = EnvironmentSubTypes.MainlyOutdoor;
                    decimal.TryParse(values[14].ToString().Replace(",", "."), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out parsedValue);
                    item.Value = parsedValue;
                    exparams.Add(item);

                }
            }
            return exparams.ToArray();
        }

        /// <summary>
        /// Each accepted row yields six ThresholdValue objects. Columns C to E give the indoor
        /// residential, recreational and industrial-commercial values, and F to H give the same
        /// three environments outdoors. All six share the CAS from column B and the chemical name
        /// from column A.
        /// </summary>
        public static ThresholdValue[] LoadThresholdValuesDb(string fileName)
        {
            var excel = ExcelReaderManager.GetReader(fileName);

            List<ThresholdValue> thresholdValues = new List<ThresholdValue>();
            excel.SetWorksheet("Concentrazioni soglia");
            int emptyRows = 0;
            int i = 0;

            while (emptyRows < 5)
            {
                i++;
                // Eight cells cover columns A to H.
                var values = excel.GetValues(i, 8);

                var descr = values[0];           // A
                var cas = values[1];             // B
                var valueIndoorRes = values[2];  // C
                var valueIndoorRec = values[3];  // D
                var valueIndoorInd = values[4];  // E
                var valueOutdoorRes = values[5]; // F
                var valueOutdoorRec = values[6]; // G
                var valueOutdoorInd = values[7]; // H
                if (descr == null || descr is DBNull || descr.ToString() == "")
                {
                    emptyRows++;
                    continue;
                }
                else
                {
                    emptyRows = 0;
                }

                // The row filter checks only columns C and D. Columns E to H are converted with
                // the same double-to-decimal cast without a type check.
                if ((valueIndoorRes is double || valueIndoorRes is decimal) &&
                    (valueIndoorRec is double || valueIndoorRec is decimal))
                {
                    // The bracket suffix is cut as in the chemical loader, but line breaks are
                    // normalised only in that branch. A name without a "[" keeps any line breaks
                    // it has.
                    var itemType = descr.ToString().Trim();
                    if (itemType.IndexOf("[") > 0)
                    {
                        itemType = itemType.Substring(0, itemType.IndexOf("[")).Trim().Replace("\r", "").Replace("\n", "|");
                    }

                    var item = new ThresholdValue();
                    // The CAS text is recomputed the same way for each of the six items, so all
                    // six carry an identical string.
                    item.CAS = cas?.ToString().Trim().Replace("\r", "").Replace("\n", "|") ?? "";
                    item.ChemicalName = itemType;
                    item.Location = LocationTypes.Indoor;
                    item.Environment = EnvironmentTypes.Residential;
                    item.Value = (decimal)(double)values[2];
                    thresholdValues.Add(item);

                    item = new ThresholdValue();
                    item.CAS = cas?.ToString().Trim().Replace("\r", "").Replace("\n", "|") ?? "";
                    item.ChemicalName = itemType;
                    item.Location = LocationTypes.Indoor;
                    item.Environment = EnvironmentTypes.Recreational;
                    item.Value = (decimal)(double)values[3];
                    thresholdValues.Add(item);

                    item = new ThresholdValue();
                    item.CAS = cas?.ToString().Trim().Replace("\r", "").Replace("\n", "|") ?? "";
                    item.ChemicalName = itemType;
                    item.Location = LocationTypes.Indoor;
                    item.Environment = EnvironmentTypes.IndustrialCommercial;
                    item.Value = (decimal)(double)values[4];
                    thresholdValues.Add(item);

                    item = new ThresholdValue();
                    item.CAS = cas?.ToString().Trim().Replace("\r", "").Replace("\n", "|") ?? "";
                    item.ChemicalName = itemType;
                    item.Location = LocationTypes.Outdoor;
                    item.Environment = EnvironmentTypes.Residential;
                    item.Value = (decimal)(double)values[5];
                    thresholdValues.Add(item);

                    item = new ThresholdValue();
                    item.CAS = cas?.ToString().Trim().Replace("\r", "").Replace("\n", "|") ?? "";
                    item.ChemicalName = itemType;
                    item.Location = LocationTypes.Outdoor;
                    item.Environment = EnvironmentTypes.Recreational;
                    item.Value = (decimal)(double)values[6];
                    thresholdValues.Add(item);

                    item = new ThresholdValue();
                    item.CAS = cas?.ToString().Trim().Replace("\r", "").Replace("\n", "|") ?? "";
                    item.ChemicalName = itemType;
                    item.Location = LocationTypes.Outdoor;
                    item.Environment = EnvironmentTypes.IndustrialCommercial;
                    item.Value = (decimal)(double)values[7];
                    thresholdValues.Add(item);
                }
            }

            return thresholdValues.ToArray();
        }

        /// <summary>
        /// Reads key-value pairs from the "Sostanze" sheet and then the "Traduzioni" sheet into one
        /// array. Column A supplies the key and column B the text; a non-string cell in B becomes
        /// an empty string. A key repeated anywhere across the two sheets stops the load with a
        /// UserMessageException naming it.
        /// </summary>
        public static Translation[] LoadTranslations(string fileName)
        {
            var excel = ExcelReaderManager.GetReader(fileName);

            List<Translation> translations = new List<Translation>();

            foreach (string item in new string[] { "Sostanze", "Traduzioni" })
            {
                excel.SetWorksheet(item);
                int emptyRows = 0;
                // The counter starts at 1 and is incremented before reading, so row 1 of each
                // sheet is skipped and reading begins at row 2.
                int i = 1;
                while (emptyRows < 5)
                {
                    i++;
                    // Only columns A and B are read.
                    var values = excel.GetValues(i, 2);

                    var itemKey = values[0]; var keyRef = values[0];
                    var itemLang = values[1];

                    // Only string cells count as keys. A numeric, blank or whitespace-only column
                    // A is treated as an empty row and advances the stop counter.
                    var keyStr = itemKey as string;
                    if (string.IsNullOrWhiteSpace(keyStr))
                    {
                        emptyRows++;
                        continue;
                    }
                    else
                    {
                        emptyRows = 0;
                    }

                    var keyRefStr = keyRef as string;
                    var langStr = itemLang as string;

                    // TrimStart followed by TrimEnd gives a full trim. keyRefStr ends up equal to
                    // keyStr because both come from column A.
                    keyStr = (keyStr?.TrimStart().TrimEnd() ?? "");
                    keyRefStr = (keyRefStr?.TrimStart().TrimEnd()) ?? "";
                    langStr = (langStr?.TrimStart().TrimEnd()) ?? "";

                    // The duplicate check is exact and case-sensitive on the trimmed key. It scans
                    // every translation loaded so far, including those from the first sheet.
                    if (translations.Exists(t => t.Key == keyStr))
                    {
                        throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorTranslations.DuplicateKey"), itemKey as string));
                    }

                    var trans = new Translation(keyStr, langStr, keyRefStr);

                    translations.Add(trans);
                }
            }

            return translations.ToArray();
        }


        /// <summary>
        /// Loads site characteristics from three sheets. The Indoor sheet gives three objects per
        /// row: residential from D, industrial-commercial from E and recreational from F. The two
        /// outdoor sheets give one object per row from column D, marked on-site or off-site through
        /// IsOffsite. Symbols and units are copied with line breaks normalised, and a non-string
        /// cell gives null.
        /// </summary>
        public static SiteCharacteristics[] LoadSiteCharacteristicsValuesDb(string fileName)
        {
            var excel = ExcelReaderManager.GetReader(fileName);

            List<SiteCharacteristics> siteCharacteristics = new List<SiteCharacteristics>();

            int itemsLoaded = 0;
            int emptyRows;
            int i;

            object[] values;

            object itemDescr;
            object itemSymbol;
            object itemUnit;
            object valueIndoorRes;
            object valueIndoorRec;
            object valueIndoorInd;

            SiteCharacteristicTypes siteType;

            excel.SetWorksheet("Indoor");
            emptyRows = 0;
            // The Indoor and on-site sheets start reading at row 1. The off-site loop below starts
            // at row 2.
            i = 0;
            while (emptyRows < 5)
            {
                i++;
                // Six cells are read, but only A to F are used: A for the blank check, B for the
                // symbol, C for the unit and D to F for the values.
                values = excel.GetValues(i, 6);

                itemDescr = values[0];
                itemSymbol = values[1];
                itemUnit = values[2];
                valueIndoorRes = values[3];
                valueIndoorInd = values[4];
                valueIndoorRec = values[5];

                if (itemDescr == null || itemDescr is DBNull || itemDescr.ToString() == "")
                {
                    emptyRows++;
                    continue;
                }
                else
                {
                    emptyRows = 0;
                }

                // All three value columns must hold numbers. A row with text or a blank among D, E
                // and F is skipped without an error.
                if ((valueIndoorRes is double || valueIndoorRes is decimal) &&
                    (valueIndoorRec is double || valueIndoorRec is decimal) &&
                    (valueIndoorInd is double || valueIndoorInd is decimal))
                {

                    itemsLoaded++;

                    // The type is resolved from the symbol text in column B, not from the
                    // description in column A.
                    siteType = EnumString.GetSiteCharacteristicTypesBySymbol(itemSymbol as string);
                    string symbol = (itemSymbol as string)?.Replace("\r", "").Replace("\n", "|");
                    string unit = (itemUnit as string)?.Replace("\r", "").Replace("\n", "|");

                    var item = new SiteCharacteristics();
                    item.Location = LocationTypes.Indoor;
                    item.Environment = EnvironmentTypes.Residential;
                    item.SiteCharacteristicType = siteType;
                    item.Value = (decimal)(double)valueIndoorRes;
                    item.Symbol = symbol;
                    item.Unit = unit;

                    siteCharacteristics.Add(item);

                    item = new SiteCharacteristics();
                    item.Location = LocationTypes.Indoor;
                    item.Environment = EnvironmentTypes.IndustrialCommercial;
                    item.SiteCharacteristicType = siteType;
                    item.Value = (decimal)(double)valueIndoorInd;
                    item.Symbol = symbol;
                    item.Unit = unit;

                    siteCharacteristics.Add(item);

                    item = new SiteCharacteristics();
                    item.Location = LocationTypes.Indoor;
                    item.Environment = EnvironmentTypes.Recreational;
                    item.SiteCharacteristicType = siteType;
                    item.Value = (decimal)(double)valueIndoorRec;
                    item.Symbol = symbol;
                    item.Unit = unit;

                    siteCharacteristics.Add(item);
                }
            }




            object valueOutdoor;

            object valueOffsiteOutdoor;

            excel.SetWorksheet("Outdoor on-site");
            emptyRows = 0;
            i = 0;
            while (emptyRows < 5)
            {
                i++;
                values = excel.GetValues(i, 4);

                itemDescr = values[0];
                itemSymbol = values[1];
                itemUnit = values[2];
                valueOutdoor = values[3];

                if (itemDescr == null || itemDescr is DBNull || itemDescr.ToString() == "")
                {
                    emptyRows++;
                    continue;
                }
                else
                {
                    emptyRows = 0;
                }


                // On this sheet only numeric values in D are taken, and a text value is skipped.
                // Outdoor items leave Environment unset.
                if (valueOutdoor is double || valueOutdoor is decimal)
                {

                    itemsLoaded++;

                    siteType = EnumString.GetSiteCharacteristicTypesBySymbol(itemSymbol as string);
                    string symbol = (itemSymbol as string)?.Replace("\r", "").Replace("\n", "|");
                    string unit = (itemUnit as string)?.Replace("\r", "").Replace("\n", "|");

                    var item1 = new SiteCharacteristics();
                    item1.Location = LocationTypes.Outdoor;
                    item1.IsOffsite = false;
                    item1.SiteCharacteristicType = siteType;
                    item1.Value = (decimal)(double)valueOutdoor;
                    item1.Symbol = symbol;
                    item1.Unit = unit;

                    siteCharacteristics.Add(item1);

                }
            }

            excel.SetWorksheet("Outdoor off-site");
            emptyRows = 0;
            // The counter starts at 1, so reading begins at row 2 of the off-site sheet.
            i = 1;
            while (emptyRows < 5)
            {
                i++;
                values = excel.GetValues(i, 4);

                itemDescr = values[0];
                itemSymbol = values[1];
                itemUnit = values[2];
                valueOffsiteOutdoor = values[3];

                if (itemDescr == null || itemDescr is DBNull || itemDescr.ToString() == "")
                {
                    emptyRows++;
                    continue;
                }
                else
                {
                    emptyRows = 0;
                }

                // A numeric column D becomes Value. A text cell is handled by the branch below.
                if (valueOffsiteOutdoor is double || valueOffsiteOutdoor is decimal)
                {

                    itemsLoaded++;

                    siteType = EnumString.GetSiteCharacteristicTypesBySymbol(itemSymbol as string);
                    string symbol = (itemSymbol as string)?.Replace("\r", "").Replace("\n", "|");
                    string unit = (itemUnit as string)?.Replace("\r", "").Replace("\n", "|");

                    var item2 = new SiteCharacteristics();
                    item2.Location = LocationTypes.Outdoor;
                    item2.IsOffsite = true;
                    item2.SiteCharacteristicType = siteType;
                    item2.Value = (decimal)(double)valueOffsiteOutdoor;
                    item2.Symbol = symbol;
                    item2.Unit = unit;

                    siteCharacteristics.Add(item2);

                }
                else if (valueOffsiteOutdoor is string)
                {


                    // Text values on the off-site sheet are stored in ValueText with line breaks
                    // normalised, and Value is left unset.
                    itemsLoaded++;

                    siteType = EnumString.GetSiteCharacteristicTypesBySymbol(itemSymbol as string);
                    string symbol = (itemSymbol as string)?.Replace("\r", "").Replace("\n", "|");
                    string unit = (itemUnit as string)?.Replace("\r", "").Replace("\n", "|");
                    string value = (valueOffsiteOutdoor as string)?.Replace("\r", "").Replace("\n", "|");

                    var item2 = new SiteCharacteristics();
                    item2.Location = LocationTypes.Outdoor;
                    item2.IsOffsite = true;
                    item2.SiteCharacteristicType = siteType;
                    item2.ValueText = value;
                    item2.Symbol = symbol;
                    item2.Unit = unit;

                    siteCharacteristics.Add(item2);
                }
            }


            return siteCharacteristics.ToArray();
        }

        /// <summary>
        /// Builds Alpha factors from three sheets, each with a running index that counts only
        /// loaded rows. The index is cast to DepthTypes or SoilLithologyTypes, so the first loaded
        /// row maps to the enum member with underlying value 0, the second to 1, and so on. Row
        /// order on the sheets must follow the enum order.
        /// </summary>
        public static Alpha[] LoadAlphaDb(string fileName)
        {
            var excel = ExcelReaderManager.GetReader(fileName);

            List<Alpha> alphas = new List<Alpha>();
            object[] values;
            var index = 0;

            object itemDescr;
            object itemProf;

            // ConstantDepth
            excel.SetWorksheet("Profondità");
            int emptyRows = 0;
            int i = 0;
            while (emptyRows < 5)
            {
                i++;
                values = excel.GetValues(i, 6);

                itemDescr = values[0];
                itemProf = values[1];

                // Each sheet ends after five blank column A cells in a row, as in the other
                // loaders.
                if (itemDescr == null || itemDescr is DBNull || itemDescr.ToString() == "")
                {
                    emptyRows++;
                    if (emptyRows > 5)
                    {
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    emptyRows = 0;
                }


                // Only a numeric column B creates an item and advances the index. A text row in
                // between does not use up an enum value, so the next numeric row takes that value
                // instead.
                if (itemProf is double || itemProf is decimal)
                {
                    Alpha item = new Alpha();
                    item.DepthTypeApp = (DepthTypes)(index);
                    item.Value = (decimal)(double)itemProf;

                    alphas.Add(item);

                    index++;
                }
            }

            // Soil Lithology
            excel.SetWorksheet("Tipo suolo");
            emptyRows = 0;
            i = 0;

            object itemType;
            object valueAlphaSubSlab;

            index = 0;

            while (emptyRows < 5)
            {
                i++;
                values = excel.GetValues(i, 6);

                itemDescr = values[0];
                itemType = values[1];
                valueAlphaSubSlab = values[2];

                if (itemDescr == null || itemDescr is DBNull || itemDescr.ToString() == "")
                {
                    emptyRows++;
                    if (emptyRows > 5)
                    {
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    emptyRows = 0;
                }


                // Both B and C must be numeric. Each row gives two items for the same lithology:
                // the column B value with IsSubslab set, then the column C value without it.
                if ((itemType is double || itemType is decimal) &&
                    (valueAlphaSubSlab is double || valueAlphaSubSlab is decimal))
                {
                    Alpha itemSubS = new Alpha();
                    itemSubS.SoilLithologyTypeApp = (SoilLithologyTypes)(index);
                    itemSubS.Value = (decimal)(double)itemType;
                    itemSubS.IsSubslab = true;

                    alphas.Add(itemSubS);

                    itemSubS = new Alpha();
                    itemSubS.SoilLithologyTypeApp = (SoilLithologyTypes)(index);
                    itemSubS.Value = (decimal)(double)valueAlphaSubSlab;

                    alphas.Add(itemSubS);


                    index++;
                }
            }



            // BioDegradation
            object itemAlphaSubslab;
            object itemAlphaBio;
            excel.SetWorksheet("Biodegradazione");
            emptyRows = 0;
            i = 0;

            index = 0;

            while (emptyRows < 5)
            {
                i++;
                values = excel.GetValues(i, 6);

                itemDescr = values[0];
                itemAlphaSubslab = values[1];
                itemAlphaBio = values[2];

                if (itemDescr == null || itemDescr is DBNull || itemDescr.ToString() == "")
                {
                    emptyRows++;
                    if (emptyRows > 5)
                    {
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    emptyRows = 0;
                }


                // A row counts when either column is numeric. Column B gives an item flagged as
                // biodegradation and subslab, and column C gives a biodegradation item without the
                // subslab flag. The index advances once per counted row, so both items of a row
                // share one depth value, and a row with only one number still uses up an index.
                if ((itemAlphaSubslab is double || itemAlphaSubslab is decimal) ||
                    (itemAlphaBio is double || itemAlphaBio is decimal))
                {
                    if (itemAlphaSubslab is double || itemAlphaSubslab is decimal)
                    {
                        Alpha itemBioSubslab = new Alpha();
                        itemBioSubslab.DepthTypeApp = (DepthTypes)(index);
                        itemBioSubslab.Value = (decimal)(double)itemAlphaSubslab;
                        itemBioSubslab.IsBiodegradation = true;
                        itemBioSubslab.IsSubslab = true;

                        alphas.Add(itemBioSubslab);
                    }

                    if (itemAlphaBio is double || itemAlphaBio is decimal)
                    {
                        Alpha itemBioOutdoor = new Alpha();
                        itemBioOutdoor.DepthTypeApp = (DepthTypes)(index);
                        itemBioOutdoor.Value = (decimal)(double)itemAlphaBio;
                        itemBioOutdoor.IsBiodegradation = true;

                        alphas.Add(itemBioOutdoor);
                    }

                    index++;
                }
            }

            return alphas.ToArray();
        }

        /// <summary>
        /// Writes the simulation's current exposure parameters into the fixed rows 4 to 11 of the
        /// "Parametri Esposizione" sheet, then calls Save. For each row it finds the parameter type
        /// from the text in column A and narrows to the chemical named in column C, if there is
        /// one. It then writes the eleven environment values into columns 5 to 15, in the same
        /// order the loader reads from E to O.
        /// </summary>
        public static void SaveCurrentExposureParameters(Simulation simulation, string fileName)
        {
            var excel = ExcelReaderManager.GetReader(fileName);

            excel.SetWorksheet("Parametri Esposizione");


            var allparams = simulation.GetExposureParameters();


            // Eight rows, 4 to 11 inclusive, are written. Rows are not searched by content, so the
            // sheet must keep its parameters in these positions.
            for (int i = 4; i <= 11; i++)
            {
                var values = excel.GetValues(i, 3);

                // When column C is blank, values come from the full parameter set returned by
                // GetExposureParameters().
                ExposureParameter[] parziali = allparams;
                var chemicalName = values[2] as string;

                var expParamText = values[0] as string;

                // The type is taken from the first simulation parameter whose Equals returns true
                // for the column A text. First throws when none does.
                ExposureParameterTypes tipoC = simulation.GetExposureParameters().First(p => p.Equals(expParamText)).ExposureParameterType;

                // When column C names a chemical, values come from that chemical's own parameter
                // set instead of the general one.
                if (!string.IsNullOrWhiteSpace(chemicalName))
                {
                    parziali = simulation.GetExposureParameters(simulation.GetChemical(chemicalName));
                }
                // After this filter, each of the eleven lookups below picks one environment and
                // subtype within the row's parameter type.
                parziali = parziali.Where(c => c.ExposureParameterType == tipoC).ToArray();
                // Each First throws when no parameter matches its environment and subtype, so all
                // eleven combinations must exist for the row's type. Only the first match of each
                // combination is written.
                excel.SetValue(i, 5, parziali.Where(p => p.Environment == EnvironmentTypes.Residential && p.EnvironmentSubtype == EnvironmentSubTypes.Baby).First().Value);
                excel.SetValue(i, 6, parziali.Where(p => p.Environment == EnvironmentTypes.Residential && p.EnvironmentSubtype == EnvironmentSubTypes.Teenager).First().Value);
                excel.SetValue(i, 7, parziali.Where(p => p.Environment == EnvironmentTypes.Residential && p.EnvironmentSubtype == EnvironmentSubTypes.Adult).First().Value);
                excel.SetValue(i, 8, parziali.Where(p => p.Environment == EnvironmentTypes.Residential && p.EnvironmentSubtype == EnvironmentSubTypes.Senior).First().Value);
                excel.SetValue(i, 9, parziali.Where(p => p.Environment == EnvironmentTypes.Recreational && p.EnvironmentSubtype == EnvironmentSubTypes.Baby).First().Value);
                excel.SetValue(i, 10, parziali.Where(p => p.Environment == EnvironmentTypes.Recreational && p.EnvironmentSubtype == EnvironmentSubTypes.Teenager).First().Value);
                excel.SetValue(i, 11, parziali.Where(p => p.Environment == EnvironmentTypes.Recreational && p.EnvironmentSubtype == EnvironmentSubTypes.Adult).First().Value);
                excel.SetValue(i, 12, parziali.Where(p => p.Environment == EnvironmentTypes.Recreational && p.EnvironmentSubtype == EnvironmentSubTypes.Senior).First().Value);
                excel.SetValue(i, 13, parziali.Where(p => p.Environment == EnvironmentTypes.IndustrialCommercial && p.EnvironmentSubtype == EnvironmentSubTypes.MainlyIndoor).First().Value);
                excel.SetValue(i, 14, parziali.Where(p => p.Environment == EnvironmentTypes.IndustrialCommercial && p.EnvironmentSubtype == EnvironmentSubTypes.IndoorOutdoor).First().Value);
                excel.SetValue(i, 15, parziali.Where(p => p.Environment == EnvironmentTypes.IndustrialCommercial && p.EnvironmentSubtype == EnvironmentSubTypes.MainlyOutdoor).First().Value);
            }

            excel.Save();
        }

        /// <summary>
        /// Reads site characteristics back from the three sheets and checks every row. At the first
        /// problem it throws a UserMessageException with a localised message that names the column
        /// A text. Outdoor sheets give one item per row. The Indoor sheet gives three: residential
        /// from D, recreational from E and industrial-commercial from F. The type comes from the
        /// name in column A, not from the symbol.
        /// </summary>
        public static List<SiteCharacteristics> ImportSiteCharacteristicsFromExcel(string fileName)
        {
            var result = new List<SiteCharacteristics>();

            var excel = ExcelReaderManager.GetReader(fileName);
            excel.SetWorksheet("Outdoor on-site");
            int emptyRows = 0;
            // Reading starts at row 2 on each sheet. A row counts as empty only when column A is
            // null; DBNull or empty text would go on to validation.
            int i = 1;
            while (emptyRows < 5)
            {
                i++;
                var values = excel.GetValues(i, 7);

                if (values[0] == null)
                {
                    emptyRows++;
                    continue;
                }
                else
                {
                    emptyRows = 0;
                }

                var item = new SiteCharacteristics();

                try
                {
                    // Any exception from the lookup is replaced by a user message, so an unknown
                    // name in A is reported with the row text instead of the technical error.
                    item.SiteCharacteristicType = EnumString.GetEnumValueSiteCharacteristicTypes(values[0] as string /* A */);
                }
                catch
                {
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Outdoor.InvalidSiteCharacteristic"), values[0]));
                }


                item.Symbol = values[1] as string; // B
                item.Unit = values[2] as string; // C

                item.Location = LocationTypes.Outdoor;
                item.IsOffsite = false;

                // Symbol and unit must be non-blank strings. A numeric cell in B or C fails this
                // check because the as cast yields null.
                if (string.IsNullOrWhiteSpace(item.Symbol))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Outdoor.InvalidSymbol"), values[0]));
                if (string.IsNullOrWhiteSpace(item.Unit))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Outdoor.InvalidUnit"), values[0]));

                // The value must convert through CastToDecimal or, if it is text, parse with
                // ParseDecimal. A null cell always fails.
                if (values[3] == null || (!values[3].CastToDecimal().HasValue && !(values[3] as string).ParseDecimal().HasValue))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Outdoor.InvalidNumericValue"), values[0]));

                // A cell that CastToDecimal accepts is stored in Value. Otherwise a string cell is
                // kept as text in ValueText.
                if (values[3] != null && values[3].CastToDecimal().HasValue)
                    item.Value = values[3].CastToDecimal().Value;
                else if (values[3] is string)
                    item.ValueText = values[3] as string;

                result.Add(item);
            }

            excel.SetWorksheet("Outdoor off-site");
            emptyRows = 0;
            i = 1;
            while (emptyRows < 5)
            {
                i++;
                var values = excel.GetValues(i, 7);

                if (values[0] == null)
                {
                    emptyRows++;
                    continue;
                }
                else
                {
                    emptyRows = 0;
                }

                var item = new SiteCharacteristics();

                try
                {
                    item.SiteCharacteristicType = EnumString.GetEnumValueSiteCharacteristicTypes(values[0] as string /* A */);
                }
                catch
                {
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Offsite.InvalidSiteCharacteristi"), values[0]));
                }

                item.Symbol = values[1] as string; // B
                item.Unit = values[2] as string; // C
                item.Location = LocationTypes.Outdoor;
                item.IsOffsite = true;

                if (string.IsNullOrWhiteSpace(item.Symbol))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Offsite.InvalidSymbol"), values[0]));
                if (string.IsNullOrWhiteSpace(item.Unit))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Offsite.InvalidUnit"), values[0]));

                // Off-site values are checked by type. The stability class must be exactly one of
                // the strings "A" to "F", uppercase with no padding. A dispersion environment must
                // be recognised by DispersionEnvironment.Get. Every other type needs a numeric
                // value.
                if (item.SiteCharacteristicType == SiteCharacteristicTypes.AthmosfericStabilityClass)
                {
                    if (!(new string[] { "A", "B", "C", "D", "E", "F" }.Contains(values[3] as string)))
                        throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Offsite.InvalidValue"), values[0]));
                }
                else if (item.SiteCharacteristicType == SiteCharacteristicTypes.DispersionEnvironment)
                {
                    if (DispersionEnvironment.Get(values[3] as string) == null)
                        throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Offsite.InvalidValue"), values[0]));
                }
                else
                {
                    if (values[3] == null || (!values[3].CastToDecimal().HasValue && !(values[3] as string).ParseDecimal().HasValue))
                        throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Offsite.InvalidNumericValue"), values[0]));
                }

                // The same storage rule as on the on-site sheet applies, so a stability class
                // letter or a dispersion environment name ends up in ValueText.
                if (values[3] != null && values[3].CastToDecimal().HasValue)
                    item.Value = values[3].CastToDecimal().Value;
                else if (values[3] is string)
                    item.ValueText = values[3] as string;

                result.Add(item);
            }


            excel.SetWorksheet("Indoor");
            emptyRows = 0;
            i = 1;
            while (emptyRows < 5)
            {
                i++;
                var values = excel.GetValues(i, 7);

                if (values[0] == null)
                {
                    emptyRows++;
                    continue;
                }
                else
                {
                    emptyRows = 0;
                }

                // Three items are built from one row and share type, symbol and unit. All checks
                // run before any item is added, so a bad value in D, E or F rejects the whole row.
                SiteCharacteristics itemIndoorResidential = new SiteCharacteristics();
                SiteCharacteristics itemIndoorRecreational = new SiteCharacteristics();
                SiteCharacteristics itemIndoorIndustrial = new SiteCharacteristics();

                /* Indoor residential - Column D */
                try
                {
                    itemIndoorResidential.SiteCharacteristicType = EnumString.GetEnumValueSiteCharacteristicTypes(values[0] as string /* A */);
                }
                catch
                {
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Indoor.InvalidSiteCharacteristic"), values[0]));
                }

                itemIndoorResidential.Symbol = values[1] as string; // B
                itemIndoorResidential.Unit = values[2] as string; // C
                itemIndoorResidential.Location = LocationTypes.Indoor;
                itemIndoorResidential.Environment = EnvironmentTypes.Residential;

                if (string.IsNullOrWhiteSpace(itemIndoorResidential.Symbol))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Indoor.InvalidSymbol"), values[0]));
                if (string.IsNullOrWhiteSpace(itemIndoorResidential.Unit))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Indoor.InvalidUnit"), values[0]));

                /* Indoor recreational - Column E */
                try
                {
                    itemIndoorRecreational.SiteCharacteristicType = EnumString.GetEnumValueSiteCharacteristicTypes(values[0] as string /* A */);
                }
                catch
                {
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Indoor.InvalidSiteCharacteristic"), values[0]));
                }

                itemIndoorRecreational.Symbol = values[1] as string; // B
                itemIndoorRecreational.Unit = values[2] as string; // C
                itemIndoorRecreational.Location = LocationTypes.Indoor;
                itemIndoorRecreational.Environment = EnvironmentTypes.Recreational;

                if (string.IsNullOrWhiteSpace(itemIndoorRecreational.Symbol))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Indoor.InvalidSymbol"), values[0]));
                if (string.IsNullOrWhiteSpace(itemIndoorRecreational.Unit))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Indoor.InvalidUnit"), values[0]));


                /* Indoor commercialIndustrial - Column F */
                try
                {
                    itemIndoorIndustrial.SiteCharacteristicType = EnumString.GetEnumValueSiteCharacteristicTypes(values[0] as string /* A */);
                }
                catch
                {
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Indoor.InvalidSiteCharacteristic"), values[0]));
                }

                itemIndoorIndustrial.Symbol = values[1] as string; // B
                itemIndoorIndustrial.Unit = values[2] as string; // C
                itemIndoorIndustrial.Location = LocationTypes.Indoor;
                itemIndoorIndustrial.Environment = EnvironmentTypes.IndustrialCommercial;

                if (string.IsNullOrWhiteSpace(itemIndoorIndustrial.Symbol))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Indoor.InvalidSymbol"), values[0]));
                if (string.IsNullOrWhiteSpace(itemIndoorIndustrial.Unit))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Indoor.InvalidUnit"), values[0]));


                // Each of D, E and F is checked separately. The first column that fails raises the
                // shared Indoor numeric-value message.
                if (values[3] == null || (!values[3].CastToDecimal().HasValue && !(values[3] as string).ParseDecimal().HasValue))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Indoor.InvalidNumericValue"), values[0]));

                if (values[4] == null || (!values[4].CastToDecimal().HasValue && !(values[4] as string).ParseDecimal().HasValue))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Indoor.InvalidNumericValue"), values[0]));

                if (values[5] == null || (!values[5].CastToDecimal().HasValue && !(values[5] as string).ParseDecimal().HasValue))
                    throw new UserMessageException(string.Format(Texts.Get("ImportExcel.ErrorSiteCharacteristics.Indoor.InvalidNumericValue"), values[0]));

                if (values[3] != null && values[3].CastToDecimal().HasValue)
                    itemIndoorResidential.Value = values[3].CastToDecimal().Value;
                else if (values[3] is string)
                    itemIndoorResidential.ValueText = values[3] as string;

                if (values[4] != null && values[4].CastToDecimal().HasValue)
                    itemIndoorRecreational.Value = values[4].CastToDecimal().Value;
                else if (values[4] is string)
                    itemIndoorRecreational.ValueText = values[4] as string;

                if (values[5] != null && values[5].CastToDecimal().HasValue)
                    itemIndoorIndustrial.Value = values[5].CastToDecimal().Value;
                else if (values[5] is string)
                    itemIndoorIndustrial.ValueText = values[5] as string;

                // Items are appended for each row in the order residential, recreational,
                // industrial-commercial.
                result.Add(itemIndoorResidential);
                result.Add(itemIndoorRecreational);
                result.Add(itemIndoorIndustrial);
            }

            return result;
        }

        /// <summary>
        /// Writes site characteristics into three sheets. Row 1 holds localised column titles, and
        /// data starts at row 2 with one row per item. Outdoor items go to the on-site or off-site
        /// sheet according to IsOffsite. Indoor items are grouped by type into one row, with
        /// residential, recreational and industrial-commercial values in columns 4 to 6. The file
        /// is saved once at the end.
        /// </summary>
        public static void ExportSiteCharacteristicsToExcel(string fileName, List<SiteCharacteristics> items)
        {
            var excel = ExcelReaderManager.GetReader(fileName);

            excel.SetWorksheet("Outdoor on-site", true);
            int row = 1;
            excel.SetValue(row, 1, Texts.Get("ExportExcel.SiteCharacteristics.ColumnSiteCharacteristic"));
            excel.SetValue(row, 2, Texts.Get("ExportExcel.SiteCharacteristics.ColumnSymbol"));
            excel.SetValue(row, 3, Texts.Get("ExportExcel.SiteCharacteristics.ColumnUnit"));
            excel.SetValue(row, 4, Texts.Get("ExportExcel.SiteCharacteristics.ColumnValue"));
            excel.SetColumnStyle(1, new ExcelStyle() { Width = 50 });

            // A null or false IsOffsite places the item on the on-site sheet.
            foreach (var item in items.Where(i => i.Location == LocationTypes.Outdoor && (!i.IsOffsite.HasValue || !i.IsOffsite.Value)))
            {
                row++;

                excel.SetValue(row, 1, item.SiteCharacteristicType.GetEnumText());
                excel.SetValue(row, 2, item.Symbol);
                excel.SetValue(row, 3, item.Unit);
                // ValueText takes precedence. Only items without text have their Value written,
                // converted to double.
                if (item.ValueText != null)
                    excel.SetValue(row, 4, item.ValueText);
                else
                    excel.SetValue(row, 4, (double)item.Value);
            }

            excel.SetWorksheet("Outdoor off-site", true);
            row = 1;
            excel.SetValue(row, 1, Texts.Get("ExportExcel.SiteCharacteristics.ColumnSiteCharacteristic"));
            excel.SetValue(row, 2, Texts.Get("ExportExcel.SiteCharacteristics.ColumnSymbol"));
            excel.SetValue(row, 3, Texts.Get("ExportExcel.SiteCharacteristics.ColumnUnit"));
            excel.SetValue(row, 4, Texts.Get("ExportExcel.SiteCharacteristics.ColumnValue"));
            excel.SetColumnStyle(1, new ExcelStyle() { Width = 50 });

            // Only items with IsOffsite explicitly true are written to the off-site sheet.
            foreach (var item in items.Where(i => i.Location == LocationTypes.Outdoor && (i.IsOffsite.HasValue && i.IsOffsite.Value)))
            {
                row++;

                excel.SetValue(row, 1, item.SiteCharacteristicType.GetEnumText());
                excel.SetValue(row, 2, item.Symbol);
                excel.SetValue(row, 3, item.Unit);
                if (item.ValueText != null)
                    excel.SetValue(row, 4, item.ValueText);
                else
                    excel.SetValue(row, 4, (double)item.Value);
            }


            excel.SetWorksheet("Indoor", true);
            row = 1;
            excel.SetValue(row, 1, Texts.Get("ExportExcel.SiteCharacteristics.ColumnSiteCharacteristic"));
            excel.SetValue(row, 2, Texts.Get("ExportExcel.SiteCharacteristics.ColumnSymbol"));
            excel.SetValue(row, 3, Texts.Get("ExportExcel.SiteCharacteristics.ColumnUnit"));
            excel.SetValue(row, 4, EnvironmentTypes.Residential.GetEnumText());
            excel.SetValue(row, 5, EnvironmentTypes.Recreational.GetEnumText());
            excel.SetValue(row, 6, EnvironmentTypes.IndustrialCommercial.GetEnumText());
            excel.SetColumnStyle(1, new ExcelStyle() { Width = 50 });


            // Writes one row per distinct indoor type, in order of first appearance. Each type
            // must have an item for all three environments, because First throws otherwise. Any
            // further items for the same type and environment are not written.
            foreach (var itemType in items.Where(i => i.Location == LocationTypes.Indoor).Select(i => i.SiteCharacteristicType).Distinct())
            {
                var qitems = items.Where(i => i.Location == LocationTypes.Indoor && i.SiteCharacteristicType == itemType);

                var itemRes = qitems.First(i => i.Environment == EnvironmentTypes.Residential);
                var itemRec = qitems.First(i => i.Environment == EnvironmentTypes.Recreational);
                var itemInd = qitems.First(i => i.Environment == EnvironmentTypes.IndustrialCommercial);

                row++;

                // Type, symbol and unit come from the residential item. The recreational and
                // industrial items contribute only their values.
                excel.SetValue(row, 1, itemRes.SiteCharacteristicType.GetEnumText());
                excel.SetValue(row, 2, itemRes.Symbol);
                excel.SetValue(row, 3, itemRes.Unit);
                if (itemRes.ValueText != null)
                    excel.SetValue(row, 4, itemRes.ValueText);
                else
                    excel.SetValue(row, 4, (double)itemRes.Value);

                if (itemRec.ValueText != null)
                    excel.SetValue(row, 5, itemRec.ValueText);
                else
                    excel.SetValue(row, 5, (double)itemRec.Value);

                if (itemInd.ValueText != null)
                    excel.SetValue(row, 6, itemInd.ValueText);
                else
                    excel.SetValue(row, 6, (double)itemInd.Value);
            }

            excel.Save();
        }
    }
}
