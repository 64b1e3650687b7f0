// Stand-in for the Windows Firewall policy class (ProgID HNetCfg.FwPolicy2), which Mono cannot
// activate through COM: its rules are one in-memory list for the process.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NetFwTypeLib;

namespace NetFwStub
{
    [ProgId("HNetCfg.FwPolicy2")]
    public class FwPolicy2 : INetFwPolicy2, INetFwRules
    {
        internal static readonly List<INetFwRule> AllRules = new List<INetFwRule>();

        private readonly Dictionary<NET_FW_PROFILE_TYPE2_, bool> firewallEnabled = new Dictionary<NET_FW_PROFILE_TYPE2_, bool>();
        private readonly Dictionary<NET_FW_PROFILE_TYPE2_, NET_FW_ACTION_> defaultInboundAction = new Dictionary<NET_FW_PROFILE_TYPE2_, NET_FW_ACTION_>();

        public bool this[NET_FW_PROFILE_TYPE2_ profileType]
        {
            // An unset profile reads as disabled here. The real policy reports the system
            // firewall's actual state.
            get { return firewallEnabled.TryGetValue(profileType, out bool enabled) && enabled; }
            set { firewallEnabled[profileType] = value; }
        }

        public INetFwRules Rules
        {
            get { return this; }
        }

        public NET_FW_ACTION_ get_DefaultInboundAction(NET_FW_PROFILE_TYPE2_ profileType)
        {
            defaultInboundAction.TryGetValue(profileType, out NET_FW_ACTION_ action);
            return action;
        }

        public void set_DefaultInboundAction(NET_FW_PROFILE_TYPE2_ profileType, NET_FW_ACTION_ Action)
        {
            defaultInboundAction[profileType] = Action;
        }

        public void Add(INetFwRule rule)
        {
            lock (AllRules)
            {
                AllRules.Add(rule);
            }
        }

        public void Remove(string Name)
        {
            lock (AllRules)
            {
                AllRules.RemoveAll(rule => rule.Name == Name);
            }
        }

        public IEnumerator GetEnumerator()
        {
            lock (AllRules)
            {
                return AllRules.ToArray().GetEnumerator();
            }
        }
    }
}
