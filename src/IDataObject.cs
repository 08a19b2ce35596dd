using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal struct DS_SELECTION_LIST
{
    public uint ItemCount;
    public uint FetchedAttributeCount;
    /// <summary>
    /// A managed array marshals as a pointer, not inline entries.
    /// </summary>
    public DS_SELECTION[] Entries;
}

/// <summary>
/// This GUID is the standard IDataObject interface.
/// </summary>
[ComImport]
[Guid("0000010e-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IDataObject
{
    /// <summary>
    /// PreserveSig returns the HRESULT instead of throwing; GetDataHere lacks it, so its failures
    /// throw.
    /// </summary>
    [PreserveSig] int GetData(ref FORMATETC format, ref STGMEDIUM medium);
    void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium);
    [PreserveSig] int QueryGetData(System.IntPtr p0);
    [PreserveSig] int GetCanonicalFormatEtc(System.IntPtr p0, System.IntPtr p1);
    [PreserveSig] int SetData(System.IntPtr p0, System.IntPtr p1, int p2);
    [PreserveSig] int EnumFormatEtc(uint p0, System.IntPtr p1);
    [PreserveSig] int DAdvise(System.IntPtr p0, uint p1, System.IntPtr p2, ref uint p3);
    [PreserveSig] int DUnadvise(uint p0);
    [PreserveSig] int EnumDAdvise(System.IntPtr p0);
}
