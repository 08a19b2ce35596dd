/*
 * Wraps one WMI ManagementBaseObject, returning it unchanged or turning one of its array
 * properties into an AclSource.
 */
using System.Management;

internal sealed class ManagedObjectHolder
{
	private ManagementBaseObject managementObject;

	public ManagedObjectHolder(ManagementBaseObject wmiobj)
	{
		this.managementObject = wmiobj;
	}

	public ManagementBaseObject GetManagementObject()
	{
		return this.managementObject;
	}

	public AclSource GetObjectBatch()
	{
		// The cast throws unless the property holds a ManagementBaseObject array, and each call
		// builds a new AclSource.
		return new AclSource((ManagementBaseObject[])this.managementObject[StringTable.dia(-934063564)]);
	}
}
