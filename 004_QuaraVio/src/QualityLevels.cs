/// <summary>
/// The game's quality levels in the order of the engine's quality settings list, so a quality
/// index casts straight to a level (0 FASTEST to 5 FANTASTIC). The names are the ones the quality
/// data files use.
/// </summary>
public enum QualityLevels
{
	FASTEST = 0,
	FAST = 1,
	SIMPLE = 2,
	GOOD = 3,
	BEAUTIFULL = 4,
	FANTASTIC = 5
}
