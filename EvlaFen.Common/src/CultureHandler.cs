/*
 * Switches the calling thread's culture and UI culture to one named culture for the life of the
 * object, then puts back the cultures it captured. The constructor saves the thread's current pair
 * before applying the new one. Suspend and Resume toggle between the saved and new pairs, and
 * Dispose restores the saved pair. Every call acts on whichever thread makes it, not necessarily
 * the constructing one.
 */
using System;
using System.Globalization;
using System.Threading;

namespace EvlaFen.Common
{
    public class CultureHandler : IDisposable
    {
        private CultureInfo _OriginalCulture;
        private CultureInfo _OriginalUICulture;
        private CultureInfo _NewCulture;
        private CultureInfo _NewUICulture;

        public CultureHandler(string newCulture)
        {
            _OriginalCulture = Thread.CurrentThread.CurrentCulture;
            _OriginalUICulture = Thread.CurrentThread.CurrentUICulture;

            // An unknown name throws here, before the thread's cultures are changed, so a failed
            // construction leaves the thread as it was.
            _NewCulture = CultureInfo.GetCultureInfo(newCulture);
            _NewUICulture = CultureInfo.GetCultureInfo(newCulture);

            Thread.CurrentThread.CurrentCulture = _NewCulture;
            Thread.CurrentThread.CurrentUICulture = _NewUICulture;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CultureHandler()
        {
            Dispose(false);
        }

        /// <summary>
        /// Leaves the handler usable: Resume reapplies the new culture, and Dispose restores the
        /// originals whether or not it is suspended.
        /// </summary>
        public void Suspend()
        {
            Thread.CurrentThread.CurrentCulture = _OriginalCulture;
            Thread.CurrentThread.CurrentUICulture = _OriginalUICulture;
        }

        public void Resume()
        {
            Thread.CurrentThread.CurrentCulture = _NewCulture;
            Thread.CurrentThread.CurrentUICulture = _NewUICulture;
        }

        /// <summary>
        /// Only an explicit Dispose restores the cultures: the finalizer runs on another thread.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // A repeated Dispose simply reassigns the same saved cultures again.
            if (!disposing) return;
            Thread.CurrentThread.CurrentCulture = _OriginalCulture;
            Thread.CurrentThread.CurrentUICulture = _OriginalUICulture;
        }
    }
}
