using System.Collections.Generic;
using System.Management;

/// <summary>
/// A video controller: its name and its memory in bytes.
/// </summary>
internal sealed class VideoController : WmiObjectBase
{
    public VideoController(ManagementObject managementObject) : base(managementObject)
    {
    }

    public string GetName() { return this.GetString("Name"); }

    public uint? GetAdapterRam() { return this.GetNullableUInt32("AdapterRAM"); }
}

/// <summary>
/// The product record: vendor and name.
/// </summary>
internal sealed class ProductInfo : WmiObjectBase
{
    public ProductInfo(ManagementObject managementObject) : base(managementObject)
    {
    }

    public string GetVendor() { return this.GetString("Vendor") ?? string.Empty; }

    public string GetName() { return this.GetString("Name") ?? string.Empty; }
}

internal sealed class SoundDevice : WmiObjectBase
{
    public SoundDevice(ManagementObject managementObject) : base(managementObject)
    {
    }

    public string GetName() { return this.GetString("Name"); }
}

/// <summary>
/// A processor.
/// </summary>
internal sealed class WmiInstance : WmiObjectBase
{
    public WmiInstance(ManagementObject managementObject) : base(managementObject)
    {
    }

    public string GetName() { return this.GetString("Name"); }
}

/// <summary>
/// A disk drive with its partitions.
/// </summary>
internal sealed class ReleaseInfo : WmiObjectBase
{
    private List<TagGroup> partitions;

    public ReleaseInfo(ManagementObject managementObject) : base(managementObject)
    {
    }

    /// <summary>
    /// The partitions related to the drive, read once.
    /// </summary>
    public TagGroup[] GetPartitions()
    {
        if (this.partitions == null)
        {
            this.partitions = new List<TagGroup>();
            foreach (ManagementObject partition in this.WmiObject.GetRelated("Win32_DiskPartition"))
            {
                this.partitions.Add(new TagGroup(partition));
            }
        }
        return this.partitions.ToArray();
    }

    public string GetModel() { return this.GetString("Model"); }

    public string GetMediaType() { return this.GetString("MediaType"); }

    /// <summary>
    /// Size in bytes.
    /// </summary>
    public ulong? GetSize() { return this.GetNullableUInt64("Size"); }
}

/// <summary>
/// A network adapter; GetConfiguration is its configuration.
/// </summary>
internal sealed class TrackInfo : WmiObjectBase
{
    private AdapterConfiguration configuration;

    public TrackInfo(ManagementObject managementObject) : base(managementObject)
    {
    }

    /// <summary>
    /// The configuration related to the adapter, read once; an adapter without one gets a
    /// configuration whose values are all null.
    /// </summary>
    public AdapterConfiguration GetConfiguration()
    {
        if (this.configuration == null)
        {
            ManagementObject related = null;
            foreach (ManagementObject managementObject in this.WmiObject.GetRelated("Win32_NetworkAdapterConfiguration"))
            {
                related = managementObject;
                break;
            }
            this.configuration = new AdapterConfiguration(related);
        }
        return this.configuration;
    }

    public string GetName() { return this.GetString("Name"); }

    /// <summary>
    /// The MAC address; null for adapters without one.
    /// </summary>
    public string GetMacAddress() { return this.GetString("MACAddress"); }
}

internal sealed class AdapterConfiguration : WmiObjectBase
{
    public AdapterConfiguration(ManagementObject managementObject) : base(managementObject)
    {
    }

    public string[] GetIPAddresses() { return this.GetStringArray("IPAddress"); }

    public string[] GetIPSubnets() { return this.GetStringArray("IPSubnet"); }

    public string[] GetDefaultIPGateways() { return this.GetStringArray("DefaultIPGateway"); }

    public string[] GetDnsServers() { return this.GetStringArray("DNSServerSearchOrder"); }

    public bool? GetIPEnabled() { return this.GetNullableBool("IPEnabled"); }

    public bool? GetDhcpEnabled() { return this.GetNullableBool("DHCPEnabled"); }

    public string GetDnsDomain() { return this.GetString("DNSDomain"); }

    public string GetDnsHostName() { return this.GetString("DNSHostName"); }
}
