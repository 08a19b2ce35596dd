using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RemoteMaster;

/// <summary>
/// Lets the user pick users and groups through the system's object picker and gives the picks as
/// LookupItems.
/// </summary>
internal sealed class ObjectPickerDialog : CommonDialog
{
    private PickerFlag uplevelFilter;
    private PickerFlag nativeModeFilter;
    private PickerFlag downlevelFilter;
    private PickerOptions scopeTypes;
    private PickerOptions startingScopeTypes;
    private bool multiSelect;
    private string targetComputer;
    private LookupItem[] selection;

    public void SetUplevelFilter(PickerFlag value) { this.uplevelFilter = value; }

    public void SetNativeModeFilter(PickerFlag value) { this.nativeModeFilter = value; }

    public void SetDownlevelFilter(PickerFlag value) { this.downlevelFilter = value; }

    public void SetScopeTypes(PickerOptions value) { this.scopeTypes = value; }

    public void SetStartingScopeTypes(PickerOptions value) { this.startingScopeTypes = value; }

    public void SetMultiSelect(bool value) { this.multiSelect = value; }

    public void SetTargetComputer(string value) { this.targetComputer = value; }

    /// <summary>
    /// The picks of the last OK, or null.
    /// </summary>
    public LookupItem[] GetSelection() { return this.selection; }

    public override void Reset()
    {
        this.selection = null;
    }

    /// <summary>
    /// Shows the picker with two scopes, the starting ones and all others, and reads the picks from
    /// the selection list it hands back: a count, a count of fetched attributes, then one row per
    /// pick.
    /// </summary>
    protected override bool RunDialog(IntPtr hwndOwner)
    {
        FilterSet filters = new FilterSet();
        filters.BothModes = (uint)this.uplevelFilter;
        filters.NativeModeOnly = (uint)this.nativeModeFilter;
        filters.Downlevel = (uint)this.downlevelFilter;
        DSOP_SCOPE_INIT_INFO starting = new DSOP_SCOPE_INIT_INFO();
        starting.cbSize = (uint)Marshal.SizeOf(typeof(DSOP_SCOPE_INIT_INFO));
        starting.flType = (uint)this.startingScopeTypes;
        starting.FilterFlags = filters;
        DSOP_SCOPE_INIT_INFO others = starting;
        others.flType = (uint)(this.scopeTypes & ~this.startingScopeTypes);

        IDataTransfer data;
        if (ObjectPicker.InvokeDialog(hwndOwner, new[] { starting, others }, this.targetComputer, this.multiSelect, out data) != 0)
        {
            return false;
        }
        StorageMedium medium = new StorageMedium();
        FormatSpec format = new FormatSpec();
        format.Format = DataFormats.GetFormat("CFSTR_DSOP_DS_SELECTION_LIST").Id;
        format.Aspect = 1;
        format.Index = -1;
        format.Medium = 1;
        Marshal.ThrowExceptionForHR(data.GetData(ref format, ref medium));
        try
        {
            ItemBuffer buffer = new ItemBuffer();
            buffer.ByteSize = (uint)Marshal.ReadInt32(medium.Global);
            buffer.ByteCount = (uint)Marshal.ReadInt32(medium.Global, 4);
            buffer.Entries = new ItemEntry[buffer.ByteSize];
            int size = Marshal.SizeOf(typeof(ItemEntry));
            for (int i = 0; i < buffer.Entries.Length; i++)
            {
                buffer.Entries[i] = (ItemEntry)Marshal.PtrToStructure(new IntPtr(medium.Global.ToInt64() + 8 + i * size), typeof(ItemEntry));
            }
            List<LookupItem> items = new List<LookupItem>();
            foreach (ItemEntry entry in buffer.Entries)
            {
                items.Add(new LookupItem(entry.Name, entry.ADsPath, entry.Class, entry.Upn));
            }
            this.selection = items.ToArray();
        }
        finally
        {
            Marshal.FreeHGlobal(medium.Global);
        }
        return true;
    }
}

/// <summary>
/// The kinds of account the picker offers.
/// </summary>
[Flags]
internal enum PickerFlag : uint
{
    Users = 0x2,
    Groups = 0x4
}

/// <summary>
/// The scopes the picker looks in.
/// </summary>
[Flags]
internal enum PickerOptions : uint
{
    TargetComputer = 0x1,
    UplevelJoinedDomain = 0x2,
    DownlevelJoinedDomain = 0x4,
    EnterpriseDomain = 0x8,
    GlobalCatalog = 0x10,
    ExternalUplevelDomain = 0x20,
    ExternalDownlevelDomain = 0x40
}

/// <summary>
/// The filters of one picker scope.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct FilterSet
{
    public uint BothModes;
    public uint MixedModeOnly;
    public uint NativeModeOnly;
    public uint Downlevel;
}

/// <summary>
/// One pick of the selection list.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct ItemEntry
{
    [MarshalAs(UnmanagedType.LPWStr)] public string Name;
    [MarshalAs(UnmanagedType.LPWStr)] public string ADsPath;
    [MarshalAs(UnmanagedType.LPWStr)] public string Class;
    [MarshalAs(UnmanagedType.LPWStr)] public string Upn;
    public IntPtr FetchedAttributes;
    public uint ScopeType;
}

/// <summary>
/// The storage a data object hands its data over in.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct StorageMedium
{
    public uint Medium;
    public IntPtr Global;
    public IntPtr ReleaseObject;
}

/// <summary>
/// The format asked of a data object.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct FormatSpec
{
    public int Format;
    public IntPtr TargetDevice;
    public uint Aspect;
    public int Index;
    public uint Medium;
}
