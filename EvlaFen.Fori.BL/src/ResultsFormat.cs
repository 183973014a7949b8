/*
 * Builds the column layouts that describe how per-chemical risk results are shown: one layout for
 * residential use and one for industrial or commercial use. GetFormat picks a layout by
 * environment, and each builder adds ColumnFormat objects in display order. Each column binds to a
 * member path of a result row and gets a localized header from Texts by key, a width, an optional
 * number format and scale factor, and an optional error-condition expression. Unit-dependent
 * headers and scale factors are read from the Simulation's CurrentUnit each time a builder runs,
 * so after the unit changes a new format must be requested to show it.
 */
using System.Collections.Generic;
using EvlaFen.Common.BL;
using EvlaFen.Common.Export;
using EvlaFen.Common.BL.BO;

namespace EvlaFen.Fori.BL
{
    /// <summary>
    /// Keeps a reference to one Simulation and builds a new Format object on every call, so no
    /// layout state is shared between calls.
    /// </summary>
    public class ResultsFormat : IResultsFormat
    {
        //Members
        private Simulation _Simulation;

        /// <summary>
        /// Constructor
        /// </summary>
        public ResultsFormat(Simulation simulation)
        {
            // Only the reference is stored, and CurrentUnit is read later inside the builders.
            // Unit changes made after construction therefore show up in later formats. A null
            // simulation is accepted here, but the builders throw NullReferenceException when they
            // read CurrentUnit.
            _Simulation = simulation;
        }

        /// <summary>
        /// Returns the format for given environment
        /// </summary>
        public Format GetFormat(EnvironmentTypes environment, ResultsTypes resultType)
        {
            // Only IndustrialCommercial selects the industrial layout. Every other environment,
            // including any value added later, falls back to the residential layout. resultType is
            // not used in this choice.
            if (environment == EnvironmentTypes.IndustrialCommercial)
                return GetIndustrialRisk();
            else
                return GetResidentialRisk();
        }

        /// <summary>
        /// Format for residential risk
        /// </summary>
        public Format GetResidentialRisk()
        {
            // Columns are collected in a list and copied into the array at the end, so the order
            // of the Add calls is the column order the caller sees.
            Format format = new Format();
            List<ColumnFormat> columns = new List<ColumnFormat>();

            // This one variable is reused for every column, and each section assigns a new
            // ColumnFormat first. Without that new instance, every list entry would be the same
            // object and would carry the last column's settings.
            ColumnFormat column;

            //Chemical name
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.ResidentialRisk.ChemicalName");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.ResidentialRisk.ChemicalNameMulti");
            column.Width = 200;
            // MemberName is the name the result row is read by. Dotted paths further down reach
            // into the nested risk object, so renaming a row property without changing the string
            // here breaks the column.
            column.MemberName = "ChemicalName";
            columns.Add(column);

            //Soil gas concentration
            column = new ColumnFormat();
            // The header text for this key is expected to hold a {0} placeholder that receives the
            // unit description. A text with no placeholder drops the unit, and one with a higher
            // index such as {1} makes string.Format throw FormatException.
            column.HeaderText = string.Format(Texts.Get("Fori.Results.ResidentialRisk.Flux"), _Simulation.CurrentUnit.Description);
            column.HeaderTextMultiline = string.Format(Texts.Get("Fori.Results.ResidentialRisk.FluxMulti"), _Simulation.CurrentUnit.Description);
            column.Width = 200;
            column.MemberName = "SoilGasConcentration";
            // Stored values are in the default unit and are multiplied by this factor for display.
            // For example, with a factor of 1000, a stored 0.002 is displayed as 2.00E+0.
            column.MultiplyFactor = _Simulation.CurrentUnit.ConversionFromDefault;
            // This .NET custom format gives two decimals and an exponent that always carries its
            // sign, so 12345 shows as 1.23E+4 and 0.00056 as 5.60E-4.
            column.DisplayFormat = "0.00E+0";
            columns.Add(column);

            //Sample ID
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.ResidentialRisk.SamplePoint");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.ResidentialRisk.SamplePointMulti");
            column.Width = 127;
            column.MemberName = "SamplePoint";
            // Sample ID and sample time are the only columns in this layout flagged as hideable
            // when blank. All other columns are always part of the layout.
            column.IsHideIfBlank = true;
            columns.Add(column);

            //Sample time
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.ResidentialRisk..SampleDate");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.ResidentialRisk..SampleDateMulti");
            column.Width = 150;
            column.MemberName = "SampleTime";
            column.IsHideIfBlank = true;
            columns.Add(column);

            //Chemical air concentration
            column = new ColumnFormat();
            // This header takes two placeholders: {0} is the mass unit description and {1} is the
            // volume description from the current unit.
            column.HeaderText = string.Format(Texts.Get("Fori.Results.ResidentialRisk.AirConc"), _Simulation.CurrentUnit.MassUnitType.Description, _Simulation.CurrentUnit.GetDescriptionForVolume());
            column.HeaderTextMultiline = string.Format(Texts.Get("Fori.Results.ResidentialRisk.AirConcMulti"), _Simulation.CurrentUnit.MassUnitType.Description, _Simulation.CurrentUnit.GetDescriptionForVolume());
            column.Width = 130;
            column.MemberName = "ResidentialRecreationalRisk.CAria";
            // The factor converts mass per volume. The volume factor is built as the cube of the
            // length factor, not taken from a separate volume unit. For example, with a mass
            // factor of 1000 and a length factor of 100, the result is 1000 / (100 × 100 × 100) =
            // 0.001.
            column.MultiplyFactor = _Simulation.CurrentUnit.MassUnitType.ConversionFromDefault / (_Simulation.CurrentUnit.LengthUnitType.ConversionFromDefault * _Simulation.CurrentUnit.LengthUnitType.ConversionFromDefault * _Simulation.CurrentUnit.LengthUnitType.ConversionFromDefault);
            column.DisplayFormat = "0.00E+0";
            columns.Add(column);

            //Hi baby
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.ResidentialRisk.HiBaby");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.ResidentialRisk.HiBabyMulti");
            column.Width = 100;
            column.MemberName = "ResidentialRecreationalRisk.HiBaby";
            // The hazard-index columns get no MultiplyFactor, so their values are shown as stored,
            // whatever unit is selected.
            column.DisplayFormat = "0.00E+0";
            columns.Add(column);

            //Hi teenager
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.ResidentialRisk.HiTeenager");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.ResidentialRisk.HiTeenagerMulti");
            column.Width = 150;
            column.MemberName = "ResidentialRecreationalRisk.HiTeenager";
            column.DisplayFormat = "0.00E+0";
            columns.Add(column);

            //Hi adult
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.ResidentialRisk.HiAdult");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.ResidentialRisk.HiAdultMulti");
            column.Width = 100;
            column.MemberName = "ResidentialRecreationalRisk.HiAdult";
            column.DisplayFormat = "0.00E+0";
            columns.Add(column);

            //Hi senior
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.ResidentialRisk.HiSenior");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.ResidentialRisk.HiSeniorMulti");
            column.Width = 100;
            column.MemberName = "ResidentialRecreationalRisk.HiSenior";
            column.DisplayFormat = "0.00E+0";
            columns.Add(column);

            //Hi final
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.ResidentialRisk.HiFinal");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.ResidentialRisk.HiFinalMulti");
            column.Width = 100;
            column.MemberName = "ResidentialRecreationalRisk.HiFinal";
            column.DisplayFormat = "0.00E+0";
            // The leading "!" negates the named boolean, so this cell is flagged when
            // IsHiAcceptable is false. The next column uses the same condition, so the number and
            // its verdict are flagged together.
            column.ErrorCondition = "!ResidentialRecreationalRisk.IsHiAcceptable";
            columns.Add(column);

            //Hi acceptable
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.ResidentialRisk.HiAcceptable");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.ResidentialRisk.HiAcceptableMulti");
            column.Width = 150;
            // This column shows the text form of the verdict, while its error condition reads the
            // boolean member of the same object.
            column.MemberName = "ResidentialRecreationalRisk.IsHiAcceptableText";
            column.ErrorCondition = "!ResidentialRecreationalRisk.IsHiAcceptable";
            columns.Add(column);

            //R final
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.ResidentialRisk.RFinal");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.ResidentialRisk.RFinalMulti");
            column.Width = 100;
            column.MemberName = "ResidentialRecreationalRisk.R";
            column.DisplayFormat = "0.00E+0";
            // This uses the same pairing as the hazard index: the value and the acceptability text
            // below are both flagged when IsRAcceptable is false.
            column.ErrorCondition = "!ResidentialRecreationalRisk.IsRAcceptable";
            columns.Add(column);

            //R acceptable
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.ResidentialRisk.RAcceptable");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.ResidentialRisk.RAcceptableMulti");
            column.Width = 150;
            column.MemberName = "ResidentialRecreationalRisk.IsRAcceptableText";
            column.ErrorCondition = "!ResidentialRecreationalRisk.IsRAcceptable";
            columns.Add(column);

            // The array is taken only after all columns are added, and each call builds a new
            // Format. A caller that edits the result therefore does not affect any other caller.
            format.Columns = columns.ToArray();
            return format;
        }

        /// <summary>
        /// Format for industrial risk
        /// </summary>
        public Format GetIndustrialRisk()
        {
            // The first five columns mirror the residential layout with the same widths, factors
            // and formats. Only the text keys and the air-concentration member path differ, which
            // here point at IndustrialRisk.
            Format format = new Format();
            List<ColumnFormat> columns = new List<ColumnFormat>();

            ColumnFormat column;

            //Chemical name
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.IndustrialRisk.ChemicalName");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.IndustrialRisk.ChemicalNameMulti");
            column.Width = 200;
            column.MemberName = "ChemicalName";
            columns.Add(column);

            //Soil gas concentration
            column = new ColumnFormat();
            column.HeaderText = string.Format(Texts.Get("Fori.Results.IndustrialRisk.Flux"), _Simulation.CurrentUnit.Description);
            column.HeaderTextMultiline = string.Format(Texts.Get("Fori.Results.IndustrialRisk.FluxMulti"), _Simulation.CurrentUnit.Description);
            column.Width = 200;
            column.MemberName = "SoilGasConcentration";
            column.MultiplyFactor = _Simulation.CurrentUnit.ConversionFromDefault;
            column.DisplayFormat = "0.00E+0";
            columns.Add(column);

            //Sample ID
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.IndustrialRisk.SamplePoint");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.IndustrialRisk.SamplePointMulti");
            column.Width = 127;
            column.MemberName = "SamplePoint";
            column.IsHideIfBlank = true;
            columns.Add(column);

            //Sample time
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.IndustrialRisk.SampleDate");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.IndustrialRisk.SampleDateMulti");
            column.Width = 150;
            column.MemberName = "SampleTime";
            column.IsHideIfBlank = true;
            columns.Add(column);

            //Chemical air concentration
            column = new ColumnFormat();
            // As in the residential layout, {0} receives the mass unit description and {1} the
            // volume description.
            column.HeaderText = string.Format(Texts.Get("Fori.Results.IndustrialRisk.AirConc"), _Simulation.CurrentUnit.MassUnitType.Description, _Simulation.CurrentUnit.GetDescriptionForVolume());
            column.HeaderTextMultiline = string.Format(Texts.Get("Fori.Results.IndustrialRisk.AirConcMulti"), _Simulation.CurrentUnit.MassUnitType.Description, _Simulation.CurrentUnit.GetDescriptionForVolume());
            column.Width = 130;
            column.MemberName = "IndustrialRisk.CAria";
            // This is the same mass-over-length-cubed factor as the residential air concentration,
            // so the two layouts scale this column identically.
            column.MultiplyFactor = _Simulation.CurrentUnit.MassUnitType.ConversionFromDefault / (_Simulation.CurrentUnit.LengthUnitType.ConversionFromDefault * _Simulation.CurrentUnit.LengthUnitType.ConversionFromDefault * _Simulation.CurrentUnit.LengthUnitType.ConversionFromDefault);
            column.DisplayFormat = "0.00E+0";
            columns.Add(column);

            //Hi indoor
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.IndustrialRisk.HiIndoor");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.IndustrialRisk.HiIndoorMulti");
            column.Width = 150;
            // The indoor header is bound to HiSedentary, the indoor/outdoor header to HiAverage
            // and the outdoor header to HiIntense. Changing a header key or member name here must
            // keep these pairs aligned.
            column.MemberName = "IndustrialRisk.HiSedentary";
            column.DisplayFormat = "0.00E+0";
            // Unlike the acceptability columns, these per-scenario conditions have no "!". A cell
            // is flagged when its Critical flag is true, not when an acceptable flag is false.
            column.ErrorCondition = "IndustrialRisk.IsHiSedentaryCritical";
            columns.Add(column);

            //Hi indoor.outdoor
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.IndustrialRisk.HiIndoorOutdoor");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.IndustrialRisk.HiIndoorOutdoorMulti");
            column.Width = 150;
            column.MemberName = "IndustrialRisk.HiAverage";
            column.DisplayFormat = "0.00E+0";
            column.ErrorCondition = "IndustrialRisk.IsHiAverageCritical";
            columns.Add(column);

            //Hi outdoor
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.IndustrialRisk.HiOutdoor");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.IndustrialRisk.HiOutdoorMulti");
            column.Width = 150;
            column.MemberName = "IndustrialRisk.HiIntense";
            column.DisplayFormat = "0.00E+0";
            column.ErrorCondition = "IndustrialRisk.IsHiIntenseCritical";
            columns.Add(column);

            //Hi acceptability
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.IndustrialRisk.HiAcceptable");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.IndustrialRisk.HiAcceptableMulti");
            column.Width = 150;
            column.MemberName = "IndustrialRisk.IsHiAcceptableText";
            // This condition switches back to the negated form and flags the verdict when
            // IsHiAcceptable is false.
            column.ErrorCondition = "!IndustrialRisk.IsHiAcceptable";
            columns.Add(column);

            //Hi criticals
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.IndustrialRisk.HiCriticals");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.IndustrialRisk.HiCriticalsMulti");
            column.Width = 116;
            // The short list of critical scenarios uses the same condition as the verdict column
            // before it, so both are flagged together.
            column.MemberName = "IndustrialRisk.HiCriticalsShort";
            column.ErrorCondition = "!IndustrialRisk.IsHiAcceptable";
            columns.Add(column);

            //R indoor
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.IndustrialRisk.RIndoor");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.IndustrialRisk.RIndoorMulti");
            column.Width = 150;
            // The carcinogenic-risk block repeats the hazard-index pattern: three scenario columns
            // flagged by their own Critical flags, then a verdict and a criticals column flagged
            // by IsRAcceptable.
            column.MemberName = "IndustrialRisk.RSedentary";
            column.DisplayFormat = "0.00E+0";
            column.ErrorCondition = "IndustrialRisk.IsRSedentaryCritical";
            columns.Add(column);

            //R indoor.outdoor
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.IndustrialRisk.RIndoorOutdoor");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.IndustrialRisk.RIndoorOutdoorMulti");
            column.Width = 150;
            column.MemberName = "IndustrialRisk.RAverage";
            column.DisplayFormat = "0.00E+0";
            column.ErrorCondition = "IndustrialRisk.IsRAverageCritical";
            columns.Add(column);

            //R outdoor
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.IndustrialRisk.ROutdoor");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.IndustrialRisk.ROutdoorMulti");
            column.Width = 150;
            column.MemberName = "IndustrialRisk.RIntense";
            column.DisplayFormat = "0.00E+0";
            column.ErrorCondition = "IndustrialRisk.IsRIntenseCritical";
            columns.Add(column);

            //R acceptability
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.IndustrialRisk.RAcceptable");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.IndustrialRisk.RAcceptableMulti");
            column.Width = 150;
            column.MemberName = "IndustrialRisk.IsRAcceptableText";
            column.ErrorCondition = "!IndustrialRisk.IsRAcceptable";
            columns.Add(column);

            //R criticals
            column = new ColumnFormat();
            column.HeaderText = Texts.Get("Fori.Results.IndustrialRisk.RCriticals");
            column.HeaderTextMultiline = Texts.Get("Fori.Results.IndustrialRisk.RCriticalsMulti");
            // This criticals column is set at 250, wider than the 116 used for the hazard-index
            // criticals column.
            column.Width = 250;
            column.MemberName = "IndustrialRisk.RCriticalsShort";
            column.ErrorCondition = "!IndustrialRisk.IsRAcceptable";
            columns.Add(column);

            // As in the residential builder, the column array is fixed only here, once every
            // column has been added in display order.
            format.Columns = columns.ToArray();
            return format;
        }
    }
}
