/*
 * Starts the application. It claims a named mutex in the Global namespace so only one copy runs on
 * the machine. It then carries user settings over after a version change, counts launches, reports
 * launch analytics and records first-run values. Finally it checks for updates and hands control
 * to VMRConnectApp.GetInstance.StartApp, which runs the message loop. The settings upgrade comes
 * first because it must finish before appStartedCount and hasAppInstalled are read. Startup
 * failures are written to a log file in the working directory, shown in a message box and sent as
 * an analytics event.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using VMRHub.CustomTools;
using static VMRHub.Analytics;
using AutoUpdaterDotNET;
using VMRHub.PCControls;
using VMRHub.Properties;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Collections.Generic;
using System.Configuration;

namespace VMRHub
{
    static class Program
    {
        /// <summary>
        /// The Global\ prefix puts this mutex in the namespace shared by all sessions, so a copy
        /// started in another user session also finds it.
        /// </summary>
        private static string mutexKeyToCheckWhileInstalling = @"Global\VMRHubA3135D26-0857-4E51-A491-B4CEDF9B1A2C";
        /// <summary>
        /// Second mutex name, claimed by StartApp just before it starts the message loop.
        /// </summary>
        public static string mutexKeyToCheckBeforeRun = "VMR HUB - Windows";
        public static string update_info_file_url = "http://updates.example/Releases/update_info.xml";

        [STAThread]
        static void Main()
        {
            // Granting full control to the world SID lets processes under any account open this
            // mutex, not only the account that created it.
            var securitySettings = new MutexSecurity();
            securitySettings.AddAccessRule(new MutexAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.FullControl,
                AccessControlType.Allow)
            );

            using var mutex = new Mutex(false, mutexKeyToCheckWhileInstalling, out bool newlyCreated, securitySettings);
            // newlyCreated is false when another process already holds a mutex of this name; the
            // using declaration keeps this one until Main returns.
            if (!newlyCreated)
            {
                MessageBox.Show("VMR Connect already running.", "VMR Connect", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                UpgradeSettingsIfAppUpdated();

                // Errors from reading the count or from analytics are swallowed. If the read
                // itself fails, startedCount stays 0 and the first-run branch below runs again.
                var startedCount = 0;
                try
                {
                    startedCount = Properties.InternalSettings.Default.appStartedCount;
                    if (!RegistryHelper.Instance.IsAppAutoStarted())
                    {
                        Analytics.TrackAppLaunched();
                    }

                    Analytics.TrackServerStatus();
                }
                catch { }

                // Example: on the first launch the stored count is 0, so a number from 1 to 999 is
                // stored (Next excludes its upper bound), along with the install time, and the
                // count is saved as 1. The next launch reads 1 and saves 2.
                if (startedCount <= 0)
                {
                    Properties.InternalSettings.Default.randomNumber = new Random().Next(1, 1000);
                    Properties.InternalSettings.Default.appInstalledTimeStamp = DateTime.Now;
                }

                startedCount++;

                Properties.InternalSettings.Default.appStartedCount = startedCount;
                Properties.InternalSettings.Default.Save();

                // Runs once per settings store: the current startup registration becomes the
                // initial autoStartWithSystem value, and the flag then stops this from repeating.
                if (!Properties.Settings.Default.hasAppInstalled)
                {
                    Properties.Settings.Default.autoStartWithSystem = RegistryHelper.Instance.DoesAppExistAtStartup();

                    Properties.Settings.Default.hasAppInstalled = true;
                    Properties.Settings.Default.Save();
                }

                try
                {
                    // StartApp blocks in the message loop until the application exits, so
                    // exceptions raised while the app runs also land in this catch.
                    CheckForUpdate();
                    VMRConnectApp.GetInstance.StartApp();
                }
                catch (Exception exception)
                {
                    File.WriteAllText("startup_crash.log", "Crash in StartApp: " + exception);
                    MessageBox.Show("Failed to start app: " + exception.Message);
                    Analytics.TrackCustomEvent("Crash at App Start", new Dictionary<string, string> { { "exception", exception.Message } });
                }
            }
            catch (Exception ex)
            {
                File.WriteAllText("startup_error.log", "Crash in Main: " + ex);
                MessageBox.Show("Startup failed: " + ex.Message);
                Analytics.TrackCustomEvent("Crash at App Start", new Dictionary<string, string> { { "exception", ex.Message } });
            }
        }

        private static void UpgradeSettingsIfAppUpdated()
        {
            string currentVersion = Application.ProductVersion;
            // On a first run the default empty lastSettingsVersion differs from any
            // ProductVersion, so this branch runs then too. Saving the current version makes it
            // run once per version.
            if (Properties.InternalSettings.Default.lastSettingsVersion != currentVersion)
            {
                // Upgrade copies the previous version's user values into the current store, so
                // counters and choices survive an update.
                Properties.InternalSettings.Default.Upgrade();
                // Mono saves "" for a setting that is not yet in the file and that the process never
                // assigned, so after each Upgrade every setting is assigned its own value.
                foreach (SettingsProperty property in Properties.InternalSettings.Default.Properties)
                {
                    Properties.InternalSettings.Default[property.Name] = Properties.InternalSettings.Default[property.Name];
                }
                Properties.InternalSettings.Default.lastSettingsVersion = currentVersion;
                Properties.InternalSettings.Default.Save();

                Properties.Settings.Default.Upgrade();
                foreach (SettingsProperty property in Properties.Settings.Default.Properties)
                {
                    Properties.Settings.Default[property.Name] = Properties.Settings.Default[property.Name];
                }
                Properties.Settings.Default.Save();

                // Runs only on a version change, after both settings stores have been saved.
                RegistryHelper.FixStartupRegistryEntry();
            }
        }

        private static void CheckForUpdate()
        {
            try
            {
                // The updater starts only while checkForUpdatesAtLaunch is on, which is its
                // default.
                if (Properties.Settings.Default.checkForUpdatesAtLaunch)
                {
                    AutoUpdater.Start(update_info_file_url);
                    AutoUpdater.LetUserSelectRemindLater = false;
                }
            }
            catch
            {
                AutoUpdater.Start(update_info_file_url);
                AutoUpdater.LetUserSelectRemindLater = false;
            }
        }
    }
}
