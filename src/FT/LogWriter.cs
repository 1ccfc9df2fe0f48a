/*
 * Appends one tab-separated line to Logs/<module>.log under the application base directory: the
 * local timestamp, then source, method and message.
 */
using System;
using System.IO;

namespace FT
{
    public class LogWriter
    {
        private static readonly object sync = new object();

        public static void WriteLog(string source, string method, string message, string module)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            // The lock serialises writers in this process, so concurrent requests neither
            // interleave lines nor collide on the file.
            lock (sync)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, module + ".log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + source + "\t" + method + "\t" + message + Environment.NewLine);
            }
        }
    }
}
