using System.Collections.Generic;
using System.Management;

/// <summary>
/// One share of the machine.
/// </summary>
internal sealed class DeviceRecord : WmiObjectBase
{
    public DeviceRecord(ManagementObject managementObject) : base(managementObject)
    {
    }

    public string GetName() { return this.GetString("Name"); }

    public string GetDescription() { return this.GetString("Description"); }

    public string GetPath() { return this.GetString("Path"); }

    public DeviceClass GetShareType() { return (DeviceClass)(this.GetNullableUInt32("Type") ?? 0); }

    /// <summary>
    /// True when the share has no limit of connections.
    /// </summary>
    public bool? GetAllowMaximum() { return this.GetNullableBool("AllowMaximum"); }

    public uint? GetMaximumAllowed() { return this.GetNullableUInt32("MaximumAllowed"); }

    /// <summary>
    /// The security descriptor of the share, or null when the machine gives none.
    /// </summary>
    public ManagedObjectHolder GetShareSecurity() { return this.GetDescriptor("Win32_LogicalShareSecuritySetting"); }

    /// <summary>
    /// The security descriptor of the shared folder, or null when the machine gives none.
    /// </summary>
    public ManagedObjectHolder GetFolderSecurity() { return this.GetDescriptor("Win32_LogicalFileSecuritySetting"); }

    public void SetFolderSecurity(ManagedObjectHolder holder)
    {
        foreach (ManagementObject setting in this.WmiObject.GetRelated("Win32_LogicalFileSecuritySetting"))
        {
            ManagementBaseObject inParams = setting.GetMethodParameters("SetSecurityDescriptor");
            inParams["Descriptor"] = holder.GetManagementObject();
            Check(setting.InvokeMethod("SetSecurityDescriptor", inParams, null));
        }
    }

    /// <summary>
    /// Changes the limit (uint.MaxValue for none) and description; the access list only when a
    /// descriptor is given.
    /// </summary>
    public void SetShareInfo(uint maximum, string description, ManagedObjectHolder holder)
    {
        ManagementBaseObject inParams = this.WmiObject.GetMethodParameters("SetShareInfo");
        inParams["MaximumAllowed"] = maximum;
        inParams["Description"] = description;
        if (holder != null)
        {
            inParams["Access"] = holder.GetManagementObject();
        }
        Check(this.WmiObject.InvokeMethod("SetShareInfo", inParams, null));
    }

    private ManagedObjectHolder GetDescriptor(string settingClass)
    {
        foreach (ManagementObject setting in this.WmiObject.GetRelated(settingClass))
        {
            ManagementBaseObject outParams = setting.InvokeMethod("GetSecurityDescriptor", null, null);
            if ((uint)outParams[StringTable.dia(-934067596)] == 0u)
            {
                return new ManagedObjectHolder((ManagementBaseObject)outParams["Descriptor"]);
            }
        }
        return null;
    }

    internal static void Check(ManagementBaseObject outParams)
    {
        uint result = (uint)outParams[StringTable.dia(-934067596)];
        if (result != 0u)
        {
            throw new WmiException(result);
        }
    }
}

/// <summary>
/// Share types, numbered as the machine reports them; the administrative kinds have the high bit.
/// </summary>
internal enum DeviceClass : uint
{
    DiskDrive = 0,
    PrintQueue = 1,
    Device = 2,
    IPC = 3,
    DiskDriveAdmin = 0x80000000,
    PrintQueueAdmin = 0x80000001,
    DeviceAdmin = 0x80000002,
    IPCAdmin = 0x80000003
}

/// <summary>
/// The machine's shares; Create creates one, LoadItems reloads the list.
/// </summary>
internal sealed class ShareRepository : RepositoryBase<DeviceRecord>
{
    private readonly AccountDirectory directory;

    public ShareRepository(ManagementScope scope, AccountDirectory directory) : base(scope, "Win32_Share", o => new DeviceRecord(o))
    {
        this.directory = directory;
    }

    public DeviceRecord[] GetItems() { return this.Items(); }

    public void LoadItems() { this.Load(); }

    public void Create(string path, string name, DeviceClass type, uint maximum, string description, ManagedObjectHolder holder)
    {
        ManagementClass shares = new ManagementClass(this.Scope, this.ClassPath, null);
        ManagementBaseObject inParams = shares.GetMethodParameters("Create");
        inParams["Path"] = path;
        inParams["Name"] = name;
        inParams["Type"] = (uint)type;
        inParams["MaximumAllowed"] = maximum;
        inParams["Description"] = description;
        inParams["Access"] = holder.GetManagementObject();
        DeviceRecord.Check(shares.InvokeMethod("Create", inParams, null));
    }

    /// <summary>
    /// Shares a folder without limit, giving each of the accounts read access; accounts the machine
    /// does not know are left out.
    /// </summary>
    public void AddShare(string name, string path, DirectoryEntryWrapper[] accounts)
    {
        List<ManagementObject> aces = new List<ManagementObject>();
        foreach (DirectoryEntryWrapper wrapper in accounts)
        {
            string key = string.IsNullOrEmpty(wrapper.GetDomain()) ? wrapper.GetName() : wrapper.GetDomain() + StringTable.dia(-934055384) + wrapper.GetName();
            AccountInfo account = this.directory.FindAccount(key);
            if (account == null)
            {
                continue;
            }
            ManagementObject trustee = new ManagementClass(StringTable.dia(-934063299)).CreateInstance();
            trustee[StringTable.dia(-934063287)] = account.Domain;
            trustee[StringTable.dia(-934063270)] = account.Name;
            trustee[StringTable.dia(-934063263)] = account.Sid;
            trustee[StringTable.dia(-934063241)] = (uint)account.Sid.Length;
            trustee[StringTable.dia(-934063225)] = account.SidString;
            ManagementObject ace = new ManagementClass(StringTable.dia(-934063209)).CreateInstance();
            ace[StringTable.dia(-934063193)] = AccessRule.AccessMask.GENERIC_READ;
            ace[StringTable.dia(-934063180)] = AccessRule.AceAccessType.AccessAllowed;
            ace[StringTable.dia(-934063162)] = trustee;
            ace[StringTable.dia(-934063160)] = 0;
            aces.Add(ace);
        }
        ManagementObject descriptor = new ManagementClass(StringTable.dia(-934063141)).CreateInstance();
        descriptor[StringTable.dia(-934063564)] = aces.ToArray();
        this.Create(path, name, DeviceClass.DiskDrive, uint.MaxValue, string.Empty, new ManagedObjectHolder(descriptor));
    }
}
