/// <summary>
/// Screen side an item is pinned to.
/// </summary>
public enum FixedBorder
{
	Left,
	Right,
	Top,
	Bottom
}
