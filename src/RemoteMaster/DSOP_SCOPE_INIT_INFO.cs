/*
 * Mirrors a native scope-initialisation record of the Windows directory object picker; sequential
 * layout keeps the declared field order, and the two path strings marshal as wide-character
 * pointers.
 */
using System.Runtime.InteropServices;

namespace RemoteMaster
{
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DSOP_SCOPE_INIT_INFO
    {
        public uint cbSize;
        public uint flType;
        public uint flScope;
        [MarshalAs(UnmanagedType.Struct)]public DSOP_FILTER_FLAGS FilterFlags;
        [MarshalAs(UnmanagedType.LPWStr)]public string pwzDcName;
        [MarshalAs(UnmanagedType.LPWStr)]public string pwzADsPath;
        public uint hr;
    }
}
