/*
 * Flattens an exception and everything nested under it into one log string, walking depth-first.
 * Each entry gets a level number starting at 1, plus its type, message and stack trace.
 */
using System;
using System.Text;

namespace EvlaFen.Common {
    /// <summary>
    /// Throw this exception when you want to log a big exception messages 
    /// (i.e. something with many inner exceptions)
    /// </summary>
    public class LogException : Exception {
        public LogException(string message) : base(message) {
        }

        public LogException(string message, Exception innerException) : base(message, innerException) {
        }

        public LogException(Exception innerException) : base(null, innerException) {
        }

        public string GetLogMessage() {
            // Starts at level 1 with this exception itself, so the result always begins with its
            // own entry.
            return GetInnerExceptionMessage(this, 1);
        }

        private string GetInnerExceptionMessage(Exception ex, int level) {
            StringBuilder message = new StringBuilder();
            // The dashed separator at the end keeps consecutive entries apart once they are
            // concatenated.
            message.Append($"Exception #{level}: {ex.GetType()} - {ex.Message} - Stack trace: {ex.StackTrace}. -------- ");

            // All children of an AggregateException get level + 1, so siblings share a number; for
            // example, two wrapped errors both appear as #2.
            if (ex is AggregateException) {
                AggregateException aex = ex as AggregateException;
                for (int i = 0; i < aex.InnerExceptions.Count; i++) {
                    message.Append(GetInnerExceptionMessage(aex.InnerExceptions[i], level + 1));
                }
            } else {
                // Recursion ends when an exception has no inner exception.
                if (ex.InnerException != null) {
                    message.Append(GetInnerExceptionMessage(ex.InnerException, level + 1));
                }
            }

            return message.ToString();
        }
    }
}
