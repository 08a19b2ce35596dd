/*
 * Declares the COM IDataObject interface used to read formatted data from native objects, plus a
 * sequentially laid out selection list holding item and attribute counts and an entries array.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal struct DS_SELECTION_LIST
{
    public uint ItemCount;
    public uint FetchedAttributeCount;
    public DS_SELECTION[] Entries;
}

/// <summary>
/// COM dispatches by slot, so the method order must not change; PreserveSig methods return the
/// HRESULT as an int, while GetDataHere turns a failure into an exception.
/// </summary>
[ComImport]
[Guid("0000010e-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IDataObject
{
    [PreserveSig] int GetData(ref FORMATETC format, ref STGMEDIUM medium);
    void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium);
    [PreserveSig] int QueryGetData(System.IntPtr format);
    [PreserveSig] int GetCanonicalFormatEtc(System.IntPtr formatIn, System.IntPtr formatOut);
    [PreserveSig] int SetData(System.IntPtr format, System.IntPtr medium, int release);
    [PreserveSig] int EnumFormatEtc(uint direction, System.IntPtr enumerator);
    [PreserveSig] int DAdvise(System.IntPtr format, uint flags, System.IntPtr sink, ref uint connection);
    [PreserveSig] int DUnadvise(uint connection);
    [PreserveSig] int EnumDAdvise(System.IntPtr enumerator);
}
