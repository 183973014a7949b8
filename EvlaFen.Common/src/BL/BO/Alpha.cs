/*
 * Holds one alpha value keyed by an optional Depth, an optional SoilLithology and subslab and
 * biodegradation flags. DepthType and SoilLithologyType read through to those objects and give
 * null when the object is missing. The three correlation properties classify the alpha from them:
 * biodegradation excludes the other two, while depth and lithology can both be true at once.
 * Equality and hashing compare only the two types and the two flags, never Value or the App
 * properties, so alphas with different values but the same key count as equal. Clone gives the
 * copy the same Depth and SoilLithology instances instead of cloning them.
 */
using System;

namespace EvlaFen.Common.BL.BO
{
    public class Alpha : IEquatable<Alpha>
    {
        public Depth Depth
        {
            get;
            internal set;
        }

        public SoilLithology SoilLithology
        {
            get;
            internal set;
        }

        /// <summary>
        /// Independent of Depth: DepthType, equality and hashing never read it, and the same holds
        /// for SoilLithologyTypeApp.
        /// </summary>
        public DepthTypes? DepthTypeApp
        {
            get;
            set;
        }

        public SoilLithologyTypes? SoilLithologyTypeApp
        {
            get;
            set;
        }

        public DepthTypes? DepthType
        {
            get
            {
                if (this.Depth == null)
                    return null;
                return this.Depth.DepthType;
            }
        }

        public SoilLithologyTypes? SoilLithologyType
        {
            get
            {
                if (this.SoilLithology == null)
                    return null;

                return this.SoilLithology.SoilLithologyType;
            }
        }

        public bool IsSubslab
        {
            get;
            set;
        }

        public decimal Value
        {
            get;
            set;
        }

        public bool IsBiodegradation
        {
            get;
            set;
        }

        public Alpha Clone()
        {
            var ret = new Alpha();

            ret.Depth = this.Depth;
            ret.SoilLithology = this.SoilLithology;
            ret.DepthTypeApp = this.DepthTypeApp;
            ret.SoilLithologyTypeApp = this.SoilLithologyTypeApp;
            ret.IsSubslab = this.IsSubslab;
            ret.Value = this.Value;
            ret.IsBiodegradation = this.IsBiodegradation;

            return ret;
        }

        /// <summary>
        /// Alpha di depth correlation
        /// </summary>
        public bool IsAlphaDepthCorrelation
        {
            get
            {
                // A biodegradation alpha is never a depth correlation, even when a Depth is set.
                return !this.IsBiodegradation && this.DepthType.HasValue;
            }
        }

        /// <summary>
        /// Alpha di soilLithology correlation
        /// </summary>
        public bool IsAlphaLithologyCorrelation
        {
            get
            {
                return !this.IsBiodegradation && this.SoilLithologyType.HasValue;
            }
        }

        /// <summary>
        /// Alpha di biodegradation correlation
        /// </summary>
        public bool IsAlphaBiodegradationCorrelation{
            get
            {
                return this.IsBiodegradation;
            }
        }

        /// <summary>
        /// The parts sit in separate decimal places, e.g. DepthType 2, SoilLithologyType 3, subslab
        /// and biodegradation both true gives 20000 + 300 + 1 + 2 = 20303.
        /// </summary>
        public override int GetHashCode()
        {
            int ret = 0;

            if (this.DepthType.HasValue)
                ret += ((int)this.DepthType.Value) * 10000;
            if (this.SoilLithologyType.HasValue)
                ret += ((int)this.SoilLithologyType.Value) * 100;
            ret += this.IsSubslab ? 1 : 0;
            ret += this.IsBiodegradation ? 2 : 0;

            return ret;
        }

        public bool Equals(Alpha alpha)
        {
            if (alpha == null)
                return false;
            // A type counts as matching when both sides lack it or both have the same value, so
            // two alphas with no Depth and no SoilLithology differ only by their flags.
            return
                this.DepthType.HasValue == alpha.DepthType.HasValue &&
                (!this.DepthType.HasValue || (this.DepthType.Value == alpha.DepthType.Value)) &&
                this.SoilLithologyType.HasValue == alpha.SoilLithologyType.HasValue &&
                (!this.SoilLithologyType.HasValue || (this.SoilLithologyType.Value == alpha.SoilLithologyType.Value)) &&
                this.IsSubslab == alpha.IsSubslab &&
                this.IsBiodegradation == alpha.IsBiodegradation;
        }
    }
}
