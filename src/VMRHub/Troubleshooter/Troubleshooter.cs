/*
 * Runs self-checks of the app's own discovery (UDP) and control (TCP) servers against the loopback
 * address and the machine's local IP, and optionally of the media player's HTTP status page.
 * RunAll starts each check one second after the previous one and lets them run concurrently. It
 * waits for all of them, then passes the collected list to the completion callback. Each check
 * appends its TroubleshootResult to that shared list, so the list follows finish order, not start
 * order. The static IsCheckingServerStatus flag is true from the start of RunAll until just before
 * the callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using VMRHub.CustomTools;
using VMRHub.Properties;

namespace VMRHub.Troubleshooter
{
    public class TroubleshootResult
    {
        public string Name { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }

        public TroubleshootResult(string name, bool success, string message)
        {
            Name = name;
            Success = success;
            Message = message;
        }
    }

    public class Troubleshooter
    {
        public static bool IsCheckingServerStatus = false;

        /// <summary>
        /// One client is reused for every player status request made by this instance.
        /// </summary>
        private readonly HttpClient httpClient = new HttpClient();

        public async Task RunAll(bool testVLC, Action<List<TroubleshootResult>> completion)
        {
            IsCheckingServerStatus = true;

            var results = new List<TroubleshootResult>();
            string localHost = "127.0.0.1";
            string localIP = VMRHub.CustomTools.Utilities.GetInstace.GetLocalIP();

            var tasks = new List<System.Threading.Tasks.Task>();

            // Example: with testVLC false and a local IP found, four checks start at 0, 1, 2 and 3
            // seconds. WhenAll is then reached after about three seconds, plus the time of any
            // check still running.
            tasks.Add(TestUDP(localHost, "localhost", results));
            await Task.Delay(1000);
            tasks.Add(TestTCP(localHost, "localhost", results));

            if (testVLC)
            {
                await Task.Delay(1000);
                tasks.Add(TestVLC(localHost, "localhost", results));
            }

            if (!string.IsNullOrEmpty(localIP))
            {
                await Task.Delay(1000);
                tasks.Add(TestUDP(localIP, "IP", results));
                await Task.Delay(1000);
                tasks.Add(TestTCP(localIP, "IP", results));

                if (testVLC)
                {
                    await Task.Delay(1000);
                    tasks.Add(TestVLC(localIP, "IP", results));
                }
            }
            else
            {
                // Without a local IP only the loopback checks run, and this row explains why the
                // IP rows are missing.
                results.Add(new TroubleshootResult("No Wi-Fi address found", false, "Skipping WiFi-IP tests."));
            }

            await Task.WhenAll(tasks);

            IsCheckingServerStatus = false;

            completion(results);
        }

        private async Task TestUDP(string host, string label, List<TroubleshootResult> results)
        {
            // The check is skipped when the discovery server is stopped or has no port yet (0),
            // since there is nothing to send to.
            if (!DeviceDiscoveryServer.GetInstace.IsRunning || DeviceDiscoveryServer.GetInstace.listeningPort == 0)
            {
                results.Add(new TroubleshootResult("UDP Server", false, "UDP server is not running or port unavailable."));
                return;
            }

            using var udpClient = new UdpClient();
            try
            {
                // The request is a JSON array holding the shared app key, sent to the discovery
                // server's listening port on the given host.
                var requestBytes = Encoding.UTF8.GetBytes("[{\"app_authentication_key\":\"" + DeviceDiscoveryServer.app_authentication_key + "\"}]");
                var endpoint = new IPEndPoint(IPAddress.Parse(host), DeviceDiscoveryServer.GetInstace.listeningPort);
                await udpClient.SendAsync(requestBytes, requestBytes.Length, endpoint);

                var receiveTask = udpClient.ReceiveAsync();
                // Any reply within one second counts as a pass; its contents are not checked.
                if (await Task.WhenAny(receiveTask, Task.Delay(1000)) == receiveTask)
                {
                    results.Add(new TroubleshootResult("UDP Server (" + label + ")", true, "Received response from UDP server."));
                }
                else
                {
                    results.Add(new TroubleshootResult("UDP Server (" + label + ")", false, "No response from UDP server."));
                }
            }
            catch
            {
                results.Add(new TroubleshootResult("UDP Server (" + label + ")", false, "Failed to send UDP packet."));
            }
        }

        private async Task TestTCP(string host, string label, List<TroubleshootResult> results)
        {
            try
            {
                int port = DeviceControlServer.GetInstace.listeningPort;
                using var client = new TcpClient();
                await client.ConnectAsync(host, port);

                using var stream = client.GetStream();
                // The control server is sent a single JSON object with the same key, ended by a
                // newline.
                var authPayload = Encoding.UTF8.GetBytes("{\"app_authentication_key\":\"" + DeviceDiscoveryServer.app_authentication_key + "\"}\n");
                await stream.WriteAsync(authPayload, 0, authPayload.Length);
                await stream.FlushAsync();

                var buffer = new byte[128];
                // A single read of at most 128 bytes, so a longer reply is cut short in the
                // message. A count of 0 means the server closed the connection without answering.
                var count = await stream.ReadAsync(buffer, 0, buffer.Length);

                if (count > 0)
                {
                    var response = Encoding.UTF8.GetString(buffer, 0, count);
                    results.Add(new TroubleshootResult("TCP Server (" + label + ")", true, "Received response: " + response));
                }
                else
                {
                    results.Add(new TroubleshootResult("TCP Server (" + label + ")", false, "No response from TCP server."));
                }
            }
            catch (Exception ex)
            {
                // Refused connections and stream errors both end here, with the exception text
                // kept in the result.
                results.Add(new TroubleshootResult("TCP Server (" + label + ")", false, "Connection failed: " + ex.Message));
            }
        }

        private async Task TestVLC(string host, string label, List<TroubleshootResult> results)
        {
            // Only this fixed install path is checked; a player installed elsewhere is reported as
            // not installed.
            string vlcPath = @"C:\Program Files\VideoLAN\VLC\vlc.exe";

            if (!System.IO.File.Exists(vlcPath))
            {
                results.Add(new TroubleshootResult("VLC (" + label + ")", false, "VLC is not installed."));
                return;
            }

            var vlcProcs = Process.GetProcessesByName("vlc");
            // Whether a process named vlc already existed decides both the wait below and whether
            // the player is closed afterwards.
            bool wasRunning = vlcProcs.Any();

            if (!wasRunning)
            {
                try
                {
                    Process.Start(vlcPath);
                    // A freshly launched player gets ten seconds to bring up its web interface;
                    // one that was already running gets two.
                    await Task.Delay(10000);
                }
                catch (Exception ex)
                {
                    results.Add(new TroubleshootResult("VLC (" + label + ")", false, "Failed to launch VLC: " + ex.Message));
                    return;
                }
            }
            else
            {
                await Task.Delay(2000);
            }

            string vlcPort = Settings.Default.VLCPort;
            string vlcPassword = Settings.Default.VLCPassword;
            // Basic authentication with an empty user name: for the default password 1234, the
            // text ":1234" is encoded as OjEyMzQ=.
            string authHeader = Convert.ToBase64String(Encoding.UTF8.GetBytes(":" + vlcPassword));

            var request = new HttpRequestMessage(HttpMethod.Get, $"http://{host}:{vlcPort}/requests/status.json");
            request.Headers.Add("Authorization", $"Basic {authHeader}");

            try
            {
                var response = await httpClient.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();

                // A pass needs both a success status and a body containing "volume", so a page
                // from some other server on that port fails.
                if (response.IsSuccessStatusCode && content.Contains("volume"))
                {
                    results.Add(new TroubleshootResult("VLC (" + label + ")", true, "VLC is responding."));
                }
                else
                {
                    results.Add(new TroubleshootResult("VLC (" + label + ")", false, "VLC not responding or remote interface not enabled."));
                }
            }
            catch
            {
                results.Add(new TroubleshootResult("VLC (" + label + ")", false, "Error accessing VLC status endpoint."));
            }

            // Processes named vlc are killed only when this check launched the player, which
            // returns the machine to its earlier state; kill errors are ignored.
            if (!wasRunning)
            {
                foreach (var vlc in Process.GetProcessesByName("vlc"))
                {
                    try { vlc.Kill(); } catch { }
                }
            }
        }
    }
}
