/// <summary>
/// Three loop modes, with Stop as the zero default value.
/// </summary>
public enum Ferr2D_LoopMode
{
	Stop,
	Loop,
	Next
}
