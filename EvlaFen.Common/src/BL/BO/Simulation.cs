/*
 * Holds one simulation's working data (chemicals, exposure parameters, site characteristics, alpha
 * and threshold values, translations and the user's selected chemicals) beside static master
 * arrays shared by every instance. Load methods store the results of Clone on the incoming items
 * and link them to translations, chemicals, or depth and lithology items, so load order matters:
 * translations first, then chemicals, then the data that refers to them. Get methods hand out
 * Clone results rather than stored items, except GetSelectedChemicals. SaveDefaultData writes the
 * current arrays into the masters, and ResetSimulation copies them back.
 */
using EvlaFen.Common.BL.BO.Units;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace EvlaFen.Common.BL.BO
{
    public class Simulation
    {
        #region Properties
         

        /// <summary>
        /// Built only by LoadDepths with four fixed depth bands, labelled from whatever
        /// TranslationsData holds at that moment.
        /// </summary>
        private List<Depth> _Depths { get; set; }

        private List<SoilLithology> _SoilLithologies { get; set; }

        private Chemical[] Chemicals { get; set; }

        private List<ChemicalConfiguration> SelectedChemicals { get; set; }

        private ExposureParameter[] ExposureParameters { get; set; }

        private SiteCharacteristics[] SiteCharacteristicsData { get; set; }

        private Alpha[] AlphaValues { get; set; }

        private ThresholdValue[] ThresholdValues { get; set; }

        /// <summary>
        /// Passed to every ResourceText, Depth and SoilLithology built in this class; stays null
        /// until LoadTranslations runs or a reset finds non-empty master translations.
        /// </summary>
        private Translation[] TranslationsData { get; set; }


        public static string WorkingDirectory { get; set; }

        public bool IsExcelLoaded { get; set; }

        public bool IsDirtyExposureExcel { get; set; }

        public bool IsDirtyInput { get; set; }

        public LocationTypes? Location { get; set; }

        public EnvironmentTypes? EnvironmentIndoor { get; set; }

        public EnvironmentTypes? EnvironmentOutdoor { get; set; }

        public EnvironmentTypes? EnvironmentOutdoorOffsite { get; set; }

        public Unit DefaultUnit { get; set; }

        public Unit CurrentUnit { get; set; }

        /// <summary>
        /// Keyed by grid name and emptied on every ResetSimulation, so stored formats do not
        /// survive a reset.
        /// </summary>
        public Dictionary<string, Rectangle[]> _GridColumnsFormats;

        /// <summary>
        /// Static, so it applies to all instances; each ResetSimulation copies it into both
        /// DefaultUnit and CurrentUnit.
        /// </summary>
        public static Unit MasterDefaultUnit { get; set; }

        /// <summary>
        /// The Master arrays are static and shared by every Simulation; in this class only
        /// SaveDefaultData writes them.
        /// </summary>
        private static Chemical[] MasterChemicals { get; set; }

        private static ExposureParameter[] MasterExposureParameters { get; set; }

        private static SiteCharacteristics[] MasterSiteCharacteristicsData { get; set; }

        private static Alpha[] MasterAlphaValues { get; set; }

        private static ThresholdValue[] MasterThresholdValues { get; set; }

        private static Translation[] MasterTranslations { get; set; }
        
        #endregion

        public Simulation()
        {
            // Both collections must exist before ResetAllData runs, because ResetSimulation clears
            // them.
            SelectedChemicals = new List<ChemicalConfiguration>();
            _GridColumnsFormats = new Dictionary<string, Rectangle[]>();

            ResetAllData();
        }

        public void AddGridColumnsFormat(string name, Rectangle[] format)
        {
            // A null or whitespace name stores nothing, and an existing name has its format
            // replaced; a null format is stored as given.
            if (!string.IsNullOrWhiteSpace(name))
            {
                if (_GridColumnsFormats.ContainsKey(name))
                    _GridColumnsFormats.Remove(name);

                _GridColumnsFormats.Add(name, format);
            }
        }

        public Rectangle[] GetGridColumnsFormat(string name)
        {
            // Returns null when nothing is stored under the name.
            if (_GridColumnsFormats.ContainsKey(name))
                return _GridColumnsFormats[name];
            else
                return null;
        }

        #region Load/Save-Related Methods

        /// <summary>
        /// ResetSimulation runs first and may copy the master data, but the five arrays below are
        /// then emptied. After this call they are always empty, whatever the masters hold, and
        /// IsExcelLoaded is false. Translations are kept.
        /// </summary>
        public void ResetAllData()
        {
            ResetSimulation();
            Chemicals = new Chemical[0];
            ExposureParameters = new ExposureParameter[0];
            AlphaValues = new Alpha[0];
            ThresholdValues = new ThresholdValue[0];
            SiteCharacteristicsData = new SiteCharacteristics[0];
            IsExcelLoaded = false;
        }

        public void ResetSimulation()
        {
            // Only per-simulation choices are cleared here; the data arrays are replaced below
            // only when a master copy exists.
            SelectedChemicals.Clear();
            _GridColumnsFormats.Clear();

            IsDirtyInput = false;
            Location = null;
            EnvironmentIndoor = null;
            EnvironmentOutdoor = null;
            EnvironmentOutdoorOffsite = null;

            DefaultUnit = MasterDefaultUnit;
            CurrentUnit = MasterDefaultUnit;

            // A null or empty master leaves the current array as it was rather than emptying it,
            // and the same holds for each array below.
            if (MasterChemicals != null && MasterChemicals.Length > 0)
                Chemicals = MasterChemicals.Select(c => c.Clone()).ToArray();

            if (MasterExposureParameters != null && MasterExposureParameters.Length > 0)
                ExposureParameters = MasterExposureParameters.Select(c => c.Clone()).ToArray();

            if (MasterSiteCharacteristicsData != null && MasterSiteCharacteristicsData.Length > 0)
                SiteCharacteristicsData = MasterSiteCharacteristicsData.Select(c => c.Clone()).ToArray();

            if (MasterAlphaValues != null && MasterAlphaValues.Length > 0)
                AlphaValues = MasterAlphaValues.Select(c => c.Clone()).ToArray();

            if (MasterThresholdValues != null && MasterThresholdValues.Length > 0)
                ThresholdValues = MasterThresholdValues.Select(c => c.Clone()).ToArray();

            if (MasterTranslations != null && MasterTranslations.Length > 0)
                TranslationsData = MasterTranslations.Select(c => c.Clone()).ToArray();

            // With Chemicals null the comparison is null > 0, which is false, so the flag reflects
            // only a non-empty chemical list.
            IsExcelLoaded = Chemicals?.Count() > 0;
            // Runs after the translations are copied so depth and lithology labels use the master
            // translations.
            LoadDepths();
            LoadSoilLithologies();
        }

        public void SaveDefaultData()
        {
            // All six arrays must be non-null here; TranslationsData is only set by
            // LoadTranslations or by a reset with master translations, so it must be loaded before
            // saving.
            MasterChemicals = Chemicals.Select(c => c.Clone()).ToArray();
            MasterExposureParameters = ExposureParameters.Select(c => c.Clone()).ToArray();
            MasterSiteCharacteristicsData = SiteCharacteristicsData.Select(c => c.Clone()).ToArray();
            MasterAlphaValues = AlphaValues.Select(c => c.Clone()).ToArray();
            MasterThresholdValues = ThresholdValues.Select(c => c.Clone()).ToArray();
            MasterTranslations = TranslationsData.Select(c => c.Clone()).ToArray();

            LoadDepths();
            LoadSoilLithologies();
        }


        public void LoadChemicals(Chemical[] chemicals)
        {
            var list = new List<Chemical>();
            list.AddRange(chemicals.Select(i => i.Clone()));
            // Labels are built from TranslationsData as it stands now, so translations must be
            // loaded before chemicals.
            list.ForEach(c => c.ChemicalResourceText = new ResourceText(c.Name, TranslationsData));
            list.ForEach(c => c.CategoryResourceText = new ResourceText(c.Category, TranslationsData));
            Chemicals = list.ToArray();
        }

        public List<ChemicalConfiguration> GetSelectedChemicals()
        {
            // Returns the stored list itself, not a copy, so a caller's changes affect this
            // simulation directly.
            return SelectedChemicals; 
        }

        public void LoadSelectedChemicals(List<ChemicalConfiguration> chemicals)
        {
            // Because the list is cleared first, the argument must not be the list returned by
            // GetSelectedChemicals, or nothing would be left to add.
            SelectedChemicals.Clear();
            chemicals.ForEach(c => AddSelectedChemical(c));
        }

        public void AddSelectedChemical(ChemicalConfiguration chemical)
        {
            // The concentration is passed through RoundAndFormat with 5 and parsed back, and the
            // argument object is changed in place before it is stored.
            chemical.SoilGasConcentration = Extensions.RoundAndFormat(chemical.SoilGasConcentration, 5).ParseDecimal().Value;
            SelectedChemicals.Add(chemical);
        }

        public void ClearSelectedChemicals()
        {
            SelectedChemicals.Clear();
        }

        public Depth GetDepth(DepthTypes depthType)
        {
            // Matching uses Depth's Equals overload for the given type; the result is a Clone of
            // the first match, or null when none matches.
            return _Depths.Where(d => d.Equals(depthType)).Select(i => i.Clone()).FirstOrDefault();
        }

        public Depth GetDepth(string depth)
        {
            return _Depths.Where(d => d.Equals(depth)).Select(i => i.Clone()).FirstOrDefault();
        }

        public SoilLithology GetSoilLithology(SoilLithologyTypes soilLithology)
        {
            return _SoilLithologies.Where(d => d.Equals(soilLithology)).Select(i => i.Clone()).FirstOrDefault();
        }

        public SoilLithology GetSoilLithology(string soilLithology)
        {
            return _SoilLithologies.Where(d => d.Equals(soilLithology)).Select(i => i.Clone()).FirstOrDefault();
        }

        public Chemical[] GetChemicals()
        {
            // A null array yields an empty array, so callers never receive null here.
            return Chemicals == null  ? new Chemical[0] : Chemicals.Select(i => i.Clone()).ToArray();
        }

        public Chemical GetChemical(string name)
        {
            // Returns null when no chemical is loaded or none equals the name.
            return Chemicals == null ? null : Chemicals.Where(c => c.Equals(name)).Select(c => c.Clone()).FirstOrDefault();
        }

        public void LoadSiteCharacteristics(SiteCharacteristics[] siteCharacteristics)
        {
            var list = new List<SiteCharacteristics>();
            list.AddRange(siteCharacteristics.Select(i => i.Clone()));
            list.ForEach(c => c.ResourceText_Unit = new ResourceText(c.Unit, TranslationsData));
            list.ForEach(c => c.ResourceText_Type = new ResourceText(EnumString.GetEnumText(c.SiteCharacteristicType), TranslationsData));
            // Also refreshes DispersionEnvironment's static types from the same translations.
            DispersionEnvironment.LoadTypes(TranslationsData);
            SiteCharacteristicsData = list.ToArray();
        }

        public void LoadTranslations(Translation[] translations)
        {
            var list = new List<Translation>();
            list.AddRange(translations.Select(i => i.Clone()));

            TranslationsData = list.ToArray();

            // Depths and lithologies are rebuilt with the new translations, but items already
            // loaded by the other Load methods keep the ResourceText built earlier.
            LoadDepths();
            LoadSoilLithologies();
        }

        public SiteCharacteristics[] GetSiteCharacteristics()
        {
            return SiteCharacteristicsData == null ? new SiteCharacteristics[0] : SiteCharacteristicsData.Select(i => i.Clone()).ToArray();
        }

        public void LoadExposureParameters(ExposureParameter[] exposureParameters)
        {
            var list = new List<ExposureParameter>();
            list.AddRange(exposureParameters.Select(i => i.Clone()));
            // Links each parameter to the GetChemical result for its ChemicalName; with no match
            // it stays null and counts as a general parameter, so chemicals must be loaded first.
            list.ForEach(c => c.Chemical = GetChemical(c.ChemicalName));
            list.ForEach(c => c.ResourceText_Name = new ResourceText(c.Name, TranslationsData));
            list.ForEach(c => c.ResourceText_Unit = new ResourceText(c.Unit, TranslationsData));
            list.ForEach(c => c.ResourceText_Type = new ResourceText(EnumString.GetEnumText(c.ExposureParameterType), TranslationsData));
            ExposureParameters = list.ToArray();
        }

        public ExposureParameter[] GetExposureParameters()
        {
            return GetExposureParameters(false);
        }

        public ExposureParameter[] GetExposureParameters(bool all)
        {
            // When all is false, only parameters not tied to a chemical are returned.
            return ExposureParameters == null ? new ExposureParameter[0] : ExposureParameters.Where(i => all || i.Chemical == null).Select(i => i.Clone()).ToArray();
        }
        
        public ExposureParameter[] GetExposureParameters(Chemical chemical)
        {
            var list = new List<ExposureParameter>();
            // For each distinct parameter type, the entries tied to the given chemical win over
            // the general ones; for example, if type A has a general and an X-specific entry and
            // type B only a general one, asking for X returns X's A plus the general B, while null
            // returns both general entries.
            foreach (var parType in ExposureParameters.Select(e => e.ExposureParameterType).ToList().Distinct())
            {
                if (chemical != null && ExposureParameters.Count(i => i.ExposureParameterType == parType && i.Chemical != null && i.Chemical.Equals(chemical)) > 0)
                {
                    list.AddRange(ExposureParameters.Where(i => i.ExposureParameterType == parType && i.Chemical != null && i.Chemical.Equals(chemical)).Select(i => i.Clone()));
                }
                else
                {
                    list.AddRange(ExposureParameters.Where(i => i.ExposureParameterType == parType && i.Chemical == null).Select(i => i.Clone()));
                }
            }

            return list.ToArray();
        }

        public void LoadAlpha(Alpha[] alphaValues)
        {
            var list = new List<Alpha>();
            list.AddRange(alphaValues.Select(i => i.Clone()));
            // Links point at the instances in _Depths and _SoilLithologies, not Clone results; a
            // later LoadDepths or LoadSoilLithologies builds new lists and leaves these links
            // unchanged.
            list.Where(c => c.DepthTypeApp != null).ToList().ForEach(c => c.Depth = _Depths.FirstOrDefault(d => d.DepthType == c.DepthTypeApp.Value));
            list.Where(c => c.SoilLithologyTypeApp != null).ToList().ForEach(c => c.SoilLithology = _SoilLithologies.FirstOrDefault(l => l.SoilLithologyType == c.SoilLithologyTypeApp.Value));

            AlphaValues = list.ToArray();
        }

        public Alpha[] GetAlpha()
        {
            return AlphaValues == null ? new Alpha[0] : AlphaValues.Where(a => a.IsAlphaDepthCorrelation || a.IsAlphaLithologyCorrelation).Select(i => i.Clone()).ToArray();
        }

        public Alpha[] GetAlphaAll()
        {
            return AlphaValues == null ? new Alpha[0] : AlphaValues.Select(i => i.Clone()).ToArray();
        }

        public void SetAlphaValue(DepthTypes? depth, SoilLithologyTypes? lithology, bool isBiodegradation, bool isSubslab, decimal value)
        {
            // A null depth or lithology matches any value; for example, depth null with lithology
            // Fine, no biodegradation and subslab picks the first subslab Fine entry at any depth,
            // in array order.
            var exists = AlphaValues.FirstOrDefault(a => (!depth.HasValue || a.DepthType == depth.Value) && a.IsAlphaBiodegradationCorrelation == isBiodegradation && (!lithology.HasValue || a.SoilLithologyType == lithology.Value) && a.IsSubslab == isSubslab);

            if (exists != null)
            {
                // The stored item is changed directly, so the new value persists; when nothing
                // matches, the call does nothing.
                exists.Value = value;
            }
        }

        public void LoadThresholdValues(ThresholdValue[] thresholdValues)
        {
            var list = new List<ThresholdValue>();
            list.AddRange(thresholdValues.Select(i => i.Clone()));
            ThresholdValues = list.ToArray();
            // Linking after the array is assigned still reaches the stored items because ToArray
            // copies references; unlike exposure parameters, these link to the stored Chemical
            // instances and get null when none matches.
            list.ForEach(c => c.Chemical = Chemicals?.FirstOrDefault(c1 => c1.Equals(c.ChemicalName)));
        }

        public ThresholdValue[] GetThresholdValues()
        {
            return ThresholdValues == null ? new ThresholdValue[0] : ThresholdValues.Select(i => i.Clone()).ToArray();
        }

        private void LoadDepths()
        {
            _Depths = new List<Depth>();
            // The band list is fixed in this order; GetDepth and LoadAlpha return the first match,
            // so each type appears once.
            _Depths.Add(new Depth(DepthTypes.LessThan2_5, TranslationsData));
            _Depths.Add(new Depth(DepthTypes.Between2_5And4, TranslationsData));
            _Depths.Add(new Depth(DepthTypes.Between4And9, TranslationsData));
            _Depths.Add(new Depth(DepthTypes.MoreThan9, TranslationsData));
        }

        private void LoadSoilLithologies()
        {
            _SoilLithologies = new List<SoilLithology>();
            // Three fixed lithology types, rebuilt on every call from the current
            // TranslationsData.
            _SoilLithologies.Add(new SoilLithology(SoilLithologyTypes.Coarse, TranslationsData));
            _SoilLithologies.Add(new SoilLithology(SoilLithologyTypes.VeryCoarse, TranslationsData));
            _SoilLithologies.Add(new SoilLithology(SoilLithologyTypes.Fine, TranslationsData));
        }
        #endregion
    }
}
