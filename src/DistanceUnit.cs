/// <summary>
/// Pixels, Inches or Centimeters.
/// </summary>
public enum DistanceUnit
{
	/// <summary>
	/// Units for gesture distances.
	/// </summary>
	Pixels,
	
	Inches,

	Centimeters
}
