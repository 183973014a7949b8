/*
 * Carries one chemical's data within a configuration: its soil gas concentration, the depth and
 * lithology classes, the subslab, indoor, outdoor and biodegradation flags, where and when it was
 * sampled, and optional indoor and outdoor thresholds with their over-threshold results. The
 * threshold and result properties are nullable, so an unset one stays null rather than zero or
 * false. DisplayName chooses the text shown for the chemical in the current culture.
 */
namespace EvlaFen.Common.BL.BO
{
    public class ChemicalConfiguration
    {
        public Chemical Chemical
        {
            get;
            set;
        }

        public int ConfigurationId
        {
            get;
            set;
        }

        public int ChemicalId
        {
            get;
            set;
        }

        public decimal SoilGasConcentration
        {
            get;
            set;
        }

        public DepthTypes Depth
        {
            get;
            set;
        }

        public SoilLithologyTypes SoilLithology
        {
            get;
            set;
        }

        public bool IsSubslab
        {
            get;
            set;
        }

        public bool IsIndoor
        {
            get;
            set;
        }

        public bool IsOutdoor
        {
            get;
            set;
        }

        public bool IsBiodegradazione
        {
            get;
            set;
        }

        public string SampleLocation
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as text; nothing here parses it into a date.
        /// </summary>
        public string SampleDatetime
        {
            get;
            set;
        }

        public decimal? ThresholdValueIndoor
        {
            get;
            set;
        }

        public bool? IsOverThresholdIndoor
        {
            get;
            set;
        }

        public decimal? ThresholdValueOutdoor
        {
            get;
            set;
        }

        public bool? IsOverThresholdOutdoor
        {
            get;
            set;
        }

        /// <summary>
        /// Name to be shown, which is the translated version of Name, if any translation...
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Prefers the edited text, then the original text, for Texts.CurrentCulture. When
                // a resource text exists but both lookups give null, the result is null rather
                // than Chemical.Name.
                if (this.Chemical?.ChemicalResourceText != null)
                {
                    return this.Chemical.ChemicalResourceText.getEditedText(Texts.CurrentCulture) ??
                        this.Chemical.ChemicalResourceText.getOriginalText(Texts.CurrentCulture);
                }
                // Reached when there is no resource text; null when Chemical itself is null.
                return this.Chemical?.Name;
            }
        }
    }
}
