using System.Collections.Generic;
using System.Globalization;
using System.Management;

/// <summary>
/// The operating system of the machine, and the rights of the session reading it.
/// </summary>
internal sealed class WmiItem : WmiObjectBase
{
    /// <summary>
    /// Settings of the session; kept apart from the instance, since every reload wraps a new one.
    /// </summary>
    private static readonly Dictionary<SettingKey, bool> settings = new Dictionary<SettingKey, bool>();

    public WmiItem(ManagementObject managementObject) : base(managementObject)
    {
    }

    /// <summary>
    /// The description of the machine, the name the properties dialog edits.
    /// </summary>
    public string GetDescription() { return this.GetString("Description"); }

    public void SetDescription(string name) { this.SetString("Description", name); }

    public string GetCaption() { return this.GetString("Caption"); }

    public string GetCsdVersion() { return this.GetString("CSDVersion"); }

    public string GetArchitecture() { return this.GetString("OSArchitecture"); }

    /// <summary>
    /// The system language, or null when the machine reports none the framework knows.
    /// </summary>
    public CultureInfo GetLanguage()
    {
        uint? language = this.GetNullableUInt32("OSLanguage");
        try
        {
            return language.HasValue ? new CultureInfo((int)language.Value) : null;
        }
        catch (CultureNotFoundException)
        {
            return null;
        }
    }

    public ushort? GetServicePackMajorVersion() { return this.GetNullableUInt16("ServicePackMajorVersion"); }

    public string GetVersion() { return this.GetString("Version"); }

    public string GetBuildNumber() { return this.GetString("BuildNumber"); }

    public uint? GetNumberOfUsers() { return this.GetNullableUInt32("NumberOfUsers"); }

    public string GetProductName() { return System.Windows.Forms.Application.ProductName; }

    public void SetSetting(SettingKey key, bool value)
    {
        lock (settings)
        {
            settings[key] = value;
        }
    }

    /// <summary>
    /// A session connected to log only has ReadOnly and nothing else; any other session has every
    /// level but ReadOnly.
    /// </summary>
    public bool HasAccess(AccessControl.AccessLevel level)
    {
        bool logOnly;
        lock (settings)
        {
            settings.TryGetValue(SettingKey.LogOnly, out logOnly);
        }
        return (level == AccessControl.AccessLevel.ReadOnly) == logOnly;
    }
}

internal enum SettingKey
{
    LogOnly,
    Reconnect
}

internal static class AccessControl
{
    internal enum AccessLevel
    {
        ReadOnly,
        ChangeProcess,
        UpdateSystemLog
    }
}
