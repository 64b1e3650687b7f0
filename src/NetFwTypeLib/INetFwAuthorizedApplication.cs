/*
 * COM interop view of one entry in the Windows Firewall list of authorized applications, exposing
 * only the path of its executable, read and written as a BSTR through dispatch ID 2.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    [Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050")]
    [TypeIdentifier]
    [ComImport]
    public interface INetFwAuthorizedApplication
    {
        [DispId(2)]
        string ProcessImageFileName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(2)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            set;
        }
    }
}
