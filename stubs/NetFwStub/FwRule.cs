// Stand-in for the Windows Firewall rule class (ProgID HNetCfg.FWRule): a rule that only holds
// its values.
using System.Runtime.InteropServices;
using NetFwTypeLib;

namespace NetFwStub
{
    [ProgId("HNetCfg.FWRule")]
    public class FwRule : INetFwRule
    {
        public string Name { get; set; }
        public string ApplicationName { get; set; }
        public NET_FW_RULE_DIRECTION_ Direction { get; set; }
        public string InterfaceTypes { get; set; }
        public bool Enabled { get; set; }
        public int Profiles { get; set; }
        public NET_FW_ACTION_ Action { get; set; }
    }
}
