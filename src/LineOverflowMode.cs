using UnityEngine;

/// <summary>
/// How a line that runs past its length is drawn.
/// </summary>
public enum LineOverflowMode
{
	/// <summary>
	/// Line overflow is shrunk into an arc.
	/// </summary>
	Round,

	/// <summary>
	/// Line overflow is shrunk into a smaller line.
	/// </summary>
	Shrink,

	/// <summary>
	/// Line overflow is extended as far as possible.
	/// </summary>
	Extend
}
