/// <summary>
/// Adds no members of its own to ManagementBase and declares only an empty public constructor.
/// </summary>
internal sealed class DefaultInstanceRepository : ManagementBase
{
	public DefaultInstanceRepository()
	{
	}
}
