using UnityEngine;

/// <summary>
/// Prop state.
/// </summary>
public enum PropState
{
	/// <summary>
	/// State a prop is shown in.
	/// </summary>
	Bottle,
	Stone
}
