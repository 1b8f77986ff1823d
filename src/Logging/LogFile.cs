using System;
using System.IO;

namespace DorraRo.Logging
{
    /// <summary>
    /// The add-in's log: one text file in its AppData folder, beside the saved sign-in.
    /// </summary>
    public static class LogFile
    {
        private static readonly object lockObj = new object();

        public static string FilePath { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Welnelor", "Welnelor.log");

        public static void Append(string line)
        {
            lock (lockObj)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.AppendAllText(FilePath, line + Environment.NewLine);
            }
        }
    }
}
