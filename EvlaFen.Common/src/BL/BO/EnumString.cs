/*
 * Maps the enums of this namespace to display texts and, for site characteristics and exposure
 * parameters, also to short lowercase symbols, and converts both back to the enum value. The
 * static constructor fills the two symbol tables once and then calls LoadEnumTexts, which clears
 * and refills every text table from Texts.Get. Calling LoadEnumTexts again refreshes the texts
 * while the symbols stay as first set. The GetEnumText overloads and the symbol getters read the
 * tables by enum value, and the GetEnumValue and BySymbol methods scan the stored strings to
 * recover the enum. Environment subtypes and result sections keep a full and a short text in small
 * nested records.
 */
using EvlaFen.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvlaFen.Common.BL.BO
{
    /// <summary>
    /// All members are static and the tables are private, so callers reach them only through these
    /// methods; an enum value missing from a table shows up as an exception at the lookup, never as
    /// a null result.
    /// </summary>
    public class EnumString
    {
        /// <summary>
        /// Text tables are keyed by enum value, so each value has at most one text; the reverse
        /// lookups scan the values and return the first match their enumeration reaches, so they
        /// depend on the loaded texts being distinct.
        /// </summary>
        static Dictionary<LocationTypes, string> _LocationTypesStrings = new Dictionary<LocationTypes, string>();
        static Dictionary<EnvironmentTypes, string> _EnvironmentTypesStrings = new Dictionary<EnvironmentTypes, string>();
        static Dictionary<SiteCharacteristicTypes, string> _SiteCharacteristicTypesStrings = new Dictionary<SiteCharacteristicTypes, string>();
        /// <summary>
        /// Symbols are stored lowercase; the BySymbol lookups lowercase their input before the
        /// exact comparison, so "LWIND" still finds SourceSizeOnWindDirection.
        /// </summary>
        static Dictionary<SiteCharacteristicTypes, string> _SiteCharacteristicTypesSymbols = new Dictionary<SiteCharacteristicTypes, string>();
        /// <summary>
        /// A list rather than a dictionary because each entry carries two texts; lookups here are
        /// linear searches with First over insertion order.
        /// </summary>
        static List<EnvironmentSubTypeInfo> _EnvironmentSubTypesStrings = new List<EnvironmentSubTypeInfo>();
        static Dictionary<SoilLithologyTypes, string> _SoilLithologyTypesStrings = new Dictionary<SoilLithologyTypes, string>();
        static Dictionary<DepthTypes, string> _DepthTypesStrings = new Dictionary<DepthTypes, string>();
        static Dictionary<ExposureParameterTypes, string> _ExposureParameterTypesStrings = new Dictionary<ExposureParameterTypes, string>();
        static Dictionary<ExposureParameterTypes, string> _ExposureParameterTypesSymbols = new Dictionary<ExposureParameterTypes, string>();
        /// <summary>
        /// Same layout as the subtype list: one record per section type holding a full and a short
        /// text.
        /// </summary>
        static List<ResultSectionTypeInfo> _ResultsSectionTypesStrings = new List<ResultSectionTypeInfo>();

        /// <summary>
        /// Runs once before the first use of the class. Symbols are filled only here and never
        /// cleared, since they are literals rather than Texts entries; the text tables are filled
        /// right after, so every lookup works from the first call.
        /// </summary>
        static EnumString()
        {            
            _SiteCharacteristicTypesSymbols.Add(SiteCharacteristicTypes.AirChange, "erb");
            _SiteCharacteristicTypesSymbols.Add(SiteCharacteristicTypes.IndoorFluxArea, "ab");
            _SiteCharacteristicTypesSymbols.Add(SiteCharacteristicTypes.MoistureVolume, "vb");
            _SiteCharacteristicTypesSymbols.Add(SiteCharacteristicTypes.SourceSizeOnWindDirection, "lwind");
            _SiteCharacteristicTypesSymbols.Add(SiteCharacteristicTypes.WindSpeed, "uwind");
            _SiteCharacteristicTypesSymbols.Add(SiteCharacteristicTypes.MixingAreaHeight, "dair");
            _SiteCharacteristicTypesSymbols.Add(SiteCharacteristicTypes.SourceSizeOnWindNormalDirection, "l'wind");
            _SiteCharacteristicTypesSymbols.Add(SiteCharacteristicTypes.OffsiteReceptorDistance, "x");
            _SiteCharacteristicTypesSymbols.Add(SiteCharacteristicTypes.AthmosfericStabilityClass, "asc");
            _SiteCharacteristicTypesSymbols.Add(SiteCharacteristicTypes.DispersionEnvironment, "da");

            _ExposureParameterTypesSymbols.Add(ExposureParameterTypes.AdafSostanzeCancerogeneMutagene, "adaf");
            _ExposureParameterTypesSymbols.Add(ExposureParameterTypes.DurataEsposizione, "ed");
            _ExposureParameterTypesSymbols.Add(ExposureParameterTypes.FrequenzaEsposizione, "ef");
            _ExposureParameterTypesSymbols.Add(ExposureParameterTypes.FrequenzaGiornalieraEsposizioneIndoor, "efgi");
            _ExposureParameterTypesSymbols.Add(ExposureParameterTypes.FrequenzaGiornalieraEsposizioneOutdoor, "efgo");
            _ExposureParameterTypesSymbols.Add(ExposureParameterTypes.TempoMediazioneCancerogene, "atc");
            _ExposureParameterTypesSymbols.Add(ExposureParameterTypes.TempoMediazioneNonCancerogene, "atnc");

            LoadEnumTexts();
        }

        /// <summary>
        /// Public so the texts can be reloaded at any time. Each table is cleared before its Adds;
        /// without that, a second call would throw ArgumentException on duplicate dictionary keys
        /// and would make the lists grow. After a reload, reverse lookups match only the newly
        /// loaded strings, so a text obtained earlier matches only if the reloaded text is
        /// identical.
        /// </summary>
        public static void LoadEnumTexts()
        {
            _LocationTypesStrings.Clear();
            _LocationTypesStrings.Add(LocationTypes.Indoor, Texts.Get("LocationTypes.Indoor"));
            _LocationTypesStrings.Add(LocationTypes.Outdoor, Texts.Get("LocationTypes.Outdoor"));
            _LocationTypesStrings.Add(LocationTypes.IndoorOutdoor, Texts.Get("LocationTypes.IndoorOutdoor"));


            _EnvironmentTypesStrings.Clear();
            _EnvironmentTypesStrings.Add(EnvironmentTypes.Residential, Texts.Get("EnvironmentTypes.Residential"));
            _EnvironmentTypesStrings.Add(EnvironmentTypes.Recreational, Texts.Get("EnvironmentTypes.Recreetional"));
            _EnvironmentTypesStrings.Add(EnvironmentTypes.IndustrialCommercial, Texts.Get("EnvironmentTypes.IndustrialCommercial"));

            _SiteCharacteristicTypesStrings.Clear();
            _SiteCharacteristicTypesStrings.Add(SiteCharacteristicTypes.AirChange, Texts.Get("SiteCharacteristicTypes.AirChange"));
            _SiteCharacteristicTypesStrings.Add(SiteCharacteristicTypes.IndoorFluxArea, Texts.Get("SiteCharacteristicTypes.IndoorFluxArea"));
            _SiteCharacteristicTypesStrings.Add(SiteCharacteristicTypes.MoistureVolume, Texts.Get("SiteCharacteristicTypes.MoistureVolume"));
            _SiteCharacteristicTypesStrings.Add(SiteCharacteristicTypes.SourceSizeOnWindDirection, Texts.Get("SiteCharacteristicTypes.SourceSizeOnWindDirection"));
            _SiteCharacteristicTypesStrings.Add(SiteCharacteristicTypes.WindSpeed, Texts.Get("SiteCharacteristicTypes.WindSpeed"));
            _SiteCharacteristicTypesStrings.Add(SiteCharacteristicTypes.MixingAreaHeight, Texts.Get("SiteCharacteristicTypes.MixingAreaHeight"));
            _SiteCharacteristicTypesStrings.Add(SiteCharacteristicTypes.SourceSizeOnWindNormalDirection, Texts.Get("SiteCharacteristicTypes.SourceSizeOnWindNormalDirection"));
            _SiteCharacteristicTypesStrings.Add(SiteCharacteristicTypes.OffsiteReceptorDistance, Texts.Get("SiteCharacteristicTypes.OffsiteReceptorDistance"));
            _SiteCharacteristicTypesStrings.Add(SiteCharacteristicTypes.AthmosfericStabilityClass, Texts.Get("SiteCharacteristicTypes.AthmosfericStabilityClass"));
            _SiteCharacteristicTypesStrings.Add(SiteCharacteristicTypes.DispersionEnvironment, Texts.Get("SiteCharacteristicTypes.DispersionEnvironment"));

            _EnvironmentSubTypesStrings.Clear();
            // Baby through Senior use the two-argument constructor, so their short text is the
            // same string as the full text; only the three indoor/outdoor subtypes have separate
            // short keys.
            _EnvironmentSubTypesStrings.Add(new EnvironmentSubTypeInfo(EnvironmentSubTypes.Baby, Texts.Get("EnvironmentSubTypes.Baby")));
            _EnvironmentSubTypesStrings.Add(new EnvironmentSubTypeInfo(EnvironmentSubTypes.Teenager, Texts.Get("EnvironmentSubTypes.Teenager")));
            _EnvironmentSubTypesStrings.Add(new EnvironmentSubTypeInfo(EnvironmentSubTypes.Adult, Texts.Get("EnvironmentSubTypes.Adult")));
            _EnvironmentSubTypesStrings.Add(new EnvironmentSubTypeInfo(EnvironmentSubTypes.Senior, Texts.Get("EnvironmentSubTypes.Senior")));
            _EnvironmentSubTypesStrings.Add(new EnvironmentSubTypeInfo(EnvironmentSubTypes.MainlyIndoor, Texts.Get("EnvironmentSubTypes.MainlyIndoor"), Texts.Get("EnvironmentSubTypes.MainlyIndoorShort")));
            _EnvironmentSubTypesStrings.Add(new EnvironmentSubTypeInfo(EnvironmentSubTypes.IndoorOutdoor, Texts.Get("EnvironmentSubTypes.IndoorOutdoor"), Texts.Get("EnvironmentSubTypes.IndoorOutdoorShort")));
            _EnvironmentSubTypesStrings.Add(new EnvironmentSubTypeInfo(EnvironmentSubTypes.MainlyOutdoor, Texts.Get("EnvironmentSubTypes.MainlyOutdoor"), Texts.Get("EnvironmentSubTypes.MainlyOutdoorShort")));
            
            _SoilLithologyTypesStrings.Clear();
            _SoilLithologyTypesStrings.Add(SoilLithologyTypes.Coarse, Texts.Get("SoilLithologyTypes.Coarse"));
            _SoilLithologyTypesStrings.Add(SoilLithologyTypes.VeryCoarse, Texts.Get("SoilLithologyTypes.VeryCoarse"));
            _SoilLithologyTypesStrings.Add(SoilLithologyTypes.Fine, Texts.Get("SoilLithologyTypes.Fine"));

            _DepthTypesStrings.Clear();
            // The resource keys omit the underscore in the enum names, e.g. LessThan2_5 reads key
            // DepthTypes.LessThan25.
            _DepthTypesStrings.Add(DepthTypes.LessThan2_5, Texts.Get("DepthTypes.LessThan25"));
            _DepthTypesStrings.Add(DepthTypes.Between2_5And4, Texts.Get("DepthTypes.Between25And4"));
            _DepthTypesStrings.Add(DepthTypes.Between4And9, Texts.Get("DepthTypes.Between4And9"));
            _DepthTypesStrings.Add(DepthTypes.MoreThan9, Texts.Get("DepthTypes.MoreThan9"));

            _ExposureParameterTypesStrings.Clear();
            _ExposureParameterTypesStrings.Add(ExposureParameterTypes.AdafSostanzeCancerogeneMutagene, Texts.Get("ExposureParameterTypes.AdafSostanzeCancerogeneMutagene"));
            _ExposureParameterTypesStrings.Add(ExposureParameterTypes.DurataEsposizione, Texts.Get("ExposureParameterTypes.DurataEsposizione"));
            _ExposureParameterTypesStrings.Add(ExposureParameterTypes.FrequenzaEsposizione, Texts.Get("ExposureParameterTypes.FrequenzaEsposizione"));
            _ExposureParameterTypesStrings.Add(ExposureParameterTypes.FrequenzaGiornalieraEsposizioneIndoor, Texts.Get("ExposureParameterTypes.FrequenzaGiornalieraEsposizioneIndoor"));
            _ExposureParameterTypesStrings.Add(ExposureParameterTypes.FrequenzaGiornalieraEsposizioneOutdoor, Texts.Get("ExposureParameterTypes.FrequenzaGiornalieraEsposizioneOutdoor"));
            _ExposureParameterTypesStrings.Add(ExposureParameterTypes.TempoMediazioneCancerogene, Texts.Get("ExposureParameterTypes.TempoMediazioneCancerogene"));
            _ExposureParameterTypesStrings.Add(ExposureParameterTypes.TempoMediazioneNonCancerogene, Texts.Get("ExposureParameterTypes.TempoMediazioneNonCancerogene"));

            _ResultsSectionTypesStrings.Clear();
            // Every result section has its own short text key, unlike the first four environment
            // subtypes.
            _ResultsSectionTypesStrings.Add(new ResultSectionTypeInfo(ResultsSectionTypes.Subslab, Texts.Get("ResultsSectionTypes.Subslab"), Texts.Get("ResultsSectionTypes.SubslabShort")));
            _ResultsSectionTypesStrings.Add(new ResultSectionTypeInfo(ResultsSectionTypes.DepthRelated, Texts.Get("ResultsSectionTypes.DepthRelated"), Texts.Get("ResultsSectionTypes.DepthRelatedShort")));
            _ResultsSectionTypesStrings.Add(new ResultSectionTypeInfo(ResultsSectionTypes.LithologyRelated, Texts.Get("ResultsSectionTypes.LithologyRelated"), Texts.Get("ResultsSectionTypes.LithologyRelatedShort")));
            _ResultsSectionTypesStrings.Add(new ResultSectionTypeInfo(ResultsSectionTypes.BiodegradationSoil, Texts.Get("ResultsSectionTypes.BiodegradationSoil"), Texts.Get("ResultsSectionTypes.BiodegradationSoilShort")));
            _ResultsSectionTypesStrings.Add(new ResultSectionTypeInfo(ResultsSectionTypes.BiodegradationSubslab, Texts.Get("ResultsSectionTypes.BiodegradationSubslab"), Texts.Get("ResultsSectionTypes.BiodegradationSubslabShort")));
            _ResultsSectionTypesStrings.Add(new ResultSectionTypeInfo(ResultsSectionTypes.Generic, Texts.Get("ResultsSectionTypes.Generic"), Texts.Get("ResultsSectionTypes.GenericShort")));

        }

        /// <summary>
        /// Dictionary indexer: a value not added in the static constructor throws
        /// KeyNotFoundException.
        /// </summary>
        public static string GetSiteCharacteristicSymbol(SiteCharacteristicTypes value)
        {
            return _SiteCharacteristicTypesSymbols[value];
        }
        public static string GetExposureParameterSymbol(ExposureParameterTypes value)
        {
            return _ExposureParameterTypesSymbols[value];
        }

        /// <summary>
        /// Reads the text stored by the last LoadEnumTexts call; an absent value throws
        /// KeyNotFoundException.
        /// </summary>
        public static string GetEnumText(SiteCharacteristicTypes value)
        {
            return _SiteCharacteristicTypesStrings[value];
        }
        public static string GetEnumText(ExposureParameterTypes value)
        {
            return _ExposureParameterTypesStrings[value];
        }

        /// <summary>
        /// Reverse of GetEnumText: compares the text exactly (ordinal and case-sensitive) with the
        /// loaded texts; First throws InvalidOperationException when nothing matches.
        /// </summary>
        public static SiteCharacteristicTypes GetEnumValueSiteCharacteristicTypes(string text)
        {
            return _SiteCharacteristicTypesStrings.First(d => d.Value == text).Key;
        }
        /// <summary>
        /// Lowercases the input with the current culture before comparing, so "UWind" returns
        /// WindSpeed; a null text throws NullReferenceException and an unknown symbol throws
        /// InvalidOperationException.
        /// </summary>
        public static SiteCharacteristicTypes GetSiteCharacteristicTypesBySymbol(string text)
        {
            return _SiteCharacteristicTypesSymbols.First(d => d.Value == text.ToLower()).Key;
        }
        /// <summary>
        /// Same rule for exposure symbols, e.g. "ATNC" lowercases to "atnc" and returns
        /// TempoMediazioneNonCancerogene.
        /// </summary>
        public static ExposureParameterTypes GetExposureParameterTypesBySymbol(string text)
        {
            return _ExposureParameterTypesSymbols.First(d => d.Value == text.ToLower()).Key;
        }

        /// <summary>
        /// Defaults to the full text.
        /// </summary>
        public static string GetEnumText(ResultsSectionTypes value)
        {
            return GetEnumText(value, false);
        }
        /// <summary>
        /// Linear search of the section list; isShort only selects which text of the found record
        /// is returned, and a section type absent from the list makes First throw
        /// InvalidOperationException.
        /// </summary>
        public static string GetEnumText(ResultsSectionTypes value, bool isShort)
        {
            if (isShort)
                return _ResultsSectionTypesStrings.First(t => t.ResultsSectionType == value).TextShort;
            else
                return _ResultsSectionTypesStrings.First(t => t.ResultsSectionType == value).Text;
        }

        /// <summary>
        /// Dictionary indexer; throws KeyNotFoundException for a value LoadEnumTexts did not add.
        /// </summary>
        public static string GetEnumText(LocationTypes value)
        {
            return _LocationTypesStrings[value];
        }
       
        public static string GetEnumText(EnvironmentTypes value)
        {
            return _EnvironmentTypesStrings[value];
        }
        public static string GetEnumText(EnvironmentSubTypes value)
        {
            return GetEnumText(value, false);
        }
        /// <summary>
        /// For Baby, Teenager, Adult and Senior, isShort makes no difference because both texts
        /// came from one key; an absent subtype makes First throw InvalidOperationException.
        /// </summary>
        public static string GetEnumText(EnvironmentSubTypes value, bool isShort)
        {
            if (isShort)
                return _EnvironmentSubTypesStrings.First(t => t.EnvironmentSubType == value).TextShort;
            else
                return _EnvironmentSubTypesStrings.First(t => t.EnvironmentSubType == value).Text;
        }

        public static string GetEnumText(DepthTypes value)
        {
            return _DepthTypesStrings[value];
        }
        public static string GetEnumText(SoilLithologyTypes value)
        {
            return _SoilLithologyTypesStrings[value];
        }

        /// <summary>
        /// Exact-match reverse lookup over the exposure parameter texts; throws
        /// InvalidOperationException when the text is not among the currently loaded ones.
        /// </summary>
        public static ExposureParameterTypes GetEnumValueExposureParamType(string text)
        {
            return _ExposureParameterTypesStrings.First(d => d.Value == text).Key;
        }
        public static DepthTypes GetEnumValueDepth(string text)
        {
            return _DepthTypesStrings.First(d => d.Value == text).Key;
        }
        public static SoilLithologyTypes GetEnumValueLithology(string text)
        {
            return _SoilLithologyTypesStrings.First(d => d.Value == text).Key;
        }
        /// <summary>
        /// Returns the enum value for a display text, with the same search and exceptions as
        /// GetEnumValueExposureParamType.
        /// </summary>
        public static ExposureParameterTypes GetEnumTextExposureParameter(string text)
        {
            return _ExposureParameterTypesStrings.First(d => d.Value == text).Key;
        }
       
        /// <summary>
        /// Exact, case-sensitive match against the location texts; no match throws
        /// InvalidOperationException.
        /// </summary>
        public static LocationTypes GetEnumValueLocationTypes(string text)
        {
            return _LocationTypesStrings.First(d => d.Value == text).Key;
        }
        public static EnvironmentTypes GetEnumValueEnvironmentTypes(string text)
        {
            return _EnvironmentTypesStrings.First(d => d.Value == text).Key;
        }
        
        /// <summary>
        /// Pairs one subtype with its full and short text; the two-argument constructor passes the
        /// full text as the short text too.
        /// </summary>
        class EnvironmentSubTypeInfo
        {
            public EnvironmentSubTypeInfo(EnvironmentSubTypes environmentSubType, string text) :
                this(environmentSubType, text, text)
            {
            }

            public EnvironmentSubTypeInfo(EnvironmentSubTypes environmentSubType, string text, string textShort)
            {
                EnvironmentSubType = environmentSubType;
                Text = text;
                TextShort = textShort;
            }

            public EnvironmentSubTypes EnvironmentSubType { get; set; }
            public string Text { get; set; }
            public string TextShort { get; set; }
        }

        /// <summary>
        /// Same structure as EnvironmentSubTypeInfo, keyed by section type; the table above fills
        /// it only through the three-argument constructor.
        /// </summary>
        class ResultSectionTypeInfo
        {
            public ResultSectionTypeInfo(ResultsSectionTypes resultsSectionType, string text) :
                this(resultsSectionType, text, text)
            {
            }

            public ResultSectionTypeInfo(ResultsSectionTypes resultsSectionType, string text, string textShort)
            {
                ResultsSectionType = resultsSectionType;
                Text = text;
                TextShort = textShort;
            }

            public ResultsSectionTypes ResultsSectionType { get; set; }
            public string Text { get; set; }
            public string TextShort { get; set; }
        }
    }
}
