/*
 * Builds the column layouts for a table of simulation results: the header texts, widths, bound
 * member paths, number formats and highlight conditions for each column. GetFormat picks one of
 * four builders from the environment and result type, and each builder returns a freshly built
 * Format whose column array follows the order the columns are added. The only state is the
 * Simulation passed to the constructor; every builder reads its CurrentUnit when called, so
 * concentration headers and scale factors follow the unit selected at that moment. All four
 * layouts start with the same four columns (chemical name, soil gas concentration, sample point,
 * sample time) and then add their own result columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaFen.Common.Export;
using EvlaFen.Common.BL.BO;

namespace EvlaFen.PellaTix.BL
{
    /// <summary>
    /// Holds no cached layouts: every Get call allocates a new Format and new ColumnFormat objects,
    /// so a caller may change a returned layout without affecting later calls.
    /// </summary>
    public class ResultsFormat : IResultsFormat
    {
        /// <summary>
        /// The simulation whose CurrentUnit supplies the unit description and conversion factor for
        /// every concentration column; it is read on each builder call, not captured at
        /// construction.
        /// </summary>
        private Simulation _Simulation;

        /// <summary>
        /// Inicializira nov object ResultsFormat
        /// za podano Simulation
        /// </summary>
        public ResultsFormat(Simulation simulation)
        {
            // The reference is stored without a check; a null simulation only fails later, with a
            // NullReferenceException, when a builder reads CurrentUnit.
            _Simulation = simulation;
        }

        /// <summary>
        /// Vrne format za želeno okolje in rezultat
        /// </summary>
        public Format GetFormat(EnvironmentTypes environment, ResultsTypes resultType)
        {
            // Two levels of choice: the environment picks industrial or residential, then the
            // result type picks the risk or the acceptable-concentration layout. For example,
            // (IndustrialCommercial, Risk) gives GetIndustrialRisk, while any other environment
            // with Risk gives GetResidentialRisk.
            switch (environment)
            {
                case EnvironmentTypes.IndustrialCommercial:
                    {
                        switch (resultType)
                        {
                            case ResultsTypes.Risk:
                                {
                                    return GetIndustrialRisk();
                                }
                            // Any result type other than Risk, including values added to the enum
                            // later, falls through to the acceptable-concentration layout.
                            default:
                                {
                                    return GetIndustrialAcceptableC();
                                }
                        }
                    }
                // Every environment other than IndustrialCommercial is laid out as residential, so
                // a new environment value gets residential columns unless a case is added here.
                default:
                    {
                        switch (resultType)
                        {
                            case ResultsTypes.Risk:
                                {
                                    return GetResidentialRisk();
                                }
                            default:
                                {
                                    return GetResidentialAcceptableC();
                                }
                        }
                    }
            }
        }

        /// <summary>
        /// Vrne format za rezidencialne rezultate
        /// </summary>
        public Format GetResidentialRisk()
        {
            // Builds the 13-column residential risk table: four shared identification columns,
            // then the alpha value, the per-age HI values, the final HI with its acceptability
            // text, and the R value with its acceptability text.
            Format format = new Format();
            List<ColumnFormat> columns = new List<ColumnFormat>();
            // One variable is reused for every column, and each block starts with a new
            // ColumnFormat. ColumnFormat is a reference type, so skipping the new would make the
            // list hold the same object several times, and every entry would end up with the last
            // block's settings.
            ColumnFormat c = null;

            c = new ColumnFormat();
            // The two header texts come from separate text keys, a single-line one and a "Multi"
            // variant, so a renamed column must be changed in both keys.
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialRisk.ChemicalName");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialRisk.ChemicalNameMulti");
            c.Width = 200;
            c.MemberName = "ChemicalName";
            columns.Add(c);

            c = new ColumnFormat();
            // The unit description is inserted into the localized header through String.Format, so
            // the text behind this key is expected to hold a {0} placeholder. Without one the unit
            // is silently left out, and a placeholder with a higher index makes String.Format
            // throw a FormatException.
            c.HeaderText = String.Format(Texts.Get("PellaTix.Results.ResidentialRisk.Concentration"), _Simulation.CurrentUnit.Description);
            c.HeaderTextMultiline = String.Format(Texts.Get("PellaTix.Results.ResidentialRisk.ConcentrationMulti"), _Simulation.CurrentUnit.Description);
            c.Width = 200;
            c.MemberName = "SoilGasConcentration";
            // The factor comes from the same CurrentUnit as the header's unit description, which
            // keeps the label and the scaled values consistent; the bound member itself is the
            // value in the default unit.
            c.MultiplyFactor = _Simulation.CurrentUnit.ConversionFromDefault;
            // .NET custom scientific format with two decimals and a minimal exponent: 12345 shows
            // as "1.23E+4" and 0.000456 as "4.56E-4".
            c.DisplayFormat = "0.00E+0";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialRisk.SamplePoint");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialRisk.SamplePointMulti");
            c.Width = 127;
            c.MemberName = "SamplePoint";
            // Sample point and date are flagged with IsHideIfBlank, so their display depends on
            // whether the data holds values. The concentration and result columns never set it.
            c.IsHideIfBlank = true;
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialRisk.SampleDate");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialRisk.SampleDateMulti");
            c.Width = 150;
            c.MemberName = "SampleTime";
            c.IsHideIfBlank = true;
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialRisk.Alpha");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialRisk.AlphaMulti");
            c.Width = 80;
            // Member names with a dot reach into a nested object of the row, here
            // ResidentialRecreationalRisk; they are plain strings, so renaming the property does
            // not update them and gives no compile error.
            c.MemberName = "ResidentialRecreationalRisk.Alpha";
            c.DisplayFormat = "0.00E+0";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialRisk.HiBaby");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialRisk.HiBabyMulti");
            c.Width = 100;
            // The four age-group HI columns share the same format and differ only in key, width
            // and member.
            c.MemberName = "ResidentialRecreationalRisk.HiBaby";
            c.DisplayFormat = "0.00E+0";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialRisk.HiTeenager");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialRisk.HiTeenagerMulti");
            c.Width = 150;
            c.MemberName = "ResidentialRecreationalRisk.HiTeenager";
            c.DisplayFormat = "0.00E+0";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialRisk.HiAdult");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialRisk.HiAdultMulti");
            c.Width = 100;
            c.MemberName = "ResidentialRecreationalRisk.HiAdult";
            c.DisplayFormat = "0.00E+0";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialRisk.HiSenior");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialRisk.HiSeniorMulti");
            c.Width = 100;
            c.MemberName = "ResidentialRecreationalRisk.HiSenior";
            c.DisplayFormat = "0.00E+0";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialRisk.HiFinal");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialRisk.HiFinalMulti");
            c.Width = 100;
            c.MemberName = "ResidentialRecreationalRisk.HiFinal";
            c.DisplayFormat = "0.00E+0";
            // The condition string names the IsHiAcceptable flag with a leading "!", so it is tied
            // to the flag being false. The same string is repeated on the text column below, which
            // keeps the number and its acceptability text highlighted together.
            c.ErrorCondition = "!ResidentialRecreationalRisk.IsHiAcceptable";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialRisk.HiAcceptable");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialRisk.HiAcceptableMulti");
            c.Width = 150;
            // Binds to a text member, so it has no DisplayFormat or MultiplyFactor, unlike the
            // numeric columns.
            c.MemberName = "ResidentialRecreationalRisk.IsHiAcceptableText";
            c.ErrorCondition = "!ResidentialRecreationalRisk.IsHiAcceptable";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialRisk.RFinal");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialRisk.RFinalMulti");
            c.Width = 100;
            c.MemberName = "ResidentialRecreationalRisk.R";
            c.DisplayFormat = "0.00E+0";
            // R follows the same number-plus-text pattern as HI, but uses the IsRAcceptable flag
            // of the same nested object.
            c.ErrorCondition = "!ResidentialRecreationalRisk.IsRAcceptable";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialRisk.RAcceptable");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialRisk.RAcceptableMulti");
            c.Width = 150;
            c.MemberName = "ResidentialRecreationalRisk.IsRAcceptableText";
            c.ErrorCondition = "!ResidentialRecreationalRisk.IsRAcceptable";
            columns.Add(c);

            // ToArray copies the list in insertion order, so the order of the blocks above is the
            // column order of the layout.
            format.Columns = columns.ToArray();
            return format;
        }

        /// <summary>
        /// Vrne format za rezidencialne rezultate
        /// </summary>
        public Format GetResidentialAcceptableC()
        {
            // Builds the 6-column residential acceptable-concentration table: the four shared
            // columns, the final acceptable concentration, and a text column telling whether it is
            // exceeded.
            Format format = new Format();
            List<ColumnFormat> columns = new List<ColumnFormat>();
            ColumnFormat c = null;

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialAcceptableC.ChemicalName");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialAcceptableC.ChemicalNameMulti");
            c.Width = 200;
            c.MemberName = "ChemicalName";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = String.Format(Texts.Get("PellaTix.Results.ResidentialAcceptableC.Concentration"), _Simulation.CurrentUnit.Description);
            c.HeaderTextMultiline = String.Format(Texts.Get("PellaTix.Results.ResidentialAcceptableC.ConcentrationMulti"), _Simulation.CurrentUnit.Description);
            c.Width = 200;
            c.MemberName = "SoilGasConcentration";
            c.MultiplyFactor = _Simulation.CurrentUnit.ConversionFromDefault;
            c.DisplayFormat = "0.00E+0";
            // Unlike the other three layouts, this measured-concentration column carries a
            // highlight condition. It uses AcceptableExceeded of the nested
            // acceptable-concentration object without negation, so it follows the same flag as the
            // CFinal column.
            c.ErrorCondition = "ResidentialRecreationalAcceptableC.AcceptableExceeded";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialAcceptableC.SamplePoint");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialAcceptableC.SamplePointMulti");
            c.Width = 127;
            c.MemberName = "SamplePoint";
            c.IsHideIfBlank = true;
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialAcceptableC.SampleDate");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialAcceptableC.SampleDateMulti");
            c.Width = 150;
            c.MemberName = "SampleTime";
            c.IsHideIfBlank = true;
            columns.Add(c);

            c = new ColumnFormat();
            // CFinal is a concentration like the measured value, so it gets the same
            // unit-formatted header and the same conversion factor. Without the factor, it would
            // be shown in the default unit while the header names the current one.
            c.HeaderText = String.Format(Texts.Get("PellaTix.Results.ResidentialAcceptableC.CFinal"), _Simulation.CurrentUnit.Description);
            c.HeaderTextMultiline = String.Format(Texts.Get("PellaTix.Results.ResidentialAcceptableC.CFinalMulti"), _Simulation.CurrentUnit.Description);
            c.Width = 190;
            c.MemberName = "ResidentialRecreationalAcceptableC.CFinal";
            c.MultiplyFactor = _Simulation.CurrentUnit.ConversionFromDefault;
            c.DisplayFormat = "0.00E+0";
            c.ErrorCondition = "ResidentialRecreationalAcceptableC.AcceptableExceeded";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.ResidentialAcceptableC.CAcceptable");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.ResidentialAcceptableC.CAcceptableMulti");
            // This text column sets no ErrorCondition, so only the two concentration columns above
            // carry the exceeded highlight in this layout.
            c.Width = 250;
            c.MemberName = "ResidentialRecreationalAcceptableC.AcceptableExceededText";
            columns.Add(c);

            format.Columns = columns.ToArray();
            return format;
        }

        /// <summary>
        /// Vrne format za industrijske rezultate
        /// </summary>
        public Format GetIndustrialRisk()
        {
            // Builds the 14-column industrial risk table. After the shared columns come three HI
            // values and three R values, each group followed by an acceptability text and a short
            // list of critical cases.
            Format format = new Format();
            List<ColumnFormat> columns = new List<ColumnFormat>();
            ColumnFormat c = null;

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialRisk.ChemicalName");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialRisk.ChemicalNameMulti");
            c.Width = 200;
            c.MemberName = "ChemicalName";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = String.Format(Texts.Get("PellaTix.Results.IndustrialRisk.Concentration"), _Simulation.CurrentUnit.Description);
            c.HeaderTextMultiline = String.Format(Texts.Get("PellaTix.Results.IndustrialRisk.ConcentrationMulti"), _Simulation.CurrentUnit.Description);
            c.Width = 200;
            c.MemberName = "SoilGasConcentration";
            c.MultiplyFactor = _Simulation.CurrentUnit.ConversionFromDefault;
            c.DisplayFormat = "0.00E+0";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialRisk.SamplePoint");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialRisk.SamplePointMulti");
            c.Width = 127;
            c.MemberName = "SamplePoint";
            c.IsHideIfBlank = true;
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialRisk.SampleDate");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialRisk.SampleDateMulti");
            c.Width = 150;
            c.MemberName = "SampleTime";
            c.IsHideIfBlank = true;
            columns.Add(c);

            c = new ColumnFormat();
            // Header keys and member names use different words here: the Indoor header is bound to
            // HiSedentary, IndoorOutdoor to HiAverage and Outdoor to HiIntense. The pairing is
            // kept only by these lines, so changing a key or a member alone mismatches label and
            // data.
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialRisk.HiIndoor");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialRisk.HiIndoorMulti");
            c.Width = 150;
            c.MemberName = "IndustrialRisk.HiSedentary";
            c.DisplayFormat = "0.00E+0";
            // Each per-scenario HI column uses its own positive "Critical" flag, while the summary
            // columns below use the negated IsHiAcceptable. So one value can be highlighted on its
            // own, and the summary is highlighted whenever the overall result is not acceptable.
            c.ErrorCondition = "IndustrialRisk.IsHiSedentaryCritical";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialRisk.HiIndoorOutdoor");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialRisk.HiIndoorOutdoorMulti");
            c.Width = 150;
            c.MemberName = "IndustrialRisk.HiAverage";
            c.DisplayFormat = "0.00E+0";
            c.ErrorCondition = "IndustrialRisk.IsHiAverageCritical";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialRisk.HiOutdoor");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialRisk.HiOutdoorMulti");
            c.Width = 150;
            c.MemberName = "IndustrialRisk.HiIntense";
            c.DisplayFormat = "0.00E+0";
            c.ErrorCondition = "IndustrialRisk.IsHiIntenseCritical";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialRisk.HiAcceptable");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialRisk.HiAcceptableMulti");
            c.Width = 150;
            c.MemberName = "IndustrialRisk.IsHiAcceptableText";
            c.ErrorCondition = "!IndustrialRisk.IsHiAcceptable";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialRisk.HiCriticals");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialRisk.HiCriticalsMulti");
            c.Width = 116;
            // The short critical summary shares the summary's condition, so it is highlighted
            // together with the acceptability text.
            c.MemberName = "IndustrialRisk.HiCriticalsShort";
            c.ErrorCondition = "!IndustrialRisk.IsHiAcceptable";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialRisk.RIndoor");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialRisk.RIndoorMulti");
            c.Width = 150;
            // The R group uses the same scenario mapping as the HI group: the Indoor header is
            // bound to RSedentary, IndoorOutdoor to RAverage and Outdoor to RIntense, each with
            // its own Critical flag.
            c.MemberName = "IndustrialRisk.RSedentary";
            c.DisplayFormat = "0.00E+0";
            c.ErrorCondition = "IndustrialRisk.IsRSedentaryCritical";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialRisk.RIndoorOutdoor");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialRisk.RIndoorOutdoorMulti");
            c.Width = 150;
            c.MemberName = "IndustrialRisk.RAverage";
            c.DisplayFormat = "0.00E+0";
            c.ErrorCondition = "IndustrialRisk.IsRAverageCritical";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialRisk.ROutdoor");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialRisk.ROutdoorMulti");
            c.Width = 150;
            c.MemberName = "IndustrialRisk.RIntense";
            c.DisplayFormat = "0.00E+0";
            c.ErrorCondition = "IndustrialRisk.IsRIntenseCritical";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialRisk.RAcceptable");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialRisk.RAcceptableMulti");
            c.Width = 150;
            c.MemberName = "IndustrialRisk.IsRAcceptableText";
            c.ErrorCondition = "!IndustrialRisk.IsRAcceptable";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialRisk.RCriticals");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialRisk.RCriticalsMulti");
            // The R criticals column is set wider, at 250, than its HI counterpart, at 116; the
            // two groups are otherwise built the same way.
            c.Width = 250;
            c.MemberName = "IndustrialRisk.RCriticalsShort";
            c.ErrorCondition = "!IndustrialRisk.IsRAcceptable";
            columns.Add(c);

            format.Columns = columns.ToArray();
            return format;
        }

        /// <summary>
        /// Vrne format za industrijske rezultate
        /// </summary>
        public Format GetIndustrialAcceptableC()
        {
            // Builds the 9-column industrial acceptable-concentration table: the shared columns,
            // acceptable concentrations for the three scenarios, an exceeded text and a short
            // criticals list.
            Format format = new Format();
            List<ColumnFormat> columns = new List<ColumnFormat>();
            ColumnFormat c = null;

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialAcceptableC.ChemicalName");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialAcceptableC.ChemicalNameMulti");
            c.Width = 200;
            c.MemberName = "ChemicalName";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = String.Format(Texts.Get("PellaTix.Results.IndustrialAcceptableC.Concentration"), _Simulation.CurrentUnit.Description);
            c.HeaderTextMultiline = String.Format(Texts.Get("PellaTix.Results.IndustrialAcceptableC.ConcentrationMulti"), _Simulation.CurrentUnit.Description);
            c.Width = 200;
            // In this layout, the measured-concentration column sets no ErrorCondition, unlike the
            // residential acceptable-concentration layout.
            c.MemberName = "SoilGasConcentration";
            c.MultiplyFactor = _Simulation.CurrentUnit.ConversionFromDefault;
            c.DisplayFormat = "0.00E+0";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialAcceptableC.SamplePoint");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialAcceptableC.SamplePointMulti");
            c.Width = 127;
            c.MemberName = "SamplePoint";
            c.IsHideIfBlank = true;
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialAcceptableC.SampleDate");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialAcceptableC.SampleDateMulti");
            c.Width = 150;
            c.MemberName = "SampleTime";
            c.IsHideIfBlank = true;
            columns.Add(c);

            c = new ColumnFormat();
            // Each of the three scenario concentrations gets the unit-formatted headers and the
            // conversion factor from CurrentUnit, like the measured concentration, so all four
            // concentration columns appear in the same unit.
            c.HeaderText = String.Format(Texts.Get("PellaTix.Results.IndustrialAcceptableC.CAccIndoor"), _Simulation.CurrentUnit.Description);
            c.HeaderTextMultiline = String.Format(Texts.Get("PellaTix.Results.IndustrialAcceptableC.CAccIndoorMulti"), _Simulation.CurrentUnit.Description);
            c.Width = 280;
            c.MemberName = "IndustrialAcceptableC.CSedentary";
            c.MultiplyFactor = _Simulation.CurrentUnit.ConversionFromDefault;
            c.DisplayFormat = "0.00E+0";
            // Each scenario column is tied to its own Is...Exceeded flag, so only the scenario
            // whose limit is exceeded is highlighted.
            c.ErrorCondition = "IndustrialAcceptableC.IsCSedentaryExceeded";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = String.Format(Texts.Get("PellaTix.Results.IndustrialAcceptableC.CAccIndoorOutdoor"), _Simulation.CurrentUnit.Description);
            c.HeaderTextMultiline = String.Format(Texts.Get("PellaTix.Results.IndustrialAcceptableC.CAccIndoorOutdoorMulti"), _Simulation.CurrentUnit.Description);
            c.Width = 280;
            c.MemberName = "IndustrialAcceptableC.CAverage";
            c.MultiplyFactor = _Simulation.CurrentUnit.ConversionFromDefault;
            c.DisplayFormat = "0.00E+0";
            c.ErrorCondition = "IndustrialAcceptableC.IsCAverageExceeded";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = String.Format(Texts.Get("PellaTix.Results.IndustrialAcceptableC.CAccOutdoor"), _Simulation.CurrentUnit.Description);
            c.HeaderTextMultiline = String.Format(Texts.Get("PellaTix.Results.IndustrialAcceptableC.CAccOutdoorMulti"), _Simulation.CurrentUnit.Description);
            c.Width = 280;
            c.MemberName = "IndustrialAcceptableC.CIntense";
            c.MultiplyFactor = _Simulation.CurrentUnit.ConversionFromDefault;
            c.DisplayFormat = "0.00E+0";
            c.ErrorCondition = "IndustrialAcceptableC.IsCIntenseExceeded";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialAcceptableC.CAccExceeded");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialAcceptableC.CAccExceededMulti");
            c.Width = 240;
            c.MemberName = "IndustrialAcceptableC.IsAcceptableExceededText";
            // The summary text and the criticals list are both tied to the overall
            // IsAcceptableExceeded flag without negation. Here the flag names the bad case, while
            // the risk layouts negate an "acceptable" flag.
            c.ErrorCondition = "IndustrialAcceptableC.IsAcceptableExceeded";
            columns.Add(c);

            c = new ColumnFormat();
            c.HeaderText = Texts.Get("PellaTix.Results.IndustrialAcceptableC.CAccCriticals");
            c.HeaderTextMultiline = Texts.Get("PellaTix.Results.IndustrialAcceptableC.CAccCriticalsMulti");
            c.Width = 250;
            c.MemberName = "IndustrialAcceptableC.CCriticalsShort";
            c.ErrorCondition = "IndustrialAcceptableC.IsAcceptableExceeded";
            columns.Add(c);

            // As in the other builders, the array keeps the insertion order, and the caller
            // receives a new Format on each call.
            format.Columns = columns.ToArray();
            return format;
        }
    }
}
