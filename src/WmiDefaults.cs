/// <summary>
/// Holds no state and declares only an empty public parameterless constructor.
/// </summary>
internal sealed class WmiDefaults
{
	public WmiDefaults()
	{
	}
}
