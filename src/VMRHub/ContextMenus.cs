/*
 * Builds the tray context menu in a fixed order: start/stop, settings, about, check for updates, a
 * separator, then exit. The handlers act through the VMRConnectApp and DeviceDiscoveryServer
 * singletons. The start/stop and exit handlers change the label of item 0, so that item must stay
 * first.
 */
using AutoUpdaterDotNET;
using System;
using System.Windows.Forms;
using VMRHub.CustomTools;

namespace VMRHub
{
    class ContextMenus
    {
        /// <summary>
        /// One menu per instance. Each call to Create appends its items to this same menu.
        /// </summary>
        ContextMenuStrip _menu = new ContextMenuStrip();
        public ContextMenuStrip Create()
        {
            ToolStripMenuItem _item;

            _item = new ToolStripMenuItem();
            // The label starts as the stop text; Start_Stop_Click swaps it to match the server
            // state after each toggle.
            _item.Text = Properties.Resources.stop_server;
            _item.Click += new EventHandler(Start_Stop_Click);
            _menu.Items.Add(_item);

            _item = new ToolStripMenuItem();
            _item.Text = Properties.Resources.settings;
            _item.Click += new EventHandler(Settings_Click);
            _menu.Items.Add(_item);

            _item = new ToolStripMenuItem();
            _item.Text = Properties.Resources.about;
            _item.Click += new EventHandler(About_Click);
            _menu.Items.Add(_item);

            _item = new ToolStripMenuItem();
            _item.Text = Properties.Resources.check_updates;
            _item.Click += new EventHandler(Update_Click);
            _menu.Items.Add(_item);

            ToolStripSeparator _separator = new ToolStripSeparator();
            _menu.Items.Add(_separator);

            _item = new ToolStripMenuItem();
            _item.Text = Properties.Resources.exit_app;
            _item.Click += new EventHandler(Exit_Click);
            _menu.Items.Add(_item);

            return _menu;
        }
        void Start_Stop_Click(object sender, EventArgs e)
        {
            try
            {
                // The branch follows the server's actual IsRunning state, not the current label
                // text.
                if (!DeviceDiscoveryServer.GetInstace.IsRunning)
                {
                    VMRConnectApp.GetInstance.StartServer();
                    _menu.Items[0].Text = Properties.Resources.stop_server;
                }
                else
                {
                    VMRConnectApp.GetInstance.StopServer();
                    _menu.Items[0].Text = Properties.Resources.start_server;
                }
            }
            catch (Exception ex)
            {
                // If starting or stopping throws, the label update after the call is skipped, so
                // the label keeps its previous text.
                MessageBox.Show(ex.Message, Properties.Resources.balloon_tip_server_error_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        void Settings_Click(object sender, EventArgs e)
        {
            SettingsForm _settings = new SettingsForm();
            // Opens a new, non-modal settings window on every click, so several can be open at
            // once.
            _settings.Show();
        }
        void About_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("https://remote-app.example");
        }
        void Update_Click(object sender, EventArgs e)
        {
            // The update check offers no remind-later choice and shows errors to the user. It
            // reads its update information from Program.update_info_file_url.
            AutoUpdater.LetUserSelectRemindLater = false;
            AutoUpdater.ReportErrors = true;
            AutoUpdater.Start(Program.update_info_file_url, null);
        }
        void Exit_Click(object sender, EventArgs e)
        {
            Analytics.TrackCustomEvent("App Quit");

            _menu.Items[0].Text = Properties.Resources.stop_server;
            // The flag is set before StopServer runs, so any code reached from StopServer that
            // reads isAppExiting already sees the exit in progress.
            VMRConnectApp.GetInstance.isAppExiting = true;
            VMRConnectApp.GetInstance.StopServer();
            Application.Exit();
        }
    }
}
