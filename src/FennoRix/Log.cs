using System;
using System.IO;

namespace FennoRix
{
    /// <summary>
    /// Appends one line per entry to FennoRix.log in the working folder.
    /// </summary>
    public static class Log
    {
        public enum Modules
        {
            Main,
            Player
        }

        public enum LogTypes
        {
            FATAL
        }

        private const string LogFileName = "FennoRix.log";

        /// <summary>
        /// Called from catch blocks, so it makes the working folder when it is missing and lets no
        /// failure of its own escape.
        /// </summary>
        public static void Write(Modules module, LogTypes type, string message, string detail, Exception exception)
        {
            try
            {
                string folder = JavaAPI.GetApplicationPath();
                Directory.CreateDirectory(folder);
                string error = exception == null ? string.Empty : exception.GetType().FullName + ": " + exception.Message;
                string line = string.Join("\t", new string[] { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), module.ToString(), type.ToString(), message, detail, error });
                File.AppendAllText(Path.Combine(folder, LogFileName), line.Replace("\r", " ").Replace("\n", " ") + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
