using System.Collections.Generic;
using System.Management;

/// <summary>
/// Holds the instances of one management class in the given scope, loaded on first request and kept
/// until LoadInstances runs again.
/// </summary>
internal sealed class InstanceRepository : RepositoryBase<ManagedInstance>
{
	public InstanceRepository(ManagementScope scope)
	{
		this.Scope = scope;
		this.ClassPath = new ManagementPath(StringTable.dia(-934067926));
	}

	public ManagedInstance[] GetAllInstances()
	{
		if (this.instances == null)
		{
			this.LoadInstances();
		}
		return this.instances.ToArray();
	}

	public ManagedInstance GetFirstInstance()
	{
		// Throws when the class has no instances, since the array is then empty.
		return this.GetAllInstances()[0];
	}

	/// <summary>
	/// Replaces the cached list, so callers of GetAllInstances see fresh data only after this is
	/// called; a load that fails keeps the list it had.
	/// </summary>
	public void LoadInstances()
	{
		List<ManagedInstance> list = new List<ManagedInstance>();
		using (ManagementClass managementClass = new ManagementClass(this.Scope, this.ClassPath, null))
		using (ManagementObjectCollection collection = managementClass.GetInstances())
		{
			foreach (ManagementObject managementObject in collection)
			{
				ManagedInstance item = new ManagedInstance(managementObject);
				list.Add(item);
			}
		}
		this.instances = list;
	}

	private List<ManagedInstance> instances;
}
