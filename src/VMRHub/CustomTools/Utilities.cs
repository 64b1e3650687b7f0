using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;

namespace VMRHub.CustomTools
{
    public class Utilities
    {
        private static Utilities instance;

        // Taken on the UI thread: Utilities is first made there, when StartServer looks for a free port.
        private readonly SynchronizationContext uiContext = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();

        private Utilities()
        {

        }
        public static Utilities GetInstace
        {
            get
            {
                return instance == null ? instance = new Utilities() : instance;
            }
        }

        public string GetOSFriendlyName()
        {
            return (System.Environment.OSVersion.VersionString);
        }

        /// <summary>
        /// Tries ports from port to port + 50 inclusive; if all 51 have active listeners the
        /// starting port is returned unchanged. Only listeners are compared, not established
        /// connections.
        /// </summary>
        public int GetAvailablePort(int port)
        {
            for (int p = port; p <= port + 50; p++)
            {
                bool isAvailable = true;
                IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();

                // check active tcp listeners (waiting for the connection); Mono lists every TCP socket
                // there, and gives each socket's state, Listen included, among the connections.
                IEnumerable<IPEndPoint> tcpListeners = Type.GetType("Mono.Runtime") == null ? properties.GetActiveTcpListeners() : properties.GetActiveTcpConnections().Where(c => c.State == TcpState.Listen).Select(c => c.LocalEndPoint);
                foreach (IPEndPoint endpoint in tcpListeners)
                {
                    if (endpoint.Port == p)
                    {
                        isAvailable = false;
                        break;
                    }
                }

                if (isAvailable)
                {
                    port = p;
                    break;
                }
                else
                    continue;
            }
            return port; 
        }

        public string GetLocalIP()
        {
            string localIP = null;
            try
            {
                // Connecting a UDP socket sends no packets; it only makes the OS choose the local
                // interface that routes to that address.
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                {
                    socket.Connect("8.8.8.8", 65530);
                    IPEndPoint endPoint = socket.LocalEndPoint as IPEndPoint;
                    localIP = endPoint.Address.ToString();
                }
            }
            catch { }
            // Null if there is no route or the lookup fails.
            return localIP;
        }

        public byte[] GetMessage(string path)
        {
            // A single trailing space is appended to the path before encoding.
            return Encoding.UTF8.GetBytes(path + " ");
        }

        /// <summary>
        /// Method that shows a system tray notification (i.e. balloon tip)
        /// </summary>
        /// <param name="icon"></param>
        /// <param name="title"></param>
        /// <param name="message"></param>
        public void ShowBallonTip(Icon icon, string title, string message)
        {
            // Windows Forms used from a second thread crash or hang the program under Mono, so the
            // balloon is shown, hidden and disposed on the UI thread.
            uiContext.Post(_ =>
            {
                var balloon = new System.Windows.Forms.NotifyIcon(); //creates a new icon that is used to display the balloon popup.
                balloon.Icon = icon;
                balloon.Visible = true;
                balloon.ShowBalloonTip(5000, title, message, ToolTipIcon.None);

                // Hidden and disposed after 4 seconds, so the 5-second timeout passed to the balloon
                // is cut short, or when the program exits, since under Mono a tray icon still alive
                // at the end crashes the program.
                EventHandler hide = null;
                hide = (sender, e) =>
                {
                    Application.ApplicationExit -= hide;
                    balloon.Visible = false;
                    balloon.Dispose();
                };
                Application.ApplicationExit += hide;
                Task.Delay(4000).ContinueWith(t => uiContext.Post(__ => hide(null, EventArgs.Empty), null));
            }, null);
        }

        public string GetMacAddress()
        {
            // Takes the first interface that is up; the order comes from the OS, and the result is
            // null when no interface is up.
            return (from nic in NetworkInterface.GetAllNetworkInterfaces() where nic.OperationalStatus == OperationalStatus.Up select nic.GetPhysicalAddress().ToString()).FirstOrDefault();
        }
    }
}
