/*
 * Holds one exposure parameter value for an environment, a subtype and optionally a chemical. Its
 * name and unit are shown through linked ResourceText entries when set, and through the plain Name
 * and Unit otherwise. Equality and hashing use the parameter type, environment and subtype, and
 * equality also compares the chemical, so equal instances always hash alike. Equals(string)
 * matches a name only through the linked ResourceText.
 */
using EvlaFen.Resources;
using System;

namespace EvlaFen.Common.BL.BO
{
    public class ExposureParameter : IEquatable<ExposureParameter>, IEquatable<string>
    {
        public string ChemicalName { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Prefers the edited text for Texts.CurrentCulture and falls back to the original text
        /// when the edited one is null; without a ResourceText it returns Name, which may itself be
        /// null.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // caso particolare: ExposureParameter caricato da ExposureParameterChemicalProperty.ExposureParameterName (senza ResourceText associato)
                if (ResourceText_Name != null)
                {
                    return ResourceText_Name.getEditedText(Texts.CurrentCulture) ?? ResourceText_Name.getOriginalText(Texts.CurrentCulture);
                }
                else
                    return Name;
            }
        }
        /// <summary>
        /// Same fallback order as DisplayName, ending at Unit when no ResourceText is linked.
        /// </summary>
        public string DisplayUnit
        {
            get
            {
                // caso particolare: ExposureParameter caricato da ExposureParameterChemicalProperty.ExposureUnit (senza ResourceText associato)
                if (ResourceText_Unit != null)
                {
                    return ResourceText_Unit.getEditedText(Texts.CurrentCulture) ?? ResourceText_Unit.getOriginalText(Texts.CurrentCulture);
                }
                else
                    return Unit;
            }
        }

        public ExposureParameterTypes ExposureParameterType { get; set; }
        public string Symbol { get; set; }
        public EnvironmentTypes Environment { get; set; }
        public EnvironmentSubTypes EnvironmentSubtype { get; set; }
        public decimal Value { get; set; }
        /// <summary>
        /// Property di collegamento per l'utilizzo della classe all'interno di nuova infrastruttura Rome.
        /// </summary>
        internal ResourceText ResourceText_Name { get; set; }
        internal ResourceText ResourceText_Unit { get; set; }
        internal ResourceText ResourceText_Type { get; set; }
        public Chemical Chemical { get; set; }

        /// <summary>
        /// Assigns every property, including the internal ResourceText links, so the copy's
        /// DisplayName, DisplayUnit and Equals(string) give the same results as the source.
        /// </summary>
        public ExposureParameter Clone()
        {
            ExposureParameter retVal = new ExposureParameter();
            retVal.ExposureParameterType = this.ExposureParameterType;
            retVal.Name = this.Name;
            retVal.Symbol = this.Symbol;
            retVal.Chemical = this.Chemical;
            retVal.ChemicalName = this.ChemicalName;
            retVal.Unit = this.Unit;
            retVal.Environment = this.Environment;
            retVal.EnvironmentSubtype = this.EnvironmentSubtype;
            retVal.Value = this.Value;
            retVal.ResourceText_Name = this.ResourceText_Name;
            retVal.ResourceText_Unit = this.ResourceText_Unit;
            retVal.ResourceText_Type = this.ResourceText_Type;

            return retVal;
        }

        /// <summary>
        /// Combines the enums as type*10000 + environment*100 + subtype; with values 3, 1 and 2
        /// that gives 30000 + 100 + 2 = 30102. Chemical is left out, which still agrees with Equals
        /// because equal parameters always get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int retVal = 0;

            retVal += ((int)this.ExposureParameterType * 10000);
            retVal += ((int)this.Environment * 100);
            retVal += (int)this.EnvironmentSubtype;

            return retVal;
        }

        /// <summary>
        /// Besides the three enums, the chemicals must be both null, or both non-null and equal by
        /// Chemical.Equals; the null-ness comparison ensures Chemical.Equals is only reached when
        /// both sides have a chemical.
        /// </summary>
        public bool Equals(ExposureParameter parameter)
        {
            if (parameter == null)
                return false;

            return this.ExposureParameterType == parameter.ExposureParameterType &&
                this.Environment == parameter.Environment &&
                this.EnvironmentSubtype == parameter.EnvironmentSubtype &&
                (this.Chemical == null) == (parameter.Chemical == null) &&
                (this.Chemical == null || this.Chemical.Equals(parameter.Chemical));
        }

        /// <summary>
        /// Returns false whenever no ResourceText is linked, even if Name equals parameterName;
        /// otherwise the match is decided by ResourceText.IsHasName.
        /// </summary>
        public bool Equals(string parameterName)
        {
            if (ResourceText_Name != null)
            {
                return ResourceText_Name.IsHasName(parameterName);
            }
            else return false;
        }
        /// <summary>
        /// Environment and EnvironmentSubtype are formatted as enum names; the chemical's display
        /// name is appended in parentheses only when a chemical is set.
        /// </summary>
        public override string ToString()
        {
            if (this.Chemical == null)
                return string.Format("{0} - {1} - {2}", DisplayName, this.Environment, this.EnvironmentSubtype);
            else
                return string.Format("{0} - {1} - {2} ({3})", DisplayName, this.Environment, this.EnvironmentSubtype, this.Chemical.DisplayName);
        }
    }
}
