using System.Management;

/// <summary>
/// One logical disk of the machine.
/// </summary>
internal sealed class TextPart : WmiObjectBase
{
    public TextPart(ManagementObject managementObject) : base(managementObject)
    {
    }

    public string GetName() { return this.GetString("Name"); }

    /// <summary>
    /// The network path of a mapped drive.
    /// </summary>
    public string GetProviderName() { return this.GetString("ProviderName"); }

    public string GetVolumeName() { return this.GetString("VolumeName"); }

    public ItemKind GetDriveType()
    {
        uint? driveType = this.GetNullableUInt32("DriveType");
        return driveType.HasValue && driveType.Value <= (uint)ItemKind.RamDisk ? (ItemKind)driveType.Value : ItemKind.Unknown;
    }

    /// <summary>
    /// Media types 1 to 10 and above 12 are floppy formats; 11 is removable media and 12 a fixed
    /// disk.
    /// </summary>
    public ItemMode GetMediaType()
    {
        uint? mediaType = this.GetNullableUInt32("MediaType");
        if (!mediaType.HasValue || mediaType.Value == 0)
        {
            return ItemMode.Unknown;
        }
        if (mediaType.Value == 11)
        {
            return ItemMode.Removable;
        }
        return mediaType.Value == 12 ? ItemMode.Fixed : ItemMode.Floppy;
    }

    /// <summary>
    /// Size in bytes.
    /// </summary>
    public ulong? GetSize() { return this.GetNullableUInt64("Size"); }

    /// <summary>
    /// Free space in bytes.
    /// </summary>
    public ulong? GetFreeSpace() { return this.GetNullableUInt64("FreeSpace"); }
}

/// <summary>
/// Drive types, numbered as the machine reports them.
/// </summary>
internal enum ItemKind
{
    Unknown = 0,
    NoRootDirectory = 1,
    Removable = 2,
    LocalDisk = 3,
    Network = 4,
    CompactDisc = 5,
    RamDisk = 6
}

internal enum ItemMode
{
    Unknown,
    Floppy,
    Removable,
    Fixed
}
