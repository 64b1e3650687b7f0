/*
 * Tests how settings move through the program: query-string and JSON requests handled by
 * GetSettings change the shared Properties.Settings.Default values and answer with JSON, VLC
 * settings land in a vlcrc file and in the UDP discovery answer, the circular progress bar draws
 * its arc, and the upgrade step writes settings to user.config. Every test touches process-wide
 * state (settings, environment, the running server), so tests that change it restore it in finally
 * blocks, and the "Servers" collection keeps them from running in parallel with other tests in
 * that collection.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VMRHub.Tests
{
    [Collection("Servers")]
    public class SettingsTests
    {
        [Fact]
        public void ExecuteRequestChangesASettingAndAnswersJson()
        {
            // The lowercase key still changes checkForUpdatesAtLaunch, so the request's key is
            // matched without regard to case.
            string answer = new GetSettings().ExecuteRequest(new Uri("http://localhost:5398/requests/settings?key=checkforupdatesatlaunch&value=false"));

            Assert.False(Properties.Settings.Default.checkForUpdatesAtLaunch);
            JObject json = JObject.Parse(answer);
            Assert.False((bool)json["preferences"]["checkForUpdatesAtLaunch"]);
            // Server status comes back as the string "true", unlike the preference above, which is
            // a JSON boolean.
            Assert.Equal("true", (string)json["status"]["isServerRunning"]);
        }

        [Fact]
        public void ChangeSettingsAppliesThePreferences()
        {
            var settings = new GetSettings();
            // Preference values arrive as JSON strings and are stored as booleans, as the asserts
            // below show.
            string answer = settings.ChangeSettings("{\"preferences\":{\"autoStartWithSystem\":\"false\",\"isAuthenticationEnabled\":\"true\",\"serverAuthenticationPassword\":\"Secret1\"}}");
            try
            {
                Assert.False(Properties.Settings.Default.autoStartWithSystem);
                Assert.True(Properties.Settings.Default.isAuthenticationEnabled);
                Assert.Equal("Secret1", Properties.Settings.Default.serverAuthenticationPassword);
                Assert.True((bool)JObject.Parse(answer)["preferences"]["isAuthenticationEnabled"]);
                Assert.Equal("Secret1", (string)JObject.Parse(answer)["preferences"]["serverAuthenticationPassword"]);

                // Preferences without the authentication flag leave authentication as it is.
                settings.ChangeSettings("{\"preferences\":{\"autoStartWithSystem\":\"false\"}}");
                Assert.True(Properties.Settings.Default.isAuthenticationEnabled);
                Assert.Equal("Secret1", Properties.Settings.Default.serverAuthenticationPassword);
            }
            finally
            {
                // Turns authentication back off so later tests sharing these settings don't run
                // with a password required.
                Properties.Settings.Default.isAuthenticationEnabled = false;
                Properties.Settings.Default.serverAuthenticationPassword = "";
            }
        }

        [Fact]
        public void VlcSettingsReachVlcrcAndTheDiscoveryAnswer()
        {
            // A fresh temp folder per run keeps the test's vlcrc apart from any real VLC
            // configuration.
            string configHome = Path.Combine(Path.GetTempPath(), "vmrhub-tests-" + Guid.NewGuid());
            string vlcrc = Path.Combine(configHome, "vlc", "vlcrc");
            string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            string oldPort = Properties.Settings.Default.VLCPort;
            string oldPassword = Properties.Settings.Default.VLCPassword;
            // Pointing XDG_CONFIG_HOME at the temp folder makes GetSettings read and write
            // configHome/vlc/vlcrc.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(vlcrc));
                File.WriteAllLines(vlcrc, new[] { "volume=256", "#http-port=8080" });
                var settings = new GetSettings();

                settings.ExecuteRequest(new Uri("http://localhost:5398/requests/settings?key=vlcport&value=9090"));
                Assert.Equal("9090", Properties.Settings.Default.VLCPort);
                // Unrelated lines stay, the commented-out port line becomes active with the new
                // port, and extraintf and http-password lines are appended after it.
                Assert.Equal(new[] { "volume=256", "http-port=9090", "extraintf=http", "http-password=" + Properties.Settings.Default.VLCPassword }, File.ReadAllLines(vlcrc));

                // A non-numeric port is rejected, so the stored port stays 9090.
                settings.ExecuteRequest(new Uri("http://localhost:5398/requests/settings?key=vlcport&value=abc"));
                Assert.Equal("9090", Properties.Settings.Default.VLCPort);

                settings.ChangeSettings("{\"preferences\":{\"VLCPassword\":\"Pw12\"}}");
                Assert.Contains("http-password=Pw12", File.ReadAllLines(vlcrc));
                Assert.Contains("extraintf=http", File.ReadAllLines(vlcrc));

                ServerFixture.WaitUntilRunning();
                // The discovery server answers a UDP packet carrying the key with JSON that
                // includes the VLC password just set.
                Assert.Equal("Pw12", (string)JObject.Parse(ServerFixture.SendUdp(CustomTools.DeviceDiscoveryServer.app_authentication_key))["vlc_password"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
                Directory.Delete(configHome, true);
                Properties.Settings.Default.VLCPort = oldPort;
                Properties.Settings.Default.VLCPassword = oldPassword;
                VMRConnectApp.GetInstance.StopServer();
                // The server is restarted after the settings are restored and waited on, so later
                // tests in the collection find it running.
                VMRConnectApp.GetInstance.StartServer();
                ServerFixture.WaitUntilRunning();
            }
        }

        [Fact]
        public void SpinnerArcStartsAtStartAngleAndSpansItsShareOfTheSweep()
        {
            // With centre (50, 50), radius 45 and the 180-degree sweep half filled, the arc should
            // cover 90 to 180 degrees. Pixel (18, 82) sits at 135 degrees (50 + 45·cos 135° ≈ 18),
            // inside the arc. Pixel (82, 82) sits at 45 degrees, before the start.
            using var bar = new CircularProgressBar { Size = new Size(100, 100), Thickness = 10, StartAngle = 90, SweepAngle = 180, Value = 50, ProgressColor = Color.Black, BackgroundCircleColor = Color.White };
            using var bitmap = new Bitmap(100, 100);
            bar.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 100));

            // A circle of radius 45 about (50, 50); 0 degrees is 3 o'clock, 90 is 6 o'clock.
            Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(18, 82).ToArgb());
            Assert.NotEqual(Color.Black.ToArgb(), bitmap.GetPixel(82, 82).ToArgb());
        }

        [Fact]
        public void UpgradeWritesEverySettingToTheFile()
        {
            // Mono keeps the file in <local data>/<company>/<executable>_<evidence>/user.config.
            string executable = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            // Single throws unless exactly one user.config exists, so a stray second folder fails
            // the test here.
            string file = Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData))
                .SelectMany(company => Directory.GetDirectories(company, executable + "_*"))
                .Select(folder => Path.Combine(folder, "user.config"))
                .Single(File.Exists);
            // Deleting the file and reloading leaves no saved values, so whatever the upgrade
            // writes comes from it alone.
            File.Delete(file);
            Properties.Settings.Default.Reload();
            Properties.InternalSettings.Default.Reload();

            // The upgrade method is private and static, so it is invoked through reflection with
            // no target and no arguments.
            typeof(Program).GetMethod("UpgradeSettingsIfAppUpdated", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

            var saved = XDocument.Load(file).Descendants("setting").ToDictionary(s => (string)s.Attribute("name"), s => s.Element("value").Value.Trim());
            Assert.Equal("5916", saved["serverUDPPort"]);
            foreach (SettingsProperty property in Properties.Settings.Default.Properties)
            {
                // Each setting in memory must appear in the file with the same text as its
                // ToString value.
                Assert.Equal(Properties.Settings.Default[property.Name].ToString(), saved[property.Name]);
            }
        }
    }
}
