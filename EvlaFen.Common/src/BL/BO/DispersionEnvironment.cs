/*
 * Keeps a static list of the two dispersion environments, rural and urban, each with a
 * ResourceText for its localized description. LoadTypes creates the list and must run before
 * either Get overload; calling it again replaces the list with new instances. Get by type compares
 * Type, Get by description goes through Equals(string), and both return null when no entry
 * matches. Equality and hashing between instances use only Type, so any two rural entries are
 * equal.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvlaFen.Common.BL.BO
{
    public class DispersionEnvironment
    {
        private static List<DispersionEnvironment> DispersionEnvironmentList;
        public static void LoadTypes(Translation[] translationsData)
        {
            // Until this runs the list is null, and FirstOrDefault in either Get throws
            // ArgumentNullException.
            DispersionEnvironmentList = new List<DispersionEnvironment>();

            {
                DispersionEnvironment d = new DispersionEnvironment();
                d.Type = DispersionEnvironmentTypes.Rurale;
                // translationsData must not be null here. When no row matches, the key is null and
                // the ResourceText is still built with it.
                var dbTranslation = translationsData.FirstOrDefault(t =>
                    t.ItalianText == Texts.Get("DispersionEnvironmentTypes.Country") ||
                    t.DefaultText == Texts.Get("DispersionEnvironmentTypes.Country"));
                string resourceText = dbTranslation?.Key;
                d.ResourceText = new ResourceText(resourceText, translationsData);
                DispersionEnvironmentList.Add(d);
            }
            {
                DispersionEnvironment d = new DispersionEnvironment();
                d.Type = DispersionEnvironmentTypes.Urbano;
                var dbTranslation = translationsData.FirstOrDefault(t =>
                    t.ItalianText == Texts.Get("DispersionEnvironmentTypes.Urban") ||
                    t.DefaultText == Texts.Get("DispersionEnvironmentTypes.Urban"));
                string resourceText = dbTranslation?.Key;
                d.ResourceText = new ResourceText(resourceText, translationsData);
                DispersionEnvironmentList.Add(d);
            }
        }

        public static DispersionEnvironment Get(DispersionEnvironmentTypes type)
        {
            return DispersionEnvironmentList.FirstOrDefault(t => t.Type == type);
        }

        public static DispersionEnvironment Get(string description)
        {
            // A string argument reaches the string branch of Equals, which matches against the
            // ResourceText names.
            return DispersionEnvironmentList.FirstOrDefault(t => t.Equals(description));
        }

        /// <summary>
        /// Instances exist only through LoadTypes.
        /// </summary>
        private DispersionEnvironment() { }

        public DispersionEnvironmentTypes Type
        {
            get; 
            private set;
        }

        internal ResourceText ResourceText
        {
            get;
            set;
        }

        public string Description
        {
            get
            {
                // Edited text for the current culture first, then the original text.
                return
                    this.ResourceText?.getEditedText(Texts.CurrentCulture) ??
                    this.ResourceText.getOriginalText(Texts.CurrentCulture);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is DispersionEnvironment)
            {
                return (obj as DispersionEnvironment).Type == this.Type;
            }
            else if (obj is string)
            {
                return this.ResourceText?.IsHasName(obj as string) ?? false;
            }
            // Any other kind of object falls back to reference equality.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return (int)this.Type;
        }
    }
}
