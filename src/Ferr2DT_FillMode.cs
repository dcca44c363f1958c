/// <summary>
/// How a terrain mesh is filled.
/// </summary>
public enum Ferr2DT_FillMode
{
	/// <summary>
	/// Generates a closed terrain mesh, with the end and start filled.
	/// </summary>
	Closed,
	/// <summary>
	/// Generates a mesh with an open end and start and closes when the skirt
	/// depth reaches the lowest point of the terrain.
	/// </summary>
	Skirt,
	/// <summary>
	/// Disables fill mode.
	/// </summary>
	None,
	/// <summary>
	/// Generates a closed mesh, but inverts the polygon order. This allows
	/// you to use it to make a terrain to create a hole in another mesh
	/// using the stencil buffer.
	/// </summary>
	InvertedClosed,
	/// <summary>
	/// Generates a mesh that is only filled without the top part.
	/// </summary>
	FillOnlyClosed,
	/// <summary>
	/// Generates a mesh that is only filled with open ends, closes the
	/// mesh at the skirt depth.
	/// </summary>
	FillOnlySkirt,
}
