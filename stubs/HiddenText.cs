// STAND-IN, not the product's code. The library hides its own strings, flags and type references
// behind Loader.ResourceLoader and ResourceLookup.RuntimeHandles, whose decoder is not part of
// this source. This plain stand-in decodes nothing: every text is empty, every flag is false and
// every type handle is empty. It is compiled into FennoRix because the code calls it as its own.
using System;

namespace Loader
{
    internal static class ResourceLoader
    {
        /// <summary>Stand-in: returns an empty string for every index.</summary>
        internal static string DecryptPayloadText(int index)
        {
            return string.Empty;
        }

        /// <summary>Stand-in: nothing is decoded or verified, so every flag is false.</summary>
        internal static bool DecryptAndVerify(int index)
        {
            return false;
        }
    }
}

namespace ResourceLookup
{
    internal static class RuntimeHandles
    {
        /// <summary>Stand-in: returns an empty handle for every token.</summary>
        internal static RuntimeTypeHandle ResolveTypeHandle(int token)
        {
            return default(RuntimeTypeHandle);
        }
    }
}
