/// <summary>
/// All fingers belonging to a continous gesture use this enum to indicate the phase of their life.
/// </summary>
public enum FingerMotionPhase
{
	/// <summary>
	/// No motion phase yet.
	/// </summary>
	None,
	
	Started,
	
	Updated,
	
	Ended
}
