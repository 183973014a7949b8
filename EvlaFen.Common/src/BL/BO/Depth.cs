/*
 * Wraps a DepthTypes value together with a ResourceText used both for localized display and for
 * matching by name. The public constructor looks for the translation row whose key, Italian text
 * or default text equals the enum's text, and keys the ResourceText by that row's key, or by the
 * enum text when no row matches. Equality with another Depth and the hash use only DepthType,
 * while Equals(string) asks the ResourceText whether it carries the given name. Clone builds a new
 * Depth through the private constructor, sharing the same ResourceText.
 */
using System;
using System.Linq;

namespace EvlaFen.Common.BL.BO
{
    public class Depth : IEquatable<Depth>, IEquatable<string>
    {
        public DepthTypes DepthType
        {
            get;
            private set;
        }

        private ResourceText ResourceText_Type
        {
            get;
            set;
        }

        /// <summary>
        /// Just for cloning...
        /// </summary>
        private Depth(DepthTypes depthType,
            ResourceText resourceText_Type)
        {
            this.DepthType = depthType;
            this.ResourceText_Type = resourceText_Type;
        }


        public Depth(DepthTypes depthType, Translation[] translationsData)
        {

            {
                this.DepthType = depthType;

                string depthText = EnumString.GetEnumText(this.DepthType);

                // A null translationsData gives no match, so the key falls back to the enum text
                // and the ResourceText is built from a null array.
                var dbTranslation = translationsData != null ?
                    translationsData.FirstOrDefault(t => 
                    t.Key == depthText || t.ItalianText == depthText || t.DefaultText == depthText)
                    : null;

                string resourceText = dbTranslation?.Key ?? depthText;

                this.ResourceText_Type = new ResourceText(resourceText, translationsData);
            }
        }

        /// <summary>
        /// Name to be shown, which is the translated version of Name, if any translation...
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Edited text for the current culture wins over the original text.
                if (this.ResourceText_Type != null)
                {
                    return this.ResourceText_Type.getEditedText(Texts.CurrentCulture) ??
                        this.ResourceText_Type.getOriginalText(Texts.CurrentCulture);
                }
                return EnumString.GetEnumText(this.DepthType);
            }
        }

        public override int GetHashCode()
        {
            return (int)this.DepthType;
        }

        public bool Equals(Depth depth)
        {
            if (depth == null)
                return false;
            return this.DepthType == depth.DepthType;
        }

        public bool Equals(string depthName)
        {
            // A missing ResourceText counts as no match.
            return this.ResourceText_Type?.IsHasName(depthName) ?? false;
        }

        public Depth Clone()
        {
            return new Depth(this.DepthType,
                this.ResourceText_Type
                );
        }
    }
}
