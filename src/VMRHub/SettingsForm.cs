/*
 * Builds the settings window in code. It has an IP and server status header, a left column of
 * validated inputs and checkboxes with a Restart Server button, a right column that runs a
 * troubleshooter and shows its summary, and a version and link footer. Restart validates the
 * inputs, writes them to the persisted settings, saves them and restarts the server. Troubleshoot
 * runs the troubleshooter on a background task, turns its named results into a message and an
 * analytics event, and marshals the text back to the UI thread. Both buttons show a dimmed overlay
 * with a spinning progress ring while they work and hide it when the work ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using VMRHub.CustomTools;
using VMRHub.Troubleshooter;
using VMRHub.UI;

namespace VMRHub
{
    public class SettingsForm : Form
    {

        /// <summary>
        /// Semi-transparent panel over the whole form, shown only while a restart or
        /// troubleshooting run is busy.
        /// </summary>
        private Panel _overlay;
        private CircularProgressBar _spinner;
        /// <summary>
        /// Advances the spinner's start angle to animate it; started by ShowBusy and stopped by
        /// HideBusy.
        /// </summary>
        private Timer _spinTimer;
        /// <summary>
        /// Starts from the saved setting and then follows the checkbox. It decides whether the
        /// server password is validated and saved on restart.
        /// </summary>
        private bool isAuthenticationEnabled;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Gives focus to the spinner each time the form is activated, so none of the input fields
        /// takes focus.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            this.ActiveControl = _spinner;
        }
        /// <summary>
        /// Shared between the background troubleshooting callback and the UI thread; it is cleared
        /// before each run and read inside Invoke.
        /// </summary>
        private readonly System.Text.StringBuilder troubleSummary = new System.Text.StringBuilder();

        /// <summary>
        /// The order matters: the server password must stay last, because restart validation drops
        /// the last entry when authentication is off.
        /// </summary>
        private readonly List<ValidatedTextBoxPanel> validatedInputs = new List<ValidatedTextBoxPanel>();
        private readonly Label troubleshootResult = new Label
        {
            Text = "",
            Font = new Font("Segoe UI", 10F, FontStyle.Regular),
            BorderStyle = BorderStyle.None,
            Padding = new Padding(10, 20, 10, 20),
            Width = 300,
            Height = 260
        };
        public SettingsForm()
        {
            // Read before BuildUI, because the server password input and the checkbox are created
            // from this value.
            isAuthenticationEnabled = Properties.Settings.Default.isAuthenticationEnabled;
            // Runs first, so the title and size it sets are then replaced by BuildUI.
            InitializeComponent();
            BuildUI();
            // Built last, so the overlay is added after the main layout and can sit in front of
            // it.
            BuildCircularUI();
        }

        /// <summary>
        /// Lays out three rows (header, two-column content, footer) and wires every button handler.
        /// Inputs start from the current persisted settings.
        /// </summary>
        private void BuildUI()
        {
            this.Icon = VMRHub.Properties.Resources.icon;
            this.Text = "VMR Connect - Settings";
            var mainFont = new Font("Segoe UI", 10F, FontStyle.Regular);
            this.Width = 700;
            this.Height = 560;
            var mainLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                RowCount = 3,
                ColumnCount = 1,
                AutoSize = false,
            };
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));  // IP address
            mainLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F)); // main content
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));  // version footer

            this.Controls.Add(mainLayout);

            var ipContainer = new System.Windows.Forms.FlowLayoutPanel
            {
                FlowDirection = System.Windows.Forms.FlowDirection.TopDown,
                AutoSize = true,
                Dock = DockStyle.Fill,
                Padding = new Padding(10),
                WrapContents = false,
                Anchor = AnchorStyles.None,

            };
            var ipWrapper = new System.Windows.Forms.FlowLayoutPanel
            {
                FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight,
                AutoSize = true,
                WrapContents = false,
                Margin = new Padding(0, 0, 0, 10)
            };

            var ipLabel = new Label
            {
                Text = $"IP Address: {Utilities.GetInstace.GetLocalIP()}",
                AutoSize = true,
                Margin = new Padding(0, 8, 0, 2),
                Font = mainFont,
            };
            ipWrapper.Controls.Add(ipLabel);
            ipContainer.Controls.Add(ipWrapper);

            // The running state is read once, when the form is built, and the label is not
            // refreshed after a restart.
            Label serverStatusLabel = new Label
            {
                Text = $"Server Status: {(VMRConnectApp.GetInstance.isServerRunning() ? "Running" : "Stopped")}",
                AutoSize = true,
                Margin = new Padding(0, 2, 0, 4),
                Font = mainFont,
                ForeColor = VMRConnectApp.GetInstance.isServerRunning() ? Color.Green : Color.Red
            };
            ipContainer.Controls.Add(serverStatusLabel);
        
            mainLayout.Controls.Add(ipContainer, 0, 0);

            var contentLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                AutoSize = false,
            };
            contentLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            contentLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            mainLayout.Controls.Add(contentLayout, 0, 1);

            // ---------------------
            //Left container
            // ---------------------
            var leftContainer = new System.Windows.Forms.FlowLayoutPanel
            {
                FlowDirection = System.Windows.Forms.FlowDirection.TopDown,
                AutoScroll = true,
                AutoSize = false,
                WrapContents = true,
                Dock = DockStyle.Fill,
                Padding = new Padding(10),
            };


            // Inputs
            var udpPortInput = new ValidatedTextBoxPanel("UDP Port:", Properties.Settings.Default.serverUDPPort, false, true,
                (s, e) => Console.WriteLine("✅ UDP Port valid: " + ((TextBox)s).Text), true);

            var tcpPortInput = new ValidatedTextBoxPanel("TCP Port:", Properties.Settings.Default.serverTCPPort, false, true,
                (s, e) => Console.WriteLine("✅ TCP Port valid: " + ((TextBox)s).Text), true);

            var vlcPortInput = new ValidatedTextBoxPanel("VLC Port:", Properties.Settings.Default.VLCPort, false, true,
                (s, e) => Console.WriteLine("✅ VLC Port valid: " + ((TextBox)s).Text), true);

            var vlcPasswordInput = new ValidatedTextBoxPanel("VLC Password:", Properties.Settings.Default.VLCPassword, true, true,
                (s, e) => Console.WriteLine("✅ VLC Password valid"), false);

            // The server password input gets the current authentication state, which the checkbox
            // handler later updates through isEnabled.
            var serverPasswordInput = new ValidatedTextBoxPanel("Server Password:", Properties.Settings.Default.serverAuthenticationPassword, true,
                isAuthenticationEnabled,
                (s, e) => Console.WriteLine("✅ Server Password valid"), false);

            // The five inputs are added in this order, and validatedInputs.Count - 1 later refers
            // to the server password.
            validatedInputs.Add(udpPortInput);
            validatedInputs.Add(tcpPortInput);
            validatedInputs.Add(vlcPortInput);
            validatedInputs.Add(vlcPasswordInput);
            validatedInputs.Add(serverPasswordInput);

            foreach (var input in validatedInputs)
            {
                leftContainer.Controls.Add(input.Panel);
            }

            // Checkboxes
            var authCheckBox = new CheckBox
            {
                Text = "Server Authentication",
                Font = mainFont,
                Checked = isAuthenticationEnabled,
                AutoSize = true
            };
            // Updates both the form's flag and the password input's enabled state, so the next
            // restart validates and saves the password only when this is checked.
            authCheckBox.CheckedChanged += (s, e) =>
            {
                var isEnabled = authCheckBox.Checked;
                isAuthenticationEnabled = isEnabled;
                serverPasswordInput.isEnabled = isEnabled;
            };
            leftContainer.Controls.Add(authCheckBox);

            var checkUpdatesBox = new CheckBox
            {
                Text = "Check for updates when app starts",
                Font = mainFont,
                Checked = Properties.Settings.Default.checkForUpdatesAtLaunch,
                AutoSize = true
            };
            // This checkbox's state matters only when Restart reads it; no change handler does
            // anything.
            checkUpdatesBox.CheckedChanged += (s, e) =>
            {
            };
            leftContainer.Controls.Add(checkUpdatesBox);

            var autoStartBox = new CheckBox
            {
                Text = "Autostart with system",
                Font = mainFont,
                Checked = Properties.Settings.Default.autoStartWithSystem,
                AutoSize = true
            };
            autoStartBox.CheckedChanged += (s, e) =>
            {
            };
            leftContainer.Controls.Add(autoStartBox);

            // Restart Server Button
            var restartBtn = new Button
            {
                Text = "Restart Server",
                Font = mainFont,
                Width = 150,
                Height = 30
            };
            // Shows the overlay first, so every early exit must call HideBusy.
            restartBtn.Click += (s, e) =>
            {
                ShowBusy();

                // ToList runs Validate on every input before All checks the results, so each field
                // gets its own validation rather than stopping at the first failure. With
                // authentication off, only the first four inputs (the ports and the VLC password)
                // are checked.
                bool allValid = isAuthenticationEnabled
                    ? validatedInputs.Select(v => v.Validate()).ToList().All(result => result)
                    : validatedInputs.Take(validatedInputs.Count - 1).Select(v => v.Validate()).ToList().All(result => result);

                if (!allValid)
                {
                    Console.WriteLine("❌ One or more fields are invalid.");
                    HideBusy();
                    return;
                }

                //Save on restart
                Properties.Settings.Default.serverUDPPort = udpPortInput.TextBox.Text;
                // Port values are stored as the validated text, not converted to numbers.
                Properties.Settings.Default.serverTCPPort = tcpPortInput.TextBox.Text;
                Properties.Settings.Default.VLCPort = vlcPortInput.TextBox.Text;
                Properties.Settings.Default.VLCPassword = vlcPasswordInput.TextBox.Text;
                Properties.Settings.Default.autoStartWithSystem = autoStartBox.Checked;
                Properties.Settings.Default.checkForUpdatesAtLaunch = checkUpdatesBox.Checked;
                Properties.Settings.Default.isAuthenticationEnabled = isAuthenticationEnabled;

                // When authentication is turned off, the previously saved server password is kept
                // unchanged.
                if (isAuthenticationEnabled)
                {
                    Properties.Settings.Default.serverAuthenticationPassword = serverPasswordInput.TextBox.Text;
                }

                // Save runs before the restart, so the server reads the new ports and credentials.
                Properties.Settings.Default.Save();

                // The completion callback hides the overlay through Invoke so HideBusy runs on the
                // UI thread; 2000 is passed through to RestartServer unchanged.
                VMRConnectApp.GetInstance.RestartServer(() =>
                {
                    this.Invoke((MethodInvoker)(() => { HideBusy(); }));
                }, 2000);
                //Handle Start automatically with windows
                PCControls.RegistryHelper.Instance.SetAppToStartAtStartup();
            };
            // The button goes inside a full-width wrapper panel, because a FlowLayoutPanel does
            // not centre its children by itself.
            leftContainer.Controls.Add(CenterButtonHorizontally(restartBtn, leftContainer));


            contentLayout.Controls.Add(leftContainer, 0, 0);

            // ---------------------
            // Right container
            // ---------------------
            var rightContainer = new System.Windows.Forms.FlowLayoutPanel
            {
                FlowDirection = System.Windows.Forms.FlowDirection.TopDown,
                AutoScroll = true,
                AutoSize = false,
                WrapContents = true,
                Dock = DockStyle.Fill,
                Padding = new Padding(10),
            };

            //right container
            var troubleshootLabel = new Label
            {
                Text = "Can’t connect the app to your computer or VLC? Click 'Troubleshoot' to identify and fix the issue.",
                AutoSize = true,
                Font = mainFont,
                MaximumSize = new Size(300, 0),
            };
            rightContainer.Controls.Add(troubleshootLabel);
            rightContainer.Controls.Add(troubleshootResult);

          

            // Troubleshoot Button
            var troubleshootBtn = new Button
            {
                Text = "Troubleshoot",
                Width = 150,
                Height = 30,
                Font = mainFont
            };
            // Troubleshooting runs in an async handler so the window stays responsive while the
            // checks run.
            troubleshootBtn.Click += TroubleshootButton_Click;
            rightContainer.Controls.Add(CenterButtonHorizontally(troubleshootBtn, rightContainer));

            contentLayout.Controls.Add(rightContainer,1,0);

            // ---------------------
            // Version Label Footer
            // ---------------------
            // The footer
            var footerPanel = new System.Windows.Forms.FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                Dock = DockStyle.Fill,
                Padding = new Padding(20, 0, 20, 0),
                Height = 30
            };

            // Version label on the left
            var versionLabel = new Label
            {
                Text = $"v{Application.ProductVersion}",
                AutoSize = true,
                Anchor = AnchorStyles.Left
            };
            footerPanel.Controls.Add(versionLabel);

            // Spacer to push the link to the right
            var spacer = new Label
            {
                Width = 450,
            };
            // The fixed 450-pixel spacer pushes the link toward the right edge of the footer flow.
            footerPanel.Controls.Add(spacer);

            // Link label on the right
            var link = new LinkLabel
            {
                Text = "media-controller.example",
                AutoSize = true,
                Anchor = System.Windows.Forms.AnchorStyles.Right
            };
            // UseShellExecute makes the system open the address with the default browser.
            link.LinkClicked += (s, e) =>
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.media-controller.example")
                {
                    UseShellExecute = true
                });
            };

            footerPanel.Controls.Add(link);
            mainLayout.Controls.Add(footerPanel, 0, 2);
        }
        

        /// <summary>
        /// The overlay and spinner start hidden; ShowBusy reveals them.
        /// </summary>
        private void BuildCircularUI()
        {
            // Overlay with transparent background
             _overlay = new TransparentPanel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(100, Color.Black),
                Visible = false
            };
            this.Controls.Add(_overlay);
            // Keeps the overlay above the main layout in the z-order.
            _overlay.BringToFront();

          
            _spinner = new CircularProgressBar
            {
                Size = new Size(40, 40),
                SweepAngle = 270,  // Tail size - try 60–270
                ProgressColor = Color.Black,
                BackgroundCircleColor = Color.Transparent,
                Thickness = 3,
                StartAngle = 0,
                Anchor = AnchorStyles.None // because we want to center manually
            };

            // Centres the 40x40 spinner in the overlay; with Anchor None, WinForms keeps it
            // centred when the overlay resizes.
            _spinner.Location = new Point(
                (_overlay.Width - _spinner.Width) / 2,
                (_overlay.Height - _spinner.Height) / 2
            );

            _overlay.Controls.Add(_spinner);


            // At 50 ms per tick and 8 degrees per tick, the ring turns 160 degrees per second, one
            // full turn in about 2.25 seconds.
            _spinTimer = new Timer { Interval = 50 }; // Control speed
            _spinTimer.Tick += (s, _) => { _spinner.StartAngle += 8; };
        }

        /// <summary>
        /// Brings the overlay to the front again in case other controls were added after it.
        /// </summary>
        public void ShowBusy()
        {
            _overlay.Visible = true;
            _overlay.BringToFront();
            _spinTimer.Start();
        }

        /// <summary>
        /// Stops the timer before hiding, so the spinner is not animated while it cannot be seen.
        /// </summary>
        public void HideBusy()
        {
            _spinTimer.Stop();
            _overlay.Visible = false;
        }

        /// <summary>
        /// Wraps the button in a panel as wide as the parent's client area and centres it. For
        /// example, a 330-pixel parent and a 150-pixel button give Left = (330 - 150) / 2 = 90.
        /// </summary>
        private Panel CenterButtonHorizontally(Button button, Control parentContainer)
        {
            var buttonWrapper = new Panel
            {
                Width = parentContainer.ClientSize.Width,
                Height = button.Height + 10,
                Padding = new Padding(0),
                Margin = new Padding(0),
                Anchor = AnchorStyles.None // Important!
            };

            // Center the button manually
            button.Left = (buttonWrapper.Width - button.Width) / 2;
            // Places the button 5 pixels below the wrapper's top, inside the 10 pixels added to
            // the wrapper's height.
            button.Top = 5; // padding

            buttonWrapper.Controls.Add(button);

            // Re-center if container resizes
            parentContainer.SizeChanged += (s, e) =>
            {
                // Keeps the wrapper matched to the parent width and the button centred after each
                // resize.
                buttonWrapper.Width = parentContainer.ClientSize.Width;
                button.Left = (buttonWrapper.Width - button.Width) / 2;
            };

            return buttonWrapper;
        }

        /// <summary>
        /// The overlay shown here is hidden only inside the results callback, after the message has
        /// been written to the label.
        /// </summary>
        private async void TroubleshootButton_Click(object sender, EventArgs e)
        {
            Analytics.TrackCustomEvent("Troubleshoot Clicked");
            // Show busy overlay
            ShowBusy();
            // Clears the previous run's text right away; the callback clears it again before
            // writing the new summary.
            troubleSummary.Clear();

            // Perform troubleshooting on background thread
            await Task.Run(async () =>
            {
                var troubleshooter = new Troubleshooter.Troubleshooter();
                // The results callback builds the message, the analytics payload and the UI update
                // from named check results.
                await troubleshooter.RunAll(true, results =>
                {
                    var messageBuilder = new System.Text.StringBuilder();

                    bool ipFound = false;

                    (bool localhost, bool wifi) CheckStatus(string name)
                    {
                        // A missing result counts as a failure, because only an explicit Success
                        // of true gives true.
                        bool localhost = results.FirstOrDefault(r => r.Name == $"{name} (localhost)")?.Success == true;
                        bool wifi = results.FirstOrDefault(r => r.Name == $"{name} (IP)")?.Success == true;
                        // Becomes true if any of the three "(IP)" checks succeeded, including VLC,
                        // before the analytics payload captures it.
                        ipFound = ipFound || wifi;
                        return (localhost, wifi);
                    }

                    var udpStatus = CheckStatus("UDP Server");
                    var tcpStatus = CheckStatus("TCP Server");
                    var vlcStatus = CheckStatus("VLC");

                    // A port that does not parse becomes 0, which fails the positive-port test
                    // below and leads to the "Stopped" branch.
                    int.TryParse(Properties.Settings.Default.serverUDPPort, out int expectedUdpPort);
                    int.TryParse(Properties.Settings.Default.serverTCPPort, out int expectedTcpPort);

                    // Default values in case no result was setted
                    var status = "Unknown";
                    var vlcStatusValue = "Unknown";

                    // --- UDP & TCP Check ---
                    var additionalResults = new Dictionary<string, object>
                    {
                        { "udpPort", expectedUdpPort },
                        { "tcpPort", expectedTcpPort },
                        { "wifi_ip_found", ipFound },
                    };

                    // Both servers must answer on localhost, with valid configured ports, before
                    // external access and the UDP port are looked at.
                    if (udpStatus.localhost && tcpStatus.localhost && expectedUdpPort > 0 && expectedTcpPort > 0)
                    {
                        // Compares the port the discovery server is actually listening on with the
                        // saved UDP port.
                        bool udpPortMatches = VMRHub.CustomTools.DeviceDiscoveryServer.GetInstace.listeningPort == expectedUdpPort;
                        bool isExternalAccessible = udpStatus.wifi && tcpStatus.wifi;

                        if (isExternalAccessible && udpPortMatches)
                        {
                            messageBuilder.Append("✅ VMR Connect is fully configured and accessible from other devices.\n");
                            messageBuilder.Append($"- UDP Server: Port {expectedUdpPort}\n");
                            messageBuilder.Append($"- TCP Server: Port {expectedTcpPort}\n\n");
                            status = "Success";
                        }
                        else if (isExternalAccessible && !udpPortMatches)
                        {
                            messageBuilder.Append("⚠️ VMR Connect is accessible, but may not be discoverable from the mobile app because the UDP server is using a non-default port.\n");
                            messageBuilder.Append($"Please set the UDP port to {expectedUdpPort} in the mobile app settings.\n\n");
                            messageBuilder.Append($"- UDP Server: Port {VMRHub.CustomTools.DeviceDiscoveryServer.GetInstace.listeningPort} (expected: {expectedUdpPort})\n");
                            messageBuilder.Append($"- TCP Server: Port {expectedTcpPort}\n\n");
                            status = "PortMismatch";
                        }
                        else if (!isExternalAccessible && !udpPortMatches)
                        {
                            messageBuilder.Append("⚠️ VMR Connect is running, but:\n");
                            messageBuilder.Append($"- The UDP server is not using the expected port {expectedUdpPort}\n");
                            messageBuilder.Append("- Firewall or antivirus may be blocking external access\n\n");
                            messageBuilder.Append($"Please update the UDP port to {expectedUdpPort} in the mobile app, and check firewall settings.\n\n");
                            messageBuilder.Append($"- UDP Server: Port {VMRHub.CustomTools.DeviceDiscoveryServer.GetInstace.listeningPort} (expected: {expectedUdpPort})\n");
                            messageBuilder.Append($"- TCP Server: Port {expectedTcpPort}\n\n");
                            status = "Firewall Block & Port Mismatch";
                        }
                        else
                        {
                            messageBuilder.Append("⚠️ VMR Connect is running locally, but access from other devices may be blocked by a firewall or antivirus.\n");
                            messageBuilder.Append($"- UDP Server: Port {expectedUdpPort}\n");
                            messageBuilder.Append($"- TCP Server: Port {expectedTcpPort}\n\n");
                            status = "Firewall Block";
                        }
                    }
                    else
                    {
                        messageBuilder.Append("❌ VMR Connect servers are not reachable. Please ensure they are running.\n\n");
                        status = "Stopped";
                    }

                    // --- VLC Check ---
                    if (vlcStatus.localhost)
                    {
                        // When VLC answers locally, the "(IP)" result tells full remote access
                        // apart from a firewall block.
                        if (vlcStatus.wifi)
                        {
                            messageBuilder.Append("✅ VLC is properly configured and accessible from other devices.\n");
                            vlcStatusValue = "Running";
                        }
                        else
                        {
                            messageBuilder.Append("⚠️ VLC is set up correctly, but firewall or antivirus may be blocking external access.\n");
                            vlcStatusValue = "Firewall Block";
                        }
                    }
                    else
                    {
                        messageBuilder.Append("❌ VLC is not responding. Please ensure VLC is installed and remote interface is enabled.\n");
                        vlcStatusValue = "Not Installed";
                    }
                    // With no "(IP)" results at all, both statuses are replaced by "No Wi-Fi",
                    // though the messages built above are kept.
                    if (!results.Any(r => r.Name.Contains("(IP)")))
                    {
                        messageBuilder.Append("\n❌ No Wi-Fi IP found. Skipped external connectivity tests.");
                        status = "No Wi-Fi";
                        vlcStatusValue = "No Wi-Fi";   
                    }

                    // Statuses are added after every branch has run, so the analytics event
                    // carries the final values.
                    additionalResults["status"] = status;
                    additionalResults["vlc_status"] = vlcStatusValue;

                    Analytics.TrackCustomEvent("Troubleshoot Result",additionalResults);

                    // The summary is replaced inside the callback and then read on the UI thread
                    // through Invoke.
                    troubleSummary.Clear();
                    troubleSummary.Append(messageBuilder.ToString().Trim());

                    // Update UI on the main thread
                    this.Invoke((Action)(() =>
                    {
                        // Runs on the UI thread, because the callback runs inside Task.Run and
                        // cannot touch controls directly.
                        troubleshootResult.Text = troubleSummary.ToString();
                        HideBusy();
                    }));
                });
            });
        }

        /// <summary>
        /// Disposes the components container created in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets defaults that BuildUI replaces right afterwards: the "Form1" title and the 800x450
        /// client size give way to the real title and a 700x560 window.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "Form1";
        }
    }
}
