/*
 * COM interop view of the newer firewall policy interface: per-profile on/off state, the rule
 * collection, and the default action for inbound traffic per profile.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    [Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
    [TypeIdentifier]
    [ComImport]
    public interface INetFwPolicy2
    {
        /// <summary>
        /// IndexerName makes this indexer compile to get_FirewallEnabled/set_FirewallEnabled, so C#
        /// callers write policy[profile] to read or switch the firewall for one profile.
        /// </summary>
        [DispId(2)]
        [IndexerName("FirewallEnabled")]
        bool this[[In] NET_FW_PROFILE_TYPE2_ profileType]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            get;
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            set;
        }

        [DispId(7)]
        INetFwRules Rules
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(7)]
            get;
        }

        /// <summary>
        /// DefaultInboundAction takes a profile argument, so its getter and setter are declared as
        /// plain methods that share dispatch ID 12.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        NET_FW_ACTION_ get_DefaultInboundAction([In] NET_FW_PROFILE_TYPE2_ profileType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void set_DefaultInboundAction([In] NET_FW_PROFILE_TYPE2_ profileType, [In] NET_FW_ACTION_ Action);

    }
}
