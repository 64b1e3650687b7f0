using Microsoft.VisualBasic;
using NetFwTypeLib;
using System;

namespace VMRHub.PCControls
{
    /// <summary>
    /// Works through the Windows Firewall COM classes, created by ProgID.
    /// </summary>
    class FirewallHelper
    {
        private static FirewallHelper instance;

        private FirewallHelper()
        {
        }

        public static FirewallHelper Instance
        {
            get
            {
                return instance == null ? instance = new FirewallHelper() : instance;
            }
        }

        /// <summary>
        /// Looks only at the current profile's authorized applications and compares paths ignoring
        /// case, so "/OPT/x.exe" matches "/opt/x.exe". Returns true on the first match.
        /// </summary>
        public bool HasAuthorization(string applicationFullPath)
        {
            INetFwMgr manager = (INetFwMgr)Interaction.CreateObject("HNetCfg.FwMgr");
            foreach (INetFwAuthorizedApplication application in manager.LocalPolicy.CurrentProfile.AuthorizedApplications)
            {
                if (string.Equals(application.ProcessImageFileName, applicationFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces any rule named appName with one that lets the application in on private and
        /// public networks.
        /// </summary>
        public void GrantAuthorization(string applicationFullPath, string appName)
        {
            INetFwPolicy2 policy = (INetFwPolicy2)Interaction.CreateObject("HNetCfg.FwPolicy2");
            // Removing by name first means a repeated grant under the same name leaves one rule,
            // and a grant under that name for another path replaces the old rule.
            policy.Rules.Remove(appName);

            INetFwRule rule = (INetFwRule)Interaction.CreateObject("HNetCfg.FWRule");
            rule.Name = appName;
            rule.ApplicationName = applicationFullPath;
            rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            rule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
            rule.Enabled = true;
            rule.InterfaceTypes = "All";
            // This is a bit mask of private and public only, so the domain profile is left out.
            rule.Profiles = (int)(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE | NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC);
            policy.Rules.Add(rule);
        }
    }
}
