using System.Management;

/// <summary>
/// The computer: its names, domain membership, logged-on user and memory.
/// </summary>
internal sealed class ManagedInstance : WmiObjectBase
{
    public ManagedInstance(ManagementObject managementObject) : base(managementObject)
    {
    }

    public string GetFqdn() { return this.GetString("Name"); }

    /// <summary>
    /// True for a member of a domain, false for a workgroup machine, null when unknown.
    /// </summary>
    public bool? GetIsDomain() { return this.GetNullableBool("PartOfDomain"); }

    /// <summary>
    /// The user logged on to the machine.
    /// </summary>
    public string GetLogin() { return this.GetString("UserName"); }

    public string GetHostName() { return this.GetString("DNSHostName"); }

    /// <summary>
    /// The domain or workgroup the machine belongs to.
    /// </summary>
    public string GetDomain() { return this.GetString("Domain"); }

    /// <summary>
    /// Physical memory in bytes.
    /// </summary>
    public ulong? GetTotalPhysicalMemory() { return this.GetNullableUInt64("TotalPhysicalMemory"); }
}
