/// <summary>
/// One released version of the game: its version text (e.g. "1.1") and its place in the
/// release history (0 for the first).
/// </summary>
public class TrackedBundleVersionInfo
{
	public readonly string version;
	public readonly int index;

	public TrackedBundleVersionInfo(string version, int index)
	{
		this.version = version;
		this.index = index;
	}
}
