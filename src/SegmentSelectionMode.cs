/// <summary>
/// Two selection modes: RoundRobin, which is the default value, and Random.
/// </summary>
public enum SegmentSelectionMode
{
	RoundRobin,
	Random
}
