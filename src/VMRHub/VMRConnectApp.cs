/*
 * Holds the application's single running instance, created on first access to GetInstance, and
 * drives its life cycle. StartApp claims a mutex, shows the process icon, prepares the media
 * player and starts the discovery server. It then blocks in the Windows Forms message loop until
 * Application.Exit. The discovery server's started, stopped and error events are wired to
 * balloon-tip handlers on the first start and unhooked on exit. URL commands go to the system
 * controls helper created in StartApp, and its result text is returned as UTF-8 bytes.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using VMRHub.CustomTools;
using VMRHub.PCControls;
using VMRHub.Properties;
using VMRHub.Troubleshooter;
using WindowsInput;

namespace VMRHub
{
    class VMRConnectApp
    {
        private static VMRConnectApp instance;
        public DeviceDiscoveryServer discoveryServer = null;

        public bool isAppExiting = false;

        SystemControlsHelper systemControlsHelper;

        private VMRConnectApp()
        {
        }

        public bool isServerRunning()
        {
            if (discoveryServer != null && discoveryServer.IsRunning)
            {
                return true;
            }
            return false;
        }

        public static VMRConnectApp GetInstance
        {
            get
            {
                if (VMRConnectApp.instance == null)
                {
                    VMRConnectApp.instance = new VMRConnectApp();
                }
                return VMRConnectApp.instance;
            }
        }


        public void StartApp()
        {
            bool result;
            // This name has no Global\ prefix, so it is checked per session, on top of the
            // machine-wide mutex from Program.Main; it is created already owned.
            Mutex mutex = new Mutex(true, Program.mutexKeyToCheckBeforeRun, out result);
            if (!result)
            {
                MessageBox.Show("VMR Connect is already running");
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            using (ProcessIcon pi = new ProcessIcon())
            {
                pi.Display();
                this.SetUpVLC();
                this.StartServer();

                systemControlsHelper = new SystemControlsHelper();

                // Subscribed just before the loop starts, so the exit cleanup runs when
                // Application.Exit ends the loop.
                Application.ApplicationExit += AppExit;
                Application.Run(); // Runs until Application.Exit() is called
                // Keeps the mutex reachable until the loop returns, so it cannot be finalized and
                // its handle closed while the app is running.
                GC.KeepAlive(mutex);
            }

            return;
        }

        public void AppExit(object sender, EventArgs e)
        {
            RegistryHelper.Instance.SetAppToStartAtStartup();

            // The handlers are removed so that the shared discovery server no longer calls into
            // this instance after exit.
            if (this.discoveryServer != null)
            {
                this.discoveryServer.serverStarted -= ServerStarted;
                this.discoveryServer.serverStopped -= ServerStopped;
                this.discoveryServer.serverError -= ServerError;
            }
        }

        public void SetUpVLC()
        {
            VLC vlc = new VLC();
            vlc.SetupVLCWebInterface("", "");
        }

        public void StartServer()
        {
            // The firewall prompt comes first, so the server starts only after the user has
            // answered it, whether or not the exception was granted.
            AllowFirewallException();

            this.isAppExiting = false;

            // Handlers are attached only on the first start, so repeated restarts do not show each
            // balloon tip more than once.
            if (discoveryServer == null)
            {
                discoveryServer = DeviceDiscoveryServer.GetInstace;
                discoveryServer.serverStarted += ServerStarted;
                discoveryServer.serverStopped += ServerStopped;
                discoveryServer.serverError += ServerError;
            }

            discoveryServer.StartDiscovery();
        }

        public void StopServer()
        {
            discoveryServer?.StopDiscovery();
        }

        /// <summary>
        /// This is async void, so callers cannot await it. With the default delay, onRestarted runs
        /// about seven seconds after the call (a 5 s pause plus 2 s).
        /// </summary>
        public async void RestartServer(System.Action onRestarted = null, int delayMilliseconds = 2000)
        {
            StopServer();
            await System.Threading.Tasks.Task.Delay(5000);
            StartServer();

            await System.Threading.Tasks.Task.Delay(delayMilliseconds);
            onRestarted?.Invoke();
        }

        public void AddUrls()
        {
        }

        // Will process commands and return result.
        public byte[] ExcuteKeyPress(Uri url)
        {
            // Needs StartApp to have created systemControlsHelper first; before that the field is
            // null.
            return Encoding.UTF8.GetBytes(systemControlsHelper.Execute(url));
        }

        private static void AllowFirewallException()
        {
            string applicationPath = System.Reflection.Assembly.GetEntryAssembly().Location;

            // Returns without asking when the entry assembly's path is already authorized.
            if (FirewallHelper.Instance.HasAuthorization(applicationPath))
            {
                return;
            }

            if (MessageBox.Show("VMR Connect needs to be added to the firewall exception list to work properly on local networks. Do you want to allow this?", "Firewall Permission", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                try
                {
                    // The rule is added under the product name. A failure only shows a warning,
                    // and the server still starts.
                    FirewallHelper.Instance.GrantAuthorization(applicationPath, Application.ProductName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("VMR Connect could not be added to the firewall exception list: " + ex.Message, "Firewall Permission", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        public void ServerStarted()
        {
            // Shows the tip only if the server really is running when the event arrives.
            if (discoveryServer != null && discoveryServer.IsRunning)
            {
                Utilities.GetInstace.ShowBallonTip(Resources.icon, Resources.balloon_tip_server_started_title, Resources.balloon_tip_server_started_message);
            }
        }

        public void ServerStopped()
        {
            // The stopped tip is suppressed while isAppExiting is true, or if the server reports
            // itself running again.
            if (discoveryServer != null && !isAppExiting && !discoveryServer.IsRunning)
            {
                Utilities.GetInstace.ShowBallonTip(Resources.icon, Resources.balloon_tip_server_stopped_title, Resources.balloon_tip_server_stopped_message);
            }
        }

        public void ServerError()
        {
            Utilities.GetInstace.ShowBallonTip(Resources.icon, Resources.balloon_tip_server_error_title, Resources.balloon_tip_server_error_message);
        }
    }
}
