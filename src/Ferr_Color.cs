using UnityEngine;

/// <summary>
/// 색상 관련 기능 제공
/// </summary>
public static class Ferr_Color
{
	/// <summary>
	/// 색 철자 코드에서 색을 가져온다.
	/// </summary>
	/// <param name="aHex">색 철자 코드</param>
	/// <returns>가져온 색</returns>
	public static Color FromHex(string aHex)
	{
		// Only an 8-character RRGGBBAA string is read. Any other length gives red rather than an
		// exception, but non-hex digits still make Convert throw.
		if( aHex.Length != 8 )
			return Color.red;
		
		return new Color( 
			System.Convert.ToInt32( string.Empty+aHex[0]+aHex[1], 16 ) / 255f,
			System.Convert.ToInt32( string.Empty+aHex[2]+aHex[3], 16 ) / 255f, 
			System.Convert.ToInt32( string.Empty+aHex[4]+aHex[5], 16 ) / 255f,
			System.Convert.ToInt32( string.Empty+aHex[6]+aHex[7], 16 ) / 255f
		);
	}
	//------------------------------------------------------------------------------------------//
	
	/// <summary>
	/// 색으로부터 색 철자 코드를 가져온다.
	/// </summary>
	/// <param name="aColor">색 철자 코드를 만들 색</param>
	/// <returns>가져온 색 철자 코드</returns>
	public static string ToHex(Color aColor)
	{
		// Channels are truncated, not rounded, and not clamped to 0..1, so an out-of-range channel
		// gives more than two digits and FromHex then returns red.
		return string.Format( "{0:X2}{1:X2}{2:X2}{3:X2}", 
			(int)(aColor.r*255), 
			(int)(aColor.g*255), 
			(int)(aColor.b*255), 
			(int)(aColor.a*255) );
	}
	//------------------------------------------------------------------------------------------//
}
