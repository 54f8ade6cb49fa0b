/*
 * Json.NET option enums cut down to Formatting.None and two null-handling modes.
 */
namespace Newtonsoft.Json
{
	public enum Formatting
	{
		None
	}

	public enum NullValueHandling
	{
		Include,
		Ignore
	}
}
