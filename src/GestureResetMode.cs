/// <summary>
/// The way a gesture should be reset.
/// </summary>
public enum GestureResetMode
{
	/// <summary>
	/// Uses the gesture's own reset behaviour.
	/// </summary>
	Default,

	/// <summary>
	/// Resets the gesture on the next touch events frame, making it ready for a brand new recognition. NOTE: This only works with continuous
	/// gestures, because discrete gestures are immediately reset once recognized.
	/// </summary>
	NextFrame,
	
	/// <summary>
	/// Resets the gesture at the end of this touch sequence, making it available for a new sequence.
	/// This is what gestures do by default.
	/// </summary>
	EndOfTouchSequence
}
