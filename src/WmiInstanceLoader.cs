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
		// The list is replaced only after the query, so a failing query keeps the list it had, and
		// GetAllInstances retries while there is none.
		List<WmiInstance> list = new List<WmiInstance>();
		using (ManagementClass managementClass = new ManagementClass(this.Scope, this.ClassPath, null))
		using (ManagementObjectCollection collection = managementClass.GetInstances())
		{
			foreach (ManagementObject managementObject in collection)
			{
				WmiInstance item = new WmiInstance(managementObject);
				list.Add(item);
			}
		}
		this.instances = list;
	}
}
