using System;
using System.Diagnostics;

namespace Encore.Logger
{
    /// <summary>
    /// Writes errors to the trace listeners.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Writes one line of the error, its cause and the type that met it.
        /// </summary>
        public static void LogError(string message, System.Exception exception, Type source)
        {
            Trace.TraceError("{0}: {1} {2}", source, message, exception);
        }
    }
}
