using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VMRHub.PCControls
{
    /// <summary>
    /// Turns on the web interface of VLC, through which phones control it, with the saved password
    /// and port.
    /// </summary>
    class VLC
    {
        public static string GETVLCPassword
        {
            get
            {
                return Properties.Settings.Default.VLCPassword;
            }
        }

        public static string GETVLCPort
        {
            get
            {
                return Properties.Settings.Default.VLCPort;
            }
        }

        /// <summary>
        /// An empty argument keeps the saved setting; a non-empty one replaces it.
        /// </summary>
        public void SetupVLCWebInterface(string password, string port)
        {
            if (!string.IsNullOrEmpty(password))
            {
                Properties.Settings.Default.VLCPassword = password;
            }
            if (!string.IsNullOrEmpty(port))
            {
                Properties.Settings.Default.VLCPort = port;
            }
            Properties.Settings.Default.Save();

            // VLC keeps its settings in %APPDATA%\vlc\vlcrc on Windows and ~/.config/vlc/vlcrc elsewhere.
            string vlcFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "vlc");
            string vlcrcPath = Path.Combine(vlcFolder, "vlcrc");
            Directory.CreateDirectory(vlcFolder);

            List<string> lines = File.Exists(vlcrcPath) ? File.ReadAllLines(vlcrcPath).ToList() : new List<string>();
            SetOption(lines, "extraintf", "http");
            SetOption(lines, "http-password", GETVLCPassword);
            SetOption(lines, "http-port", GETVLCPort);
            File.WriteAllLines(vlcrcPath, lines);
        }

        /// <summary>
        /// Replaces the line of the option, set or commented out, or else adds one.
        /// </summary>
        private static void SetOption(List<string> lines, string option, string value)
        {
            int index = lines.FindIndex(line => line.StartsWith(option + "="));
            if (index < 0)
            {
                index = lines.FindIndex(line => line.StartsWith("#" + option + "="));
            }

            if (index < 0)
            {
                lines.Add(option + "=" + value);
            }
            else
            {
                lines[index] = option + "=" + value;
            }
        }
    }
}
