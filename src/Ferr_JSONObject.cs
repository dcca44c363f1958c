using UnityEngine;

/// <summary>
/// JSON 오브젝트. 데이터를 담을 때 사용됨.
/// </summary>
public class Ferr_JSONObject
{
	/// <summary>
	/// 이름
	/// </summary>
	public string name;
	
	/// <summary>
	/// 값
	/// </summary>
	public Ferr_JSONValue val;
	//------------------------------------------------------------------------------------------//
	
	/// <summary>
	/// 생성자
	/// </summary>
	/// <param name="aText">텍스트</param>
	public Ferr_JSONObject(string aText)
	{
		// Parsing happens here, so this constructor throws on text that is not a single name:value
		// pair.
		FromString( aText );
	}
	
	/// <summary>
	/// 생성자
	/// </summary>
	/// <param name="aName">이름</param>
	/// <param name="aVal">값</param>
	public Ferr_JSONObject(string aName, Ferr_JSONValue aVal)
	{
		name = aName;
		val = aVal;
	}
	//------------------------------------------------------------------------------------------//
	
	/// <summary>
	/// 문자열을 파싱하여 의미있는 데이터로 변환
	/// </summary>
	/// <param name="aText">문자열</param>
	public void FromString(string aText)
	{
		aText = aText.Trim();
		
		// Splitting only outside quotes and nesting keeps inner colons intact, e.g. "a":{"b":1}
		// gives two parts. Any other part count throws.
		string[] Pair = Ferr_JSON._Split( aText, ':', true );
		if( Pair.Length != 2 )
			throw new System.Exception( "Bad JSON Object: " + aText );
		
		// Every double quote is removed from the name, not only the surrounding pair.
		name = Pair[0].Trim().Replace( "\"", string.Empty);
		
		val = new Ferr_JSONValue();
		val.FromString( Pair[1] );
	}
	
	/// <summary>
	/// 문자열로 변환하여 반환
	/// </summary>
	/// <returns>변환 된 문자열</returns>
	public override string ToString()
	{
		// A null value is written as the literal null.
		return "\"" + name + 
			"\":" + 
			((val == null) ? "null" : val.ToString());
	}
	//------------------------------------------------------------------------------------------//
}
