using System;
using System.Management;
using Microsoft.Win32;

/// <summary>
/// A management method answered with a non-zero return value, or was refused before the call.
/// </summary>
[Serializable]
internal sealed class WmiException : Exception
{
    public WmiException(uint returnValue) : base(string.Format("The method returned {0}.", returnValue))
    {
        this.ReturnValue = returnValue;
    }

    public WmiException(string message) : base(message)
    {
    }

    public uint ReturnValue { get; private set; }
}

/// <summary>
/// Opens registry keys of the machine through its registry provider.
/// </summary>
internal sealed class ScopeAccessor
{
    private readonly ManagementScope scope;

    public ScopeAccessor(ManagementScope scope)
    {
        this.scope = scope;
    }

    /// <summary>
    /// The key at path under the hive, or null where the key is not there.
    /// </summary>
    public RegistryKey OpenKey(RegistryHive hive, string path)
    {
        RegistryKey key = new RegistryKey(new ManagementClass(this.scope, new ManagementPath("StdRegProv"), null), hive, path);
        return key.Exists() ? key : null;
    }
}

/// <summary>
/// The settings ChangeConfiguration sends; a setting left null or empty is not sent.
/// </summary>
internal sealed class ConfigurationSettings
{
    public string bcp;
    public string bcq;
    public ServiceKind? bcs;
    public ServiceState? bct;
    public StartMode? bcu;
    public ConfigMode? bcv;
    public bool? bcw;
    public string bcx;
    public string bcy;
    public string bcz;
    public string[] bda;
    public string[] bdb;
}

internal enum ServiceState
{
    Ignore,
    Normal,
    Severe,
    Critical,
    Unknown
}

[Flags]
internal enum ControlsAcceptedFlags
{
    None = 0,
    Stop = 1,
    PauseContinue = 2,
    Shutdown = 4,
    ParamChange = 8,
    NetBindChange = 16,
    HardwareProfileChange = 32,
    PreShutdown = 256
}

internal enum StartMode
{
    Boot,
    System,
    Automatic,
    Manual,
    Disabled,
    Unknown
}

internal enum ExpectedState
{
    Stopped,
    StartPending,
    StopPending,
    Running,
    ContinuePending,
    PausePending,
    Paused,
    Unknown
}

internal enum ServiceKind
{
    KernelDriver,
    FileSystemDriver,
    Adapter,
    RecognizerDriver,
    OwnProcess,
    ShareProcess,
    InteractiveProcess,
    Unknown
}

internal enum ConfigMode
{
    LocalSystem,
    NetworkService,
    LocalService,
    User
}
