/*
 * Wraps a soil lithology kind with a localized display name built from translation data. The
 * public constructor finds a translation whose key, Italian text or default text matches the
 * enum's text, then builds a ResourceText from that key. Clone goes through a private constructor
 * that reuses the existing ResourceText instead of searching again. Equality with another
 * lithology compares only the kind, while equality with a string asks the resource text whether it
 * carries that name.
 */
using System;
using System.Linq;

namespace EvlaFen.Common.BL.BO
{
    public class SoilLithology : IEquatable<SoilLithology>, IEquatable<string>
    {
        public SoilLithologyTypes SoilLithologyType { get; set; }

        private SoilLithology(SoilLithologyTypes soilLithologyType, ResourceText resourceText_Type)
        {
            SoilLithologyType = soilLithologyType;
            ResourceText_Type = resourceText_Type;
        }

        public SoilLithology(SoilLithologyTypes soilLithologyType, Translation[] translationsData)
        {
            SoilLithologyType = soilLithologyType;
            var enumText = EnumString.GetEnumText(SoilLithologyType);
            // The first matching translation wins when several match. When translationsData is
            // null, or nothing matches, the key falls back to the enum text itself.
            var translation = translationsData == null ? null : translationsData.FirstOrDefault(t => t.Key == enumText || t.ItalianText == enumText || t.DefaultText == enumText);
            var key = translation == null ? enumText : translation.Key;
            // The whole translation array is handed over, not just the matched entry, so the
            // resource text can resolve any culture.
            ResourceText_Type = new ResourceText(key, translationsData);
        }

        public string DisplayName
        {
            get
            {
                if (ResourceText_Type != null)
                {
                    // Uses edited text, then original text for the current culture. The raw enum
                    // text is used only when no resource text exists.
                    return ResourceText_Type.getEditedText(Texts.CurrentCulture) ?? ResourceText_Type.getOriginalText(Texts.CurrentCulture);
                }

                return EnumString.GetEnumText(SoilLithologyType);
            }
        }

        private ResourceText ResourceText_Type { get; set; }

        public override int GetHashCode()
        {
            // The hash is the enum value, so Fine hashes to 2, which is consistent with Equals
            // comparing only the type.
            return (int)SoilLithologyType;
        }

        public bool Equals(SoilLithology lithology)
        {
            if (lithology == null)
                return false;

            return SoilLithologyType == lithology.SoilLithologyType;
        }

        public bool Equals(string lithologyName)
        {
            // Returns false when no resource text is attached, whatever name is passed.
            return ResourceText_Type?.IsHasName(lithologyName) ?? false;
        }

        public SoilLithology Clone()
        {
            return new SoilLithology(SoilLithologyType, ResourceText_Type);
        }
    }
}
