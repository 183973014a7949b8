/*
 * Holds the output of a simulation in six fixed sections, each a list of items keyed by chemical
 * and sample. Each item carries risk data and AcceptableC data for both the
 * residential/recreational case and the industrial case. Constructors create every nested object
 * up front, so callers only assign values and never meet null containers. GetResultsSection lets
 * code choose a section by ResultsSectionTypes instead of naming a property. The text properties
 * turn flags into localized strings at the moment they are read.
 */
using System.Collections.Generic;

namespace EvlaFen.Common.BL.BO
{
    public class SimulationResults
    {
        /// <summary>
        /// Every section is created here with its matching type tag, so each section property is
        /// non-null from construction on. The private setters keep that fixed.
        /// BiodegradationRelatedResults carries the BiodegradationSoil tag.
        /// </summary>
        public SimulationResults()
        {
            SubslabSectionResults = new SimulationResultSectionData(ResultsSectionTypes.Subslab);
            DepthRelatedResults = new SimulationResultSectionData(ResultsSectionTypes.DepthRelated);
            LithologyRelatedResults = new SimulationResultSectionData(ResultsSectionTypes.LithologyRelated);
            BiodegradationRelatedResults = new SimulationResultSectionData(ResultsSectionTypes.BiodegradationSoil);
            BiodegradationSubslabRelatedResults = new SimulationResultSectionData(ResultsSectionTypes.BiodegradationSubslab);
            GenericResults = new SimulationResultSectionData(ResultsSectionTypes.Generic);
        }

        public SimulationResultSectionData SubslabSectionResults { get; private set; }
        public SimulationResultSectionData DepthRelatedResults { get; private set; }
        public SimulationResultSectionData LithologyRelatedResults { get; private set; }
        public SimulationResultSectionData BiodegradationRelatedResults { get; private set; }
        public SimulationResultSectionData BiodegradationSubslabRelatedResults { get; private set; }
        public SimulationResultSectionData GenericResults { get; private set; }

        /// <summary>
        /// Maps each defined enum member to the property created with the same tag. For example,
        /// DepthRelated returns DepthRelatedResults.
        /// </summary>
        public SimulationResultSectionData GetResultsSection(ResultsSectionTypes resultsSectionType)
        {
            switch (resultsSectionType)
            {
                case ResultsSectionTypes.Subslab:
                    return SubslabSectionResults;
                case ResultsSectionTypes.DepthRelated:
                    return DepthRelatedResults;
                case ResultsSectionTypes.LithologyRelated:
                    return LithologyRelatedResults;
                case ResultsSectionTypes.BiodegradationSoil:
                    return BiodegradationRelatedResults;
                case ResultsSectionTypes.BiodegradationSubslab:
                    return BiodegradationSubslabRelatedResults;
                case ResultsSectionTypes.Generic:
                    return GenericResults;
            }

            // This line is reached only for an integer cast to ResultsSectionTypes that matches no
            // member, such as (ResultsSectionTypes)9, so callers passing computed values must
            // handle null.
            return null;
        }


        /// <summary>
        /// A section's type is fixed at construction. Its item list starts empty and cannot be
        /// replaced, so results are added to the existing list instead of assigning a new one.
        /// </summary>
        public class SimulationResultSectionData
        {
            public ResultsSectionTypes ResultsSectionType { get; private set; }

            public SimulationResultSectionData(ResultsSectionTypes resultsSectionType)
            {
                ResultsItems = new List<SimulationResultSectionDataItem>();
                ResultsSectionType = resultsSectionType;
            }

            public List<SimulationResultSectionDataItem> ResultsItems { get; private set; }
        }

        /// <summary>
        /// The four nested result objects are created in the constructor and their setters are
        /// private, so code fills their fields in place on a single shared instance per item.
        /// </summary>
        public class SimulationResultSectionDataItem
        {
            public SimulationResultSectionDataItem()
            {
                ResidentialRecreationalRisk = new SimulationResultResidentialRecreationalRiskData();
                IndustrialRisk = new SimulationResultIndustrialRiskData();
                ResidentialRecreationalAcceptableC = new SimulationResultResidentialRecreationalAcceptableCData();
                IndustrialAcceptableC = new SimulationResultIndustrialAcceptableCData();
            }

            public int ChemicalId { get; set; }
            public string ChemicalName { get; set; }
            public decimal SoilGasConcentration { get; set; }
            public string SamplePoint { get; set; }
            public string SampleTime { get; set; }
            public LocationTypes Location { get; set; }
            public bool IsOffsite { get; set; }
            public bool IsOverThreshold { get; set; }
            public bool IsSubslab { get; set; }
            public SimulationResultResidentialRecreationalRiskData ResidentialRecreationalRisk { get; private set; }
            public SimulationResultIndustrialRiskData IndustrialRisk { get; private set; }
            public SimulationResultResidentialRecreationalAcceptableCData ResidentialRecreationalAcceptableC { get; private set; }
            public SimulationResultIndustrialAcceptableCData IndustrialAcceptableC { get; private set; }
        }

        /// <summary>
        /// The Hi values per age group, HiFinal and R are nullable, so a value that was not
        /// computed can be told apart from a real zero.
        /// </summary>
        public class SimulationResultResidentialRecreationalRiskData
        {
            public decimal Alpha { get; set; }
            public decimal CAria { get; set; }
            public decimal? HiBaby { get; set; }
            public decimal? HiTeenager { get; set; }
            public decimal? HiAdult { get; set; }
            public decimal? HiSenior { get; set; }
            public decimal? HiFinal { get; set; }
            public bool? IsHiAcceptable { get; set; }
            /// <summary>
            /// Returns an empty string when IsHiAcceptable is null. Otherwise it returns the
            /// localized Acceptable or NotAcceptable text for the current culture.
            /// </summary>
            public string IsHiAcceptableText { get { return IsHiAcceptable.HasValue ? (IsHiAcceptable.Value ? Texts.Get("AcceptableTypes.Acceptable") : Texts.Get("AcceptableTypes.NotAcceptable")) : ""; } }
            public decimal? R { get; set; }
            public bool? IsRAcceptable { get; set; }
            public string IsRAcceptableText { get { return IsRAcceptable.HasValue ? (IsRAcceptable.Value ? Texts.Get("AcceptableTypes.Acceptable") : Texts.Get("AcceptableTypes.NotAcceptable")) : ""; } }
        }

        /// <summary>
        /// Holds values per activity level (sedentary, average, intense), each with its own
        /// critical flag. The summary strings HiCriticals and RCriticals, and their short forms,
        /// are assigned by callers rather than derived here.
        /// </summary>
        public class SimulationResultIndustrialRiskData
        {
            public decimal Alpha { get; set; }
            public decimal CAria { get; set; }
            public decimal? HiSedentary { get; set; }
            public decimal? HiAverage { get; set; }
            public decimal? HiIntense { get; set; }
            public bool? IsHiSedentaryCritical { get; set; }
            public bool? IsHiAverageCritical { get; set; }
            public bool? IsHiIntenseCritical { get; set; }
            public bool? IsHiAcceptable { get; set; }
            /// <summary>
            /// Uses the same rule as the residential text: an empty string for null, otherwise the
            /// localized acceptable or not-acceptable text.
            /// </summary>
            public string IsHiAcceptableText { get { if (IsHiAcceptable.HasValue) return IsHiAcceptable.Value ? Texts.Get("AcceptableTypes.Acceptable") : Texts.Get("AcceptableTypes.NotAcceptable"); else return ""; } }
            public string HiCriticals { get; set; }
            public string HiCriticalsShort { get; set; }

            public decimal? RSedentary { get; set; }
            public decimal? RAverage { get; set; }
            public decimal? RIntense { get; set; }
            public bool? IsRSedentaryCritical { get; set; }
            public bool? IsRAverageCritical { get; set; }
            public bool? IsRIntenseCritical { get; set; }
            public bool? IsRAcceptable { get; set; }
            public string IsRAcceptableText { get { if (IsRAcceptable.HasValue) return IsRAcceptable.Value ? Texts.Get("AcceptableTypes.Acceptable") : Texts.Get("AcceptableTypes.NotAcceptable"); else return ""; } }
            public string RCriticals { get; set; }
            public string RCriticalsShort { get; set; }
        }
        
        /// <summary>
        /// Unlike the risk data, these values are non-nullable, so an unset item reads as 0 and
        /// false.
        /// </summary>
        public class SimulationResultResidentialRecreationalAcceptableCData
        {
            public decimal CFinal { get; set; }
            public bool AcceptableExceeded { get; set; }
            /// <summary>
            /// Converts the flag to the shared Texts.YES or Texts.NO strings.
            /// </summary>
            public string AcceptableExceededText { get { return AcceptableExceeded ? Texts.YES : Texts.NO; } }
        }

        /// <summary>
        /// Holds one acceptable concentration per activity level, each with an exceeded flag, plus
        /// an overall flag and caller-supplied summary strings.
        /// </summary>
        public class SimulationResultIndustrialAcceptableCData
        {
            public decimal CSedentary { get; set; }
            public decimal CAverage { get; set; }
            public decimal CIntense { get; set; }
            public bool IsCSedentaryExceeded { get; set; }
            public bool IsCAverageExceeded { get; set; }
            public bool IsCIntenseExceeded { get; set; }
            public bool IsAcceptableExceeded { get; set; }
            public string IsAcceptableExceededText { get { return IsAcceptableExceeded ? Texts.YES : Texts.NO; } }
            public string CCriticals { get; set; }
            public string CCriticalsShort { get; set; }
        }
    }
}
