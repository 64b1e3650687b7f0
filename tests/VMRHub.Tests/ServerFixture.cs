using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using VMRHub.CustomTools;
using VMRHub.PCControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VMRHub.Tests
{
    /// <summary>
    /// Starts the servers as the program does, after granting the firewall rule as a user answering
    /// Yes would, and at the end stops them and restores every setting.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// Holds every setting's value from before any test, which Dispose writes back.
        /// </summary>
        private readonly List<(ApplicationSettingsBase settings, string name, object value)> savedSettings = new List<(ApplicationSettingsBase, string, object)>();

        public ServerFixture()
        {
            foreach (ApplicationSettingsBase settings in new ApplicationSettingsBase[] { Properties.Settings.Default, Properties.InternalSettings.Default })
            {
                foreach (SettingsProperty property in settings.Properties)
                {
                    savedSettings.Add((settings, property.Name, settings[property.Name]));
                    // Assigned, so that a Save under Mono keeps it.
                    settings[property.Name] = settings[property.Name];
                }
                // Writes the current values to the file before the tests change anything.
                settings.Save();
            }

            // Granting the rule before StartServer means it already exists when the servers start.
            FirewallHelper.Instance.GrantAuthorization(Assembly.GetEntryAssembly().Location, Application.ProductName);
            VMRConnectApp.GetInstance.StartServer();
            WaitUntilRunning();
        }

        public static void WaitUntilRunning()
        {
            // Waits at most 50 × 100 ms = 5 s. On timeout it returns quietly, and the caller's
            // next assert fails.
            for (int i = 0; i < 50 && !DeviceDiscoveryServer.GetInstace.IsRunning; i++)
            {
                Thread.Sleep(100);
            }
        }

        public static string SendUdp(string datagram)
        {
            using var client = new UdpClient();
            // Receive throws after 3000 ms without a reply instead of hanging the test run.
            client.Client.ReceiveTimeout = 3000;
            byte[] data = Encoding.UTF8.GetBytes(datagram);
            client.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, DeviceDiscoveryServer.GetInstace.listeningPort));
            IPEndPoint remote = null;
            return Encoding.UTF8.GetString(client.Receive(ref remote));
        }

        public void Dispose()
        {
            foreach (var (settings, name, value) in savedSettings)
            {
                settings[name] = value;
            }
            Properties.Settings.Default.Save();
            Properties.InternalSettings.Default.Save();

            VMRConnectApp.GetInstance.StopServer();
        }
    }

    /// <summary>
    /// Every class in the "Servers" collection shares this one fixture. With parallelization off
    /// for the assembly, they run one at a time.
    /// </summary>
    [CollectionDefinition("Servers")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
