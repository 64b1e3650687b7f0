/*
 * COM interop view of the authorized-application collection, made enumerable from .NET so callers
 * can foreach over its INetFwAuthorizedApplication entries.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    [Guid("644EFD52-CCF9-486C-97A2-39F352570B30")]
    [TypeIdentifier]
    [ComImport]
    public interface INetFwAuthorizedApplications : IEnumerable
    {
        /// <summary>
        /// Dispatch ID -4 is the COM enumerator slot; the custom marshaler wraps the returned
        /// IEnumVARIANT in a .NET IEnumerator.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }
}
