/*
 * Sends usage events as JSON to a PostHog capture endpoint on background tasks and schedules a
 * once-a-day server health report. Every public Track method ends in SendEventInBackground, which
 * merges fixed device and app properties with the caller's own, tags the event with a
 * registry-persisted device id, and posts it. Errors are written to the console and swallowed.
 * TrackServerStatus starts a one-shot 5-minute timer, which then replaces itself with a 6-hour
 * repeating timer. Each tick goes through a saved-date guard before CheckServerStatus runs the
 * troubleshooter and turns its results into a single status string.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Timers;
using VMRHub.Troubleshooter;
using System.Linq;
using VMRHub.Properties;
using Timer = System.Timers.Timer;

namespace VMRHub
{
    internal static class Analytics
    {
        private const string apiKey = "YOUR_POSTHOG_API_KEY";
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Read once when the class is first used. Because it is stored in the registry, every
        /// event from this machine and user carries the same id across runs.
        /// </summary>
        private static readonly string distinctId = DeviceIdHelper.GetOrCreateDeviceId();
        /// <summary>
        /// Holds whichever timer is currently active. The first timer's handler overwrites this
        /// field with the repeating timer.
        /// </summary>
        private static Timer dailyStatusCheckTimer;

        private const string postHogUrl = "https://app.posthog.com";  // Change if you're self-hosting PostHog

        public static void TrackAppLaunched()
        {
            SendEventInBackground("App Launched");
        }

        public static void TrackServerStatus()
        {
            StartServerStatusTimer();
        }

        public static void TrackSettingsOpened()
        {
            SendEventInBackground("Settings Opened");
        }

        public static void TrackCustomEvent(string eventName, object properties = null)
        {
            SendEventInBackground(eventName, properties);
        }

        /// <summary>
        /// Returns to the caller at once and does the work on the thread pool. Custom properties
        /// are merged only when they are a Dictionary&lt;string, object&gt;. Any other object, such
        /// as an anonymous type, is ignored, and only the fixed properties are sent.
        /// </summary>
        private static void SendEventInBackground(string eventName, object properties = null)
        {
            Task.Run(async () =>
            {

                string version = $"{Environment.OSVersion.Version.Major}.{Environment.OSVersion.Version.Minor}";

                try
                {
                    var allProps = new Dictionary<string, object>
                    {
                        { "platform", DeviceIdHelper.GetWindowsVersionName() },
                        { "isConnected", VMRHub.Properties.InternalSettings.Default.hasConnectedToPhoneOnce },
                        {"isUsedCount", VMRHub.Properties.InternalSettings.Default.appStartedCount},
                        {"appInstalledDate", VMRHub.Properties.InternalSettings.Default.appInstalledTimeStamp},
                        {"platform_version", version},
                        {"app_version", Application.ProductVersion}
                    };

                    // Merge user-provided properties if any
                    if (properties is Dictionary<string, object> customProps)
                    {
                        // Caller keys overwrite fixed keys of the same name. For example, passing
                        // "platform" replaces the Windows version name.
                        foreach (var kv in customProps)
                            allProps[kv.Key] = kv.Value;
                    }

                    // The property names become the JSON field names, so @event serializes as
                    // "event"; the @ is needed only because event is a C# keyword.
                    var payload = new
                    {
                        api_key = apiKey,
                        @event = eventName,
                        distinct_id = distinctId,
                        properties = allProps,
                        timestamp = DateTime.UtcNow.ToString("o")
                    };

                    var json = JsonConvert.SerializeObject(payload);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");

                    // The response is not inspected, so a non-success HTTP status goes unnoticed;
                    // only thrown exceptions reach the catch below.
                    await client.PostAsync(postHogUrl + "/capture/", content);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[Analytics] Error: " + ex.Message);
                }
            });
        }

        private static void StartServerStatusTimer()
        {
            // First check after 5 minutes
            dailyStatusCheckTimer = new Timer(5 * 60 * 1000); // 5 minutes in milliseconds
            dailyStatusCheckTimer.Elapsed += (s, e) =>
            {
                // The first status check runs 5 minutes after TrackServerStatus is called.
                TrackDailyServerStatusIfNeeded();

                // After first check, start the recurring timer
                dailyStatusCheckTimer.Stop();
                dailyStatusCheckTimer.Dispose();

                // Start a second timer for daily checks
                dailyStatusCheckTimer = new Timer(6 * 60 * 60 * 1000); // 6 hours
                // With a 6-hour interval there are at most four ticks a day, and the date guard
                // lets only the first tick of each local day send. For example, a tick at 23:00
                // sends for that day, and the next one, at 05:00, sends for the new day.
                dailyStatusCheckTimer.Elapsed += (s2, e2) =>
                {
                    TrackDailyServerStatusIfNeeded();
                };
                dailyStatusCheckTimer.AutoReset = true;
                dailyStatusCheckTimer.Start();
            };
            // With AutoReset set to false, Elapsed fires once, so the handler above runs only a
            // single time.
            dailyStatusCheckTimer.AutoReset = false; // One-time trigger
            dailyStatusCheckTimer.Start();
        }
        private static void TrackDailyServerStatusIfNeeded()
        {
            // Uses the local date, and the guard is plain string equality against the saved value
            // in the same yyyy-MM-dd format.
            string todayDate = DateTime.Now.ToString("yyyy-MM-dd");

            string lastSentDate = VMRHub.Properties.InternalSettings.Default.LastServerStatusDate;
            if (lastSentDate == todayDate) return;   // Already sent today

            // The date is saved before the check runs, so that day is not tried again even if the
            // check does not finish.
            VMRHub.Properties.InternalSettings.Default.LastServerStatusDate = todayDate;
            VMRHub.Properties.InternalSettings.Default.Save();

            CheckServerStatus();
        }

        private static async void CheckServerStatus()
        {
            await Task.Run(async () =>
            {
                // The status is worked out inside the callback, from the list of results that
                // RunAll hands to it.
                await new Troubleshooter.Troubleshooter().RunAll(false, results =>
                {
                    var (udpLocal, udpIpOk) = GetPairStatus("UDP Server", results);
                    var (tcpLocal, tcpIpOk) = GetPairStatus("TCP Server", results);
                    var (vlcLocal, vlcIpOk) = GetPairStatus("VLC", results);

                    // If parsing fails, the port stays 0, and the greater-than-zero test below
                    // then forces the "Stopped" status.
                    int.TryParse(VMRHub.Properties.Settings.Default.serverUDPPort, out int udpPort);
                    int.TryParse(VMRHub.Properties.Settings.Default.serverTCPPort, out int tcpPort);

                    bool wifiIpResultFound = results.Any(r => r.Name.Contains("IP"));

                    string status = "Unknown";
                    var telemetry = new Dictionary<string, object>
                    {
                        {"udpPort", udpPort},
                        {"tcpPort", tcpPort},
                        {"wifi_ip_found",wifiIpResultFound}
                    };

                    // Both localhost checks must pass and both ports must parse. The discovery
                    // server's actual listening port is then compared with the configured UDP
                    // port, and the IP checks are combined. Example: localhost passes, an IP check
                    // fails, and the ports are equal, which gives "Firewall Block".
                    if (udpLocal && tcpLocal && udpPort > 0 && tcpPort > 0)
                    {
                        bool portMismatch = VMRHub.CustomTools.DeviceDiscoveryServer.GetInstace.listeningPort != udpPort;
                        bool ipChecksPassed = udpIpOk && tcpIpOk;

                        if (ipChecksPassed && !portMismatch)
                        {
                            status = "Success";
                        }
                        else if (ipChecksPassed && portMismatch)
                        {
                            status = "PortMismatch";
                        }
                        else if (!ipChecksPassed && portMismatch)
                        {
                            status = "Firewall Block & Port Mismatch";
                        }
                        else
                        {
                            status = "Firewall Block";
                        }
                    }
                    else
                    {
                        status = "Stopped";
                    }

                    // Applied last, so it replaces whatever status was chosen above when no result
                    // name contains "(IP)".
                    if (!results.Any(r => r.Name.Contains("(IP)")))
                    {
                        status = "No Wi-Fi";
                    }

                    telemetry["status"] = status;

                    TrackCustomEvent("Daily Server Status", telemetry);
                });
            });
        }

        /// <summary>
        /// Looks up results named "&lt;name&gt; (localhost)" and "&lt;name&gt; (IP)". When a name
        /// is repeated, the first match wins, and a missing result counts as false.
        /// </summary>
        private static (bool localOk, bool ipOk) GetPairStatus(string name, List<TroubleshootResult> results)
        {
            bool localOk = results.FirstOrDefault(r => r.Name == $"{name} (localhost)")?.Success ?? false;
            bool ipOk = results.FirstOrDefault(r => r.Name == $"{name} (IP)")?.Success ?? false;
            return (localOk, ipOk);
        }
    }
}
