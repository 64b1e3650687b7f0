using System;

namespace NetFwTypeLib
{
    /// <summary>
    /// The interop files of this folder carry [TypeIdentifier], as embedded interop types do. In a
    /// library of their own, System.Runtime.InteropServices.TypeIdentifierAttribute would make the
    /// compiler hide them from every assembly that references it, so within this namespace the
    /// name resolves to this attribute, which means nothing to the compiler or the runtime.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Enum)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute()
        {
        }

        public TypeIdentifierAttribute(string scope, string identifier)
        {
        }
    }
}
