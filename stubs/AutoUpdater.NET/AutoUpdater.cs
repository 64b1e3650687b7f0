// Stand-in for AutoUpdater of the AutoUpdater.NET library, which no registry here serves: it reads
// the appcast XML (<item><version>..</version><url>..</url></item>) and offers a newer version.
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        // Only held: no remind-later choice is offered.
        public static bool LetUserSelectRemindLater;

        public static bool ReportErrors;

        public static void Start(string appCast, Assembly myAssembly = null)
        {
            Version installedVersion = (myAssembly ?? Assembly.GetEntryAssembly()).GetName().Version;

            // The download runs in the background; the answer is shown on the calling (UI) thread,
            // since Windows Forms on a second thread crash or hang the program under Mono.
            SynchronizationContext context = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();

            Task.Run(() =>
            {
                XmlDocument document = new XmlDocument();
                using (WebClient client = new WebClient())
                {
                    document.LoadXml(client.DownloadString(appCast));
                }
                return document;
            }).ContinueWith(download => context.Post(_ =>
            {
                try
                {
                    // GetResult throws the download's own error, not an AggregateException.
                    XmlDocument document = download.GetAwaiter().GetResult();

                    Version latestVersion = new Version(document.SelectSingleNode("//item/version").InnerText.Trim());
                    string url = document.SelectSingleNode("//item/url").InnerText.Trim();

                    if (latestVersion > installedVersion)
                    {
                        if (MessageBox.Show($"A new version {latestVersion} is available. You are using version {installedVersion}. Do you want to get the update now?", "Update Available", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                        {
                            Process.Start(url);
                        }
                    }
                    else if (ReportErrors)
                    {
                        MessageBox.Show($"You are using the latest version ({installedVersion}).", "No update available", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception exception)
                {
                    if (ReportErrors)
                    {
                        MessageBox.Show(exception.Message, "Update Check Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }, null));
        }
    }
}
