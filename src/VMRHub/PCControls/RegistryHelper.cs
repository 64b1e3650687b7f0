using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows.Forms;

namespace VMRHub.PCControls
{
    /// <summary>
    /// Keeps the autostart entry: the value named Application.ProductName under the current user's
    /// Run key, holding the quoted executable path and the argument that marks a start by the system.
    /// </summary>
    class RegistryHelper
    {
        private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string AutoStartArgument = "--autostart";

        private static RegistryHelper instance;

        private RegistryHelper()
        {
        }

        public static RegistryHelper Instance
        {
            get
            {
                return instance == null ? instance = new RegistryHelper() : instance;
            }
        }

        private static string StartupCommand
        {
            get
            {
                return "\"" + Application.ExecutablePath + "\" " + AutoStartArgument;
            }
        }

        public void SetAppToStartAtStartup()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RunKeyPath))
            {
                if (Properties.Settings.Default.autoStartWithSystem)
                {
                    key.SetValue(Application.ProductName, StartupCommand);
                }
                else
                {
                    key.DeleteValue(Application.ProductName, false);
                }
            }
        }

        public bool DoesAppExistAtStartup()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RunKeyPath))
            {
                return key?.GetValue(Application.ProductName) != null;
            }
        }

        public bool IsAppAutoStarted()
        {
            return Environment.GetCommandLineArgs().Contains(AutoStartArgument);
        }

        /// <summary>
        /// An update may have moved the executable, so an existing entry is pointed at the current one.
        /// </summary>
        public static void FixStartupRegistryEntry()
        {
            if (Instance.DoesAppExistAtStartup())
            {
                using (var key = Registry.CurrentUser.CreateSubKey(RunKeyPath))
                {
                    key.SetValue(Application.ProductName, StartupCommand);
                }
            }
        }
    }
}
