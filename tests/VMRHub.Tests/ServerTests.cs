using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using VMRHub.CustomTools;
using VMRHub.Troubleshooter;
using Xunit;

namespace VMRHub.Tests
{
    [Collection("Servers")]
    public class ServerTests
    {
        private static readonly string Key = DeviceDiscoveryServer.app_authentication_key;

        private static string ControlLine(string key, string password, string request, string sentTime)
        {
            // The values are pasted in unescaped, so they must hold no quotes or backslashes. The
            // trailing newline ends the line for the server.
            return "{\"appAuthenticationKey\":\"" + key + "\",\"password\":\"" + password + "\",\"request\":\"" + request + "\",\"sentTime\":\"" + sentTime + "\"}\n";
        }

        private static string Exchange(NetworkStream stream, string line)
        {
            byte[] data = Encoding.UTF8.GetBytes(line);
            stream.Write(data, 0, data.Length);
            // This is a single read of at most 256 bytes, so it assumes the whole short reply
            // arrives at once.
            byte[] buffer = new byte[256];
            return Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
        }

        [Fact]
        public void DiscoveryAnswersTheAppKeyWithPorts()
        {
            // A bare key, not the JSON array form, still gets the ports while authentication is
            // off.
            JObject answer = JObject.Parse(ServerFixture.SendUdp(Key));

            Assert.Equal(Environment.MachineName, (string)answer["device_name"]);
            Assert.Equal(DeviceControlServer.GetInstace.listeningPort.ToString(), (string)answer["tcp_server_port"]);
            Assert.Equal(Properties.Settings.Default.VLCPort, (string)answer["vlc_port"]);
        }

        [Fact]
        public void DiscoveryWithAuthenticationGivesPortsOnlyForThePassword()
        {
            Properties.Settings.Default.isAuthenticationEnabled = true;
            Properties.Settings.Default.serverAuthenticationPassword = "secret";
            try
            {
                // With authentication on, the bare key gets an empty port.
                Assert.Equal("", (string)JObject.Parse(ServerFixture.SendUdp(Key))["tcp_server_port"]);

                string wrong = ServerFixture.SendUdp("[{\"app_authentication_key\":\"" + Key + "\",\"vmr_server_password\":\"guess\"}]");
                Assert.Equal("", (string)JObject.Parse(wrong)["vlc_port"]);

                string right = ServerFixture.SendUdp("[{\"app_authentication_key\":\"" + Key + "\",\"vmr_server_password\":\"secret\"}]");
                Assert.Equal(DeviceControlServer.GetInstace.listeningPort.ToString(), (string)JObject.Parse(right)["tcp_server_port"]);
                Assert.Equal(Properties.Settings.Default.VLCPort, (string)JObject.Parse(right)["vlc_port"]);
            }
            finally
            {
                // Other tests in the collection expect authentication off.
                Properties.Settings.Default.isAuthenticationEnabled = false;
                Properties.Settings.Default.serverAuthenticationPassword = "";
            }
        }

        [Fact]
        public void TcpControlLinePressesTheKey()
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            // Synchronized because server threads may write to the console while the test reads
            // it.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                using var client = new TcpClient("127.0.0.1", DeviceControlServer.GetInstace.listeningPort);
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 3000;

                string line = ControlLine(Key, "", "/keypress?key=volume_up", "1");
                Assert.Equal("Success", Exchange(stream, line));
                Assert.Contains("KeyPress VOLUME_UP", output.ToString());

                // Resending the identical line with the same sentTime is answered "Error" and
                // presses nothing.
                Assert.Equal("Error", Exchange(stream, line));
                Assert.Equal("UnAuthorized", Exchange(stream, ControlLine("another key", "", "/keypress?key=volume_up", "2")));
                Assert.Equal("Error", Exchange(stream, ControlLine(Key, "", "/keypress?key=nosuchkey", "3")));
                // Across all four lines exactly one key press was printed: a wrong key, a repeat
                // or an unknown key name presses nothing.
                Assert.Equal(1, output.ToString().Split('\n').Count(l => l.StartsWith("KeyPress")));
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        private static string ReadAll(TcpClient client)
        {
            client.GetStream().ReadTimeout = 3000;
            // ReadToEnd returns only once the server closes the connection. The timeout makes it
            // throw after 3 s otherwise.
            return new StreamReader(client.GetStream()).ReadToEnd();
        }

        [Fact]
        public void TcpServerOverTheLimitSaysBusyAndGoesOnAccepting()
        {
            DeviceControlServer server = DeviceControlServer.GetInstace;
            // Mono's thread pool is slow to serve a hundred held connections, so the limit is 0 here.
            FieldInfo limit = typeof(DeviceControlServer).GetField("<MaxConnections>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
            // The name is the compiler's backing field for the auto-property MaxConnections. If
            // the property gets a body or a new name, GetField gives null and SetValue throws.
            int maxConnections = server.MaxConnections;
            // With a limit of 0, every connection is over the limit and gets "Server busy".
            limit.SetValue(server, 0);
            try
            {
                using (var busy = new TcpClient("127.0.0.1", server.listeningPort))
                {
                    Assert.Equal("Server busy", ReadAll(busy));
                }

                // A client that resets before the server answers it.
                lock (server)
                {
                    // Linger on with a zero timeout makes Close send a reset instead of a normal
                    // close.
                    new TcpClient("127.0.0.1", server.listeningPort) { LingerState = new LingerOption(true, 0) }.Close();
                    Thread.Sleep(200);
                }

                // A "Server busy" answer here shows the accept loop survived the reset.
                using (var next = new TcpClient("127.0.0.1", server.listeningPort))
                {
                    Assert.Equal("Server busy", ReadAll(next));
                }
            }
            finally
            {
                limit.SetValue(server, maxConnections);
            }
        }

        [Fact]
        public void AvailablePortIgnoresAConnectionThatOutlivedItsListener()
        {
            // Port 0 lets the system pick a free port.
            var listener = new TcpListener(IPAddress.Any, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            using (var phone = new TcpClient("127.0.0.1", port))
            {
                // The server closes the connection and stops listening, as Stop does; the phone still
                // holds its end.
                listener.AcceptSocket().Close();
                listener.Stop();

                // The phone's connection still uses the port, yet with no listener the port counts
                // as available.
                Assert.Equal(port, Utilities.GetInstace.GetAvailablePort(port));
            }
        }

        [Fact]
        public void TcpControlWithAuthenticationRefusesAWrongPassword()
        {
            Properties.Settings.Default.isAuthenticationEnabled = true;
            Properties.Settings.Default.serverAuthenticationPassword = "secret";
            try
            {
                using var client = new TcpClient("127.0.0.1", DeviceControlServer.GetInstace.listeningPort);
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 3000;

                Assert.Equal("UnAuthorized", Exchange(stream, ControlLine(Key, "guess", "/keypress?key=volume_up", "1")));
                // The right password with a new sentTime is accepted on the same connection.
                Assert.Equal("Success", Exchange(stream, ControlLine(Key, "secret", "/keypress?key=volume_up", "2")));
            }
            finally
            {
                Properties.Settings.Default.isAuthenticationEnabled = false;
                Properties.Settings.Default.serverAuthenticationPassword = "";
            }
        }

        [Fact]
        public void UdpControlLinePressesTheKey()
        {
            // Ticks give a sentTime not sent before, since a repeated line is answered "Error".
            string line = ControlLine(Key, "", "/keypress?key=MEDIA_PLAY_PAUSE", DateTime.Now.Ticks.ToString());
            Assert.Equal("Success", ServerFixture.SendUdp(line));
        }

        [Fact]
        public async Task TroubleshooterFindsBothServersOnLocalhost()
        {
            List<TroubleshootResult> results = null;
            // The results are only set through the callback, so the asserts need it to have run
            // before the await completes.
            await new Troubleshooter.Troubleshooter().RunAll(false, r => results = r);

            Assert.True(results.Single(r => r.Name == "UDP Server (localhost)").Success);
            Assert.True(results.Single(r => r.Name == "TCP Server (localhost)").Success);
        }

        [Fact]
        public void MenuItemStopsAndStartsTheServers()
        {
            var menu = new ContextMenus().Create();
            try
            {
                // The fixture started the servers, so the first click on item 0 stops them and
                // relabels the item "start".
                menu.Items[0].PerformClick();
                Assert.False(DeviceDiscoveryServer.GetInstace.IsRunning);
                Assert.Equal(Properties.Resources.start_server, menu.Items[0].Text);

                menu.Items[0].PerformClick();
                // Starting is not finished when the click returns, so this waits up to 5 s.
                ServerFixture.WaitUntilRunning();
                Assert.True(DeviceDiscoveryServer.GetInstace.IsRunning);
                Assert.Equal(Properties.Resources.stop_server, menu.Items[0].Text);
            }
            finally
            {
                menu.Dispose();
            }
        }
    }
}
