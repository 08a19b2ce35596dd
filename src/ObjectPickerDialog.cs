using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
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
        DSOP_FILTER_FLAGS filters = new DSOP_FILTER_FLAGS();
        filters.BothModes = (uint)this.uplevelFilter;
        filters.NativeModeOnly = (uint)this.nativeModeFilter;
        filters.Downlevel = (uint)this.downlevelFilter;
        DSOP_SCOPE_INIT_INFO starting = new DSOP_SCOPE_INIT_INFO();
        starting.cbSize = (uint)Marshal.SizeOf(typeof(DSOP_SCOPE_INIT_INFO));
        starting.flType = (uint)this.startingScopeTypes;
        starting.FilterFlags = filters;
        DSOP_SCOPE_INIT_INFO others = starting;
        others.flType = (uint)(this.scopeTypes & ~this.startingScopeTypes);

        IDataObject data;
        if (ObjectPicker.InvokeDialog(hwndOwner, new[] { starting, others }, this.targetComputer, this.multiSelect, out data) != 0)
        {
            return false;
        }
        STGMEDIUM medium = new STGMEDIUM();
        FORMATETC format = new FORMATETC();
        format.cfFormat = (short)DataFormats.GetFormat("CFSTR_DSOP_DS_SELECTION_LIST").Id;
        format.dwAspect = DVASPECT.DVASPECT_CONTENT;
        format.lindex = -1;
        format.tymed = TYMED.TYMED_HGLOBAL;
        Marshal.ThrowExceptionForHR(data.GetData(ref format, ref medium));
        try
        {
            DS_SELECTION_LIST buffer = new DS_SELECTION_LIST();
            buffer.ItemCount = (uint)Marshal.ReadInt32(medium.unionmember);
            buffer.FetchedAttributeCount = (uint)Marshal.ReadInt32(medium.unionmember, 4);
            buffer.Entries = new DS_SELECTION[buffer.ItemCount];
            int size = Marshal.SizeOf(typeof(DS_SELECTION));
            for (int i = 0; i < buffer.Entries.Length; i++)
            {
                buffer.Entries[i] = (DS_SELECTION)Marshal.PtrToStructure(new IntPtr(medium.unionmember.ToInt64() + 8 + i * size), typeof(DS_SELECTION));
            }
            List<LookupItem> items = new List<LookupItem>();
            foreach (DS_SELECTION entry in buffer.Entries)
            {
                items.Add(new LookupItem(entry.Name, entry.ADsPath, entry.Class, entry.Upn));
            }
            this.selection = items.ToArray();
        }
        finally
        {
            Marshal.FreeHGlobal(medium.unionmember);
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
internal struct DSOP_FILTER_FLAGS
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
internal struct DS_SELECTION
{
    [MarshalAs(UnmanagedType.LPWStr)] public string Name;
    [MarshalAs(UnmanagedType.LPWStr)] public string ADsPath;
    [MarshalAs(UnmanagedType.LPWStr)] public string Class;
    [MarshalAs(UnmanagedType.LPWStr)] public string Upn;
    public IntPtr FetchedAttributes;
    public uint ScopeType;
}
