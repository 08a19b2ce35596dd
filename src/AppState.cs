using System;
using System.IO;
using System.Management;
using RemoteMaster;

/// <summary>
/// The connection to one machine and a repository for each kind of object the program shows.
/// </summary>
internal sealed class AppState
{
    private readonly Metadata metadata;
    private readonly AccountDirectory directory;
    private readonly AuditLog auditLog = new AuditLog();
    private readonly CacheCommands commands = new CacheCommands();
    private ManagementScope scope;
    private string machineName;
    private string accountName;
    private bool reconnected;

    private InstanceRepository computers;
    private WmiItemLoader systems;
    private ScanResult processes;
    private WmiInstanceLoader processors;
    private VideoRepository video;
    private ProductRepository products;
    private SoundRepository sound;
    private DiskDriveRepository diskDrives;
    private LogicalDiskRepository logicalDisks;
    private DefaultInstanceRepository defaults;
    private WmiItemCache adapters;
    private ShareRepository shares;
    private EventLogRepository eventLogs;
    private RepositoryBase<AdapterInfo> services;

    /// <summary>
    /// The licence read at start, or null when the program runs unlicensed.
    /// </summary>
    public AppState(Metadata metadata)
    {
        this.metadata = metadata;
        this.directory = new AccountDirectory(this);
    }

    /// <summary>
    /// The program's folder in the user's data.
    /// </summary>
    internal static string DataFolder
    {
        get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), System.Windows.Forms.Application.ProductName); }
    }

    /// <summary>
    /// Takes a connected scope and starts every repository on it; a session that only logs gets
    /// read-only rights.
    /// </summary>
    internal void Open(ManagementScope connected, string host, string account, bool logOnly)
    {
        this.reconnected = this.scope != null;
        this.scope = connected;
        this.machineName = host;
        this.accountName = account;
        this.computers = new InstanceRepository(connected);
        this.systems = new WmiItemLoader(connected);
        this.processes = new ScanResult(connected);
        this.processors = new WmiInstanceLoader(connected);
        this.video = new VideoRepository(connected);
        this.products = new ProductRepository(connected);
        this.sound = new SoundRepository(connected);
        this.diskDrives = new DiskDriveRepository(connected);
        this.logicalDisks = new LogicalDiskRepository(connected);
        this.defaults = new DefaultInstanceRepository();
        this.adapters = new WmiItemCache(connected);
        this.shares = new ShareRepository(connected, this.directory);
        this.eventLogs = new EventLogRepository(connected);
        this.services = new RepositoryBase<AdapterInfo>(connected, "Win32_Service", o => new AdapterInfo(o));
        this.systems.GetFirstItem().SetSetting(SettingKey.LogOnly, logOnly);
    }

    public AccountDirectory GetDirectory() { return this.directory; }

    /// <summary>
    /// True once connected.
    /// </summary>
    public bool IsConnected() { return this.scope != null; }

    /// <summary>
    /// The path of the connection, as the status bar shows it.
    /// </summary>
    public string GetPath() { return this.scope.Path.ToString(); }

    public string GetMachineName() { return this.machineName; }

    /// <summary>
    /// The account connected with, or null for the current user.
    /// </summary>
    public string GetAccountName() { return this.accountName; }

    /// <summary>
    /// True when a connection replaced an earlier one that the main window still shows.
    /// </summary>
    public bool IsReconnected() { return this.reconnected; }

    public void SetReconnected(bool value) { this.reconnected = value; }

    public bool IsProfessional() { return this.metadata != null; }

    public AuditLog GetAuditLog() { return this.auditLog; }

    public CacheCommands GetCommands() { return this.commands; }

    public InstanceRepository GetComputers() { return this.computers; }

    public WmiItemLoader GetOperatingSystems() { return this.systems; }

    public ScanResult GetProcesses() { return this.processes; }

    public WmiInstanceLoader GetProcessors() { return this.processors; }

    public VideoRepository GetVideoControllers() { return this.video; }

    public ProductRepository GetProducts() { return this.products; }

    public SoundRepository GetSoundDevices() { return this.sound; }

    public DiskDriveRepository GetDiskDrives() { return this.diskDrives; }

    public LogicalDiskRepository GetLogicalDisks() { return this.logicalDisks; }

    public ManagementBase GetDefaults() { return this.defaults; }

    public WmiItemCache GetNetworkAdapters() { return this.adapters; }

    public ShareRepository GetShares() { return this.shares; }

    public EventLogRepository GetEventLogs() { return this.eventLogs; }

    public RepositoryBase<AdapterInfo> GetServices() { return this.services; }
}

/// <summary>
/// The local log of changes a read-only session tried to make.
/// </summary>
internal sealed class AuditLog
{
    internal static string FilePath
    {
        get { return Path.Combine(AppState.DataFolder, "audit.log"); }
    }

    public void Append(string line)
    {
        Directory.CreateDirectory(AppState.DataFolder);
        File.AppendAllText(FilePath, DateTime.Now.ToString("s") + " " + line + Environment.NewLine);
    }
}
