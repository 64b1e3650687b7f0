using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using NetFwTypeLib;
using VMRHub.PCControls;
using VMRHub.UI;
using Xunit;

namespace VMRHub.Tests
{
    [Collection("Servers")]
    public class PCControlsTests
    {
        private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

        [Fact]
        public void FirewallRuleAuthorizesItsApplicationOnly()
        {
            // Relies on no rule for this path being present when the test starts.
            Assert.False(FirewallHelper.Instance.HasAuthorization("/opt/test/first.exe"));

            FirewallHelper.Instance.GrantAuthorization("/opt/test/first.exe", "Test Rule");
            // The second grant under the same name must still leave a single rule, which the
            // Single check below asserts.
            FirewallHelper.Instance.GrantAuthorization("/opt/test/first.exe", "Test Rule");
            // A different case still matches, because the path comparison ignores case.
            Assert.True(FirewallHelper.Instance.HasAuthorization("/OPT/test/FIRST.exe"));
            Assert.False(FirewallHelper.Instance.HasAuthorization("/opt/test/second.exe"));
            var manager = (INetFwMgr)Interaction.CreateObject("HNetCfg.FwMgr");
            Assert.Single(manager.LocalPolicy.CurrentProfile.AuthorizedApplications.Cast<INetFwAuthorizedApplication>(), a => a.ProcessImageFileName == "/opt/test/first.exe");

            // Reusing the rule name with another path replaces the rule, so first.exe loses its
            // authorization.
            FirewallHelper.Instance.GrantAuthorization("/opt/test/second.exe", "Test Rule");
            Assert.False(FirewallHelper.Instance.HasAuthorization("/opt/test/first.exe"));
            Assert.True(FirewallHelper.Instance.HasAuthorization("/opt/test/second.exe"));
        }

        private static string RunEntry()
        {
            using var runKey = Registry.CurrentUser.CreateSubKey(RunKeyPath);
            // This is null when there is no entry, and the finally block then writes nothing back.
            return (string)runKey.GetValue(Application.ProductName);
        }

        [Fact]
        public void AutostartEntryFollowsTheSetting()
        {
            string oldEntry = RunEntry();
            bool oldSetting = Properties.Settings.Default.autoStartWithSystem;
            try
            {
                Properties.Settings.Default.autoStartWithSystem = true;
                RegistryHelper.Instance.SetAppToStartAtStartup();
                Assert.True(RegistryHelper.Instance.DoesAppExistAtStartup());
                // The entry is the quoted executable path, then a space and arguments, e.g.
                // "\"/x/VMRHub.exe\" --autostart".
                Assert.StartsWith("\"" + Application.ExecutablePath + "\" ", RunEntry());

                using (var runKey = Registry.CurrentUser.CreateSubKey(RunKeyPath))
                {
                    // This imitates an entry left by an install elsewhere, which
                    // FixStartupRegistryEntry must point back at the current executable.
                    runKey.SetValue(Application.ProductName, "\"/old/place/VMRHub.exe\" --autostart");
                }
                RegistryHelper.FixStartupRegistryEntry();
                Assert.StartsWith("\"" + Application.ExecutablePath + "\" ", RunEntry());

                Properties.Settings.Default.autoStartWithSystem = false;
                RegistryHelper.Instance.SetAppToStartAtStartup();
                Assert.False(RegistryHelper.Instance.DoesAppExistAtStartup());
                // With the setting off, fixing the entry must not bring it back.
                RegistryHelper.FixStartupRegistryEntry();
                Assert.False(RegistryHelper.Instance.DoesAppExistAtStartup());
            }
            finally
            {
                Properties.Settings.Default.autoStartWithSystem = oldSetting;
                using var runKey = Registry.CurrentUser.CreateSubKey(RunKeyPath);
                if (oldEntry != null)
                {
                    runKey.SetValue(Application.ProductName, oldEntry);
                }
            }
        }

        [Fact]
        public void ValidatedTextBoxPanelNeedsFourCharacters()
        {
            bool accepted = false;
            // "abc" has three characters, one under the minimum of four, so validation fails until
            // the text is changed.
            var input = new ValidatedTextBoxPanel("VLC Password:", "abc", true, true, (s, e) => accepted = true);
            using var form = new Form();
            form.Controls.Add(input.Panel);
            form.Show();
            // The warning is found by its text prefix, so rewording the label breaks this lookup.
            Label warning = input.Panel.Controls.OfType<Label>().Single(l => l.Text.StartsWith("Minimum 4"));

            Assert.False(input.Validate());
            Assert.True(warning.Visible);
            Assert.False(accepted);

            input.TextBox.Text = "abcd";
            Assert.True(input.Validate());
            Assert.False(warning.Visible);
            Assert.True(accepted);
        }
    }
}
