// Stand-in support for the analytics stand-ins (Countly.cs, UniversalAnalytics.cs): the analytics
// services are not rebuilt, so every event they are given is kept as one line in a log file.
using System;
using System.IO;
using System.Windows.Forms;

namespace StandIns
{
    internal static class TrackLog
    {
        private static readonly object sync = new object();

        /// <summary>
        /// MINDNET_TRACK_LOG names the file when set; else track.log in the user data folder.
        /// </summary>
        internal static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("MINDNET_TRACK_LOG");
                return string.IsNullOrEmpty(path) ? Path.Combine(Application.UserAppDataPath, "track.log") : path;
            }
        }

        internal static void Append(string source, params object[] fields)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + source;
            foreach (object field in fields)
            {
                line += "\t" + Convert.ToString(field).Replace("\r", " ").Replace("\n", " ").Replace("\t", " ");
            }
            lock (sync)
            {
                try
                {
                    File.AppendAllText(FilePath, line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // Like a real analytics client, a failed send never reaches the program.
                }
            }
        }
    }
}
