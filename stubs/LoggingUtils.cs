// Stand-in for the manufacturing tools' logging utilities, which can't be had here: only what
// StatusService calls, writing the text to System.Diagnostics.Trace with the verbosity as category.
using System.Diagnostics;

namespace Agilent.Apa.MfgTools.MfgUtils
{
    public enum LogVerbosityEnum
    {
        Debug
    }

    public static class LoggingUtils
    {
        public static void WriteTextBasedOnVerbosity(LogVerbosityEnum verbosity, string text)
        {
            Trace.WriteLine(text, verbosity.ToString());
        }
    }
}
