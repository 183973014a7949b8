/*
 * Describes one site parameter value, scoped by its type, its location, an optional offsite flag
 * and an optional environment. The display unit prefers localized resource text over the raw Unit
 * string. Clone copies every field but shares the ResourceText references with the original.
 * Equality compares type, location, environment and offsite flag, while the hash uses only type
 * and location, so equal items always hash alike.
 */
using System;

namespace EvlaFen.Common.BL.BO
{
    public class SiteCharacteristics : IEquatable<SiteCharacteristics>
    {
        public SiteCharacteristicTypes SiteCharacteristicType { get; set; }
        public LocationTypes Location { get; set; }
        public bool? IsOffsite { get; set; }
        public EnvironmentTypes? Environment { get; set; }
        public decimal Value { get; set; }
        public string ValueText { get; set; }
        public string Symbol { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Tries the edited text for the current culture first, then the original text, and uses
        /// the plain Unit string only when no unit resource is attached.
        /// </summary>
        public string DisplayUnit
        {
            get
            {
                if (ResourceText_Unit != null)
                {
                    return ResourceText_Unit.getEditedText(Texts.CurrentCulture) ?? ResourceText_Unit.getOriginalText(Texts.CurrentCulture);
                }

                return Unit;
            }
        }

        internal ResourceText ResourceText_Unit { get; set; }
        internal ResourceText ResourceText_Type { get; set; }

        public SiteCharacteristics Clone()
        {
            SiteCharacteristics clone = new SiteCharacteristics();

            clone.SiteCharacteristicType = SiteCharacteristicType;
            clone.Location = Location;
            clone.IsOffsite = IsOffsite;
            clone.Environment = Environment;
            clone.Value = Value;
            clone.ValueText = ValueText;
            clone.Symbol = Symbol;
            clone.Unit = Unit;
            clone.ResourceText_Unit = ResourceText_Unit;
            clone.ResourceText_Type = ResourceText_Type;

            return clone;
        }

        public override int GetHashCode()
        {
            int hashCode = 0;

            // For example, type AirChange (3) at Outdoor (2) gives 30000 + 200 = 30200.
            // Environment and IsOffsite are left out of the hash, which still holds for equal
            // items because they also share type and location.
            hashCode += (int)SiteCharacteristicType * 10000;
            hashCode += (int)Location * 100;

            return hashCode;
        }

        public bool Equals(SiteCharacteristics siteCharacteristic)
        {
            if (siteCharacteristic == null) 
                return false;
            
            // The nullable fields use lifted ==, so two null IsOffsite values, or two null
            // Environment values, count as equal, while null and false do not.
            return SiteCharacteristicType == siteCharacteristic.SiteCharacteristicType && Location == siteCharacteristic.Location && Environment == siteCharacteristic.Environment && IsOffsite == siteCharacteristic.IsOffsite;
        }
    }
}
