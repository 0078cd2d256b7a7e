using System.Diagnostics;

namespace CLR
{
    public static class Archive
    {
        /// <summary>
        /// Writes the message as one line to the trace log.
        /// </summary>
        public static void Log(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
