// Stand-in for the Windows Firewall manager class (ProgID HNetCfg.FwMgr): the current profile's
// authorized applications are those of the enabled, inbound, allowing rules of FwPolicy2's list,
// as Windows shows them.
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using NetFwTypeLib;

namespace NetFwStub
{
    [ProgId("HNetCfg.FwMgr")]
    public class FwMgr : INetFwMgr, INetFwPolicy, INetFwProfile, INetFwAuthorizedApplications
    {
        public INetFwPolicy LocalPolicy
        {
            get { return this; }
        }

        public INetFwProfile CurrentProfile
        {
            get { return this; }
        }

        public INetFwAuthorizedApplications AuthorizedApplications
        {
            get { return this; }
        }

        public IEnumerator GetEnumerator()
        {
            lock (FwPolicy2.AllRules)
            {
                return FwPolicy2.AllRules
                    .Where(rule => rule.Enabled && rule.Direction == NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN && rule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW)
                    .Select(rule => new AuthorizedApplication { ProcessImageFileName = rule.ApplicationName })
                    .ToArray()
                    .GetEnumerator();
            }
        }

        private class AuthorizedApplication : INetFwAuthorizedApplication
        {
            public string ProcessImageFileName { get; set; }
        }
    }
}
