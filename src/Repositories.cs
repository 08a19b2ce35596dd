using System.Management;

/// <summary>
/// The machine's logical disks.
/// </summary>
internal sealed class LogicalDiskRepository : RepositoryBase<TextPart>
{
    public LogicalDiskRepository(ManagementScope scope) : base(scope, "Win32_LogicalDisk", o => new TextPart(o))
    {
    }

    public TextPart[] GetItems() { return this.Items(); }

    public void LoadItems() { this.Load(); }
}

/// <summary>
/// The machine's video controllers; the summary shows the first.
/// </summary>
internal sealed class VideoRepository : RepositoryBase<VideoController>
{
    public VideoRepository(ManagementScope scope) : base(scope, "Win32_VideoController", o => new VideoController(o))
    {
    }

    public VideoController GetFirstItem() { return this.First(); }

    public void LoadItems() { this.Load(); }
}

/// <summary>
/// The machine's product record (vendor and name).
/// </summary>
internal sealed class ProductRepository : RepositoryBase<ProductInfo>
{
    public ProductRepository(ManagementScope scope) : base(scope, "Win32_ComputerSystemProduct", o => new ProductInfo(o))
    {
    }

    public ProductInfo GetFirstItem() { return this.First(); }

    public void LoadItems() { this.Load(); }
}

/// <summary>
/// The machine's sound devices; the summary shows the first.
/// </summary>
internal sealed class SoundRepository : RepositoryBase<SoundDevice>
{
    public SoundRepository(ManagementScope scope) : base(scope, "Win32_SoundDevice", o => new SoundDevice(o))
    {
    }

    public SoundDevice GetFirstItem() { return this.First(); }

    public void LoadItems() { this.Load(); }
}

/// <summary>
/// The machine's disk drives.
/// </summary>
internal sealed class DiskDriveRepository : RepositoryBase<ReleaseInfo>
{
    public DiskDriveRepository(ManagementScope scope) : base(scope, "Win32_DiskDrive", o => new ReleaseInfo(o))
    {
    }

    public ReleaseInfo[] GetItems() { return this.Items(); }

    public void LoadItems() { this.Load(); }
}

/// <summary>
/// The machine's processes: LoadItems loads them, GetItems gives the last loaded list.
/// </summary>
internal sealed class ScanResult : RepositoryBase<ProcessRecord>
{
    public ScanResult(ManagementScope scope) : base(scope, "Win32_Process", o => new ProcessRecord(o))
    {
    }

    public void LoadItems() { this.Load(); }

    public ProcessRecord[] GetItems() { return this.Items(); }
}

/// <summary>
/// The machine's event logs, each a ComboItem that pages through its records.
/// </summary>
internal sealed class EventLogRepository : RepositoryBase<ComboItem>
{
    public EventLogRepository(ManagementScope scope) : base(scope, "Win32_NTEventlogFile", o => new ComboItem(o))
    {
    }

    public ComboItem[] LoadLogs()
    {
        this.Load();
        return this.Items();
    }

    /// <summary>
    /// The log of that name from the last list, or null.
    /// </summary>
    public ComboItem FindByName(string name)
    {
        foreach (ComboItem item in this.Items())
        {
            if (string.Compare(item.GetLogName(), name, true) == 0)
            {
                return item;
            }
        }
        return null;
    }
}
