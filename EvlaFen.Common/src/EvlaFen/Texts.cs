/*
 * Looks up localized UI strings from the Texts resources through one current resource set chosen
 * by culture. At startup the set is taken from the thread's UI culture only if already loaded;
 * otherwise the Resources getter loads it on first use. SetResourcesCulture switches the set, and
 * the active language is read back from the AA.Language resource.
 */
using System;
using System.ComponentModel;
using System.Text;
namespace EvlaFen
{
    public static class Texts
    {
        static System.Resources.ResourceSet Resources
        {
            get
            {
                // The static initializer below does not create missing sets, so the set may be
                // null until this call loads it with creation allowed.
                if (resourceSet == null)
                {
                    SetResourcesCulture(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
                }
                return resourceSet;
            }
        }

        internal const string Culture_Italian = "it-IT";
        internal const string Culture_English = "en-US";
        internal static void SetResourcesCulture(string culture)
        {
            EvlaFen.Common.Logging.LogTrace(string.Format("Texts.SetResourcesCulture, culture: {0}", culture));
            // The null test is needed: reading CurrentCulture with no set would pass through
            // Resources and call this method again.
            EvlaFen.Common.Logging.LogTrace(string.Format("Initial language: {0}", resourceSet == null ? "(null)" : CurrentCulture));
            resourceSet = resources.GetResourceSet(System.Globalization.CultureInfo.GetCultureInfo(culture), true, true);
            EvlaFen.Common.Logging.LogTrace(string.Format("Final language: {0}", resourceSet == null ? "(null)" : CurrentCulture));
        }

        public static System.Resources.ResourceSet GetResourcesForItalian()
        {
            return resources.GetResourceSet(System.Globalization.CultureInfo.GetCultureInfo(Culture_Italian), true, true);
        }

        public static System.Resources.ResourceSet GetResourcesForEnglish()
        {
            return resources.GetResourceSet(System.Globalization.CultureInfo.GetCultureInfo(Culture_English), true, true);
        }

        /// <summary>
        /// Must stay above resourceSet, whose initializer uses it. Static fields initialize in text
        /// order, so moving this below would leave resources null at that point.
        /// </summary>
        static System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EvlaFen.Resources.Texts));
        
        #region Manage Resources in culture

        static System.Resources.ResourceSet resourceSet = resources.GetResourceSet(System.Threading.Thread.CurrentThread.CurrentUICulture, false, true);

        #endregion

        /// <summary>
        /// Returns null when the name is not in the set.
        /// </summary>
        public static string Get(string name) { return Resources.GetString(name); }

        public static string CurrentCulture { get { return Get("AA.Language"); } }
        /// <summary>
        /// Anything other than it-IT, a missing AA.Language included, counts as English.
        /// </summary>
        public static bool IsItalian { get { return CurrentCulture == Culture_Italian; } }
        public static bool IsEnglish { get { return !IsItalian; } }
        
        public static string Yes  { get { return Get("StandardText.Yes");  } }
        public static string YES  { get { return Yes.ToUpper(); } }
        public static string No   { get { return Get("StandardText.No");   } }
        public static string NO   { get { return No.ToUpper(); } }
        public static string Ok   { get { return Get("StandardText.Ok");   } }
        public static string Cancel  { get { return Get("StandardText.Cancel"); } }
        public static string Confirm { get { return Get("StandardText.Confirm"); } }
    }
}
