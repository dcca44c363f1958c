/// <summary>
/// Four edge directions numbered 0 to 3, with None set apart at 100.
/// </summary>
public enum Ferr2DT_TerrainDirection
{
	Top, Left, Right, Bottom, None = 100
}
