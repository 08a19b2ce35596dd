/*
 * Reads every WMI instance of one class from the given scope, wraps each in a TrackInfo and caches
 * the list. GetItems loads lazily on first use, and later calls return a fresh array copy of the
 * cache; calling LoadItems directly reloads it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;

internal sealed class WmiItemCache : RepositoryBase<TrackInfo>
{
    private List<TrackInfo> items;

	public WmiItemCache(ManagementScope scope)
	{
		Scope = scope;
        this.ClassPath = new ManagementPath(StringTable.dia(-934069490));
	}
    public TrackInfo[] GetItems()
    {
        // Null means nothing has been loaded yet. An empty result is still a list, so it stays
        // cached and is not queried again.
        if (items == null)
        {
            LoadItems();
        }
        TrackInfo[] result;
        result = items.ToArray();
        return result;
    }
    public void LoadItems()
    {
        List<TrackInfo> list = new List<TrackInfo>();
        using (ManagementClass managementClass = new ManagementClass(Scope, ClassPath, null))
        using (ManagementObjectCollection instances = managementClass.GetInstances())
        {
            foreach (ManagementObject current in instances)
            {
                TrackInfo item;
                item = new TrackInfo(current);
                list.Add(item);
            }
        }
        // The cache is assigned only after enumeration finishes, so an exception while reading
        // instances leaves the previous list in place.
        items = list;
    }
    public TrackInfo FindByAddress(string address)
    {
        TrackInfo[] array = GetItems();
        for (int i = 0; i < array.Length; i++)
        {
            TrackInfo item = array[i];
            // Only the first reported address is compared, using an exact string match. The first
            // matching item in load order is returned.
            if (item.GetConfiguration().GetIPAddresses() != null && item.GetConfiguration().GetIPAddresses()[0] == address)
            {
                return item;
            }
        }
        return null;
    }
}
