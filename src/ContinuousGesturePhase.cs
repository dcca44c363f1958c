/// <summary>
/// Used by continuous gestures to indicate their phase of execution.
/// </summary>
public enum ContinuousGesturePhase
{
	/// <summary>
	/// No phase yet.
	/// </summary>
	None,
	
	Started,
	
	Updated,
	
	Ended
}
