/// <summary>
/// Continuous gestures can go through these phases as they progress in their recognition. Discrete gestures usually go
/// straight from Ready to Recognized/FailAndRetry.
/// </summary>
public enum GestureRecognitionState
{
	/// <summary>
	/// The gesture has not started yet, or has been reset to be prepared for a new occurrence.
	/// </summary>
	Ready,
	
	Started,

	InProgress,
	
	Failed,
	
	/// <summary>
	/// Ended and Recognized share the value 4, so they compare equal and cannot be told apart.
	/// </summary>
	[System.Obsolete("Use Recognized instead of Ended.")]
	Ended = 4,

	/// <summary>
	/// Recognized means it was found by GestureRecognizer. But it may or may not be then interpreted by GestureInterpreter
	/// as a Recognized gesture. This is because at the interpretation point special conditions are also examined.
	/// </summary>
	Recognized = 4,
	
	/// <summary>
	/// Takes 5, the next value after the shared 4.
	/// </summary>
	FailAndRetry
}
