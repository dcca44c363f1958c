/// <summary>
/// There are two methods for twisting:
/// 
/// 1. in Standard method, you specify the minumum number of fingers to start the gesture, and then
///    every other finger added to the gesture counts too.
///    
/// 2. in Pivot method, you specify a minimum of 2 fingers. The other fingers are counted as long
///    as they don't move much relative to the others. The rationale is that usually in such situations
///    there's one finger that acts like a pivot, while the others rotate around it.
/// </summary>
public enum TwistMethod
{
	/// <summary>
	/// How fingers are counted for a twist.
	/// </summary>
	Standard,
	
	Pivot
}
