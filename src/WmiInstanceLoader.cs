using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;

internal sealed class WmiInstanceLoader : RepositoryBase<WmiInstance>
{
	private List<WmiInstance> instances;

	public WmiInstanceLoader(ManagementScope scope)
	{
		this.Scope = scope;
		this.ClassPath = new ManagementPath(StringTable.Get(-934065682));
	}

	public WmiInstance[] GetAllInstances()
	{
		if (this.instances == null)
		{
			this.LoadInstances();
		}
		// ToArray returns a new array each call, so callers cannot change the cached list.
		return this.instances.ToArray();
	}

	public void LoadInstances()
	{
		// The list is replaced before querying, so a failing query leaves it empty or partial, and
		// GetAllInstances will not retry.
		this.instances = new List<WmiInstance>();
		ManagementClass managementClass = new ManagementClass(this.Scope, this.ClassPath, null);
		ManagementObjectCollection collection = managementClass.GetInstances();
		foreach (ManagementObject managementObject in collection)
		{
			WmiInstance item = new WmiInstance(managementObject);
			this.instances.Add(item);
		}
	}
}
