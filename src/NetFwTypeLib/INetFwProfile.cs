/*
 * COM interop view of a firewall profile from the older API, giving access to its
 * authorized-application collection.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace NetFwTypeLib
{
    [Guid("174A0DDA-E9F9-449D-993B-21AB667CA456")]
    [TypeIdentifier]
    [ComImport]
    public interface INetFwProfile
    {
        [DispId(10)]
        INetFwAuthorizedApplications AuthorizedApplications
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
