/*
 * Reads every instance at a WMI path in the given ManagementScope into WmiItem wrappers and caches
 * them. The first call to GetItems runs the query, and later calls copy the cached list instead of
 * querying again.
 */
using System.Collections.Generic;
using System.Management;

internal sealed class WmiItemLoader : RepositoryBase<WmiItem>
{
	/// <summary>
	/// Null until LoadItems first completes, and GetItems uses that null to decide whether to
	/// query.
	/// </summary>
	private List<WmiItem> items;

	public WmiItemLoader(ManagementScope scope)
	{
		Scope = scope;
		ClassPath = new ManagementPath(StringTable.dia(-934071116));
	}

	public WmiItem[] GetItems()
	{
		if (items != null)
		{
			// ToArray copies, so changing the returned array leaves the cache as it is.
			return items.ToArray();
		}
		LoadItems();
		return items.ToArray();
	}

	public void LoadItems()
	{
		// Calling this again queries the machine again and replaces the cache once the query is done.
		List<WmiItem> list = new List<WmiItem>();
		ManagementScope scope = Scope;
		using (ManagementClass managementClass = new ManagementClass(scope, ClassPath, null))
		using (ManagementObjectCollection managementObjectCollection = managementClass.GetInstances())
		{
			foreach (ManagementObject item in managementObjectCollection)
			{
				WmiItem item2 = new WmiItem(item);
				list.Add(item2);
			}
		}
		// If GetInstances or the enumeration throws, this is skipped and the previous cache, or
		// null, remains.
		items = list;
	}

	public WmiItem GetFirstItem()
	{
		// Returns null when the query found no instances.
		if (GetItems() != null && GetItems().Length > 0)
		{
			return GetItems()[0];
		}
		return null;
	}
}
