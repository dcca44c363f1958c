/// <summary>
/// Indicates whether a finger has entered or exited.
/// </summary>
public enum FingerHoverPhase
{
	/// <summary>
	/// No hover change.
	/// </summary>
	None,
	
	Enter,
	
	Exit
}
