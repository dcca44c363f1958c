using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

/// <summary>
/// JSON 데이터 관리 클래스
/// </summary>
public static class Ferr_JSON
{
	/// <summary>
	/// 파싱 실패 여부
	/// </summary>
	public static bool failed;
	
	/// <summary>
	/// 에러
	/// </summary>
	public static Exception error = null;
	//------------------------------------------------------------------------------------------//

	/// <summary>
	/// 데이터 문자열 파싱
	/// </summary>
	/// <param name="aText">문자열</param>
	/// <returns>Ferr_JSONValue</returns>
	public static Ferr_JSONValue Parse(string aText)
	{
		Ferr_JSONValue ret = null;
		// These flags are static, so they describe only the most recent Parse call.
		failed = false;
		error = null;

		try
		{
			ret = new Ferr_JSONValue();
			ret.FromString( aText );
		}
		catch (Exception e)
		{
			error = e;
			failed = true;
		}
		
		// On failure the partly filled value is still returned, not null, so callers must check
		// failed.
		return ret;
	}
	//------------------------------------------------------------------------------------------//
	
	/// <summary>
	/// 쉬운 파싱. 모든 오브젝트를 문자열로 변경.
	/// </summary>
	/// <param name="obj">대상 오브젝트</param>
	/// <returns>변형 된 Ferr_JSONValue</returns>
	public static Ferr_JSONValue MakeShallow(object obj)
	{
		// Only public instance fields are read. Properties and non-public fields are ignored.
		Type t = obj.GetType();
		FieldInfo[] fis = t.GetFields( BindingFlags.Public | BindingFlags.Instance );
		
		Ferr_JSONValue ret = new Ferr_JSONValue();
		
		for(int i = 0; i < fis.Length; i++)
		{
			object o = fis[i].GetValue( obj );
			// All numeric types are stored as float, so large long or double values lose
			// precision. Other types use ToString, and a field holding null throws there.
			if( o is float || o is int || o is double || o is long )
				ret[fis[i].Name] = System.Convert.ToSingle(o);
			else if( o is string )
				ret[fis[i].Name] = (string) o;
			else if( o is bool )
				ret[fis[i].Name] = (bool) o;
			else
				ret[fis[i].Name] = o.ToString();
		}
		
		return ret;
	}
	//------------------------------------------------------------------------------------------//
	
	/// <summary>
	/// 특정 문자열 단위로 문자열 분할
	/// </summary>
	/// <param name="aText">문자열</param>
	/// <param name="aDelimeter">분할 단위 문자</param>
	/// <param name="aOuterOnly">바깥쪽만 분할</param>
	/// <returns>분할된 문자열 배열</returns>
	public static string[] _Split(string aText, char aDelimeter, bool aOuterOnly = false)
	{
		List<string> retList = new List<string>();
		string temp = string.Empty;
		
		bool inCStr = false;
		int depth = 0;
		for(int i = 0; i < aText.Length; i++)
		{
			// A quote toggles string state. Brackets below are counted only outside quotes.
			if( aText[i] == '\"' ) inCStr = !inCStr;
			if( !inCStr && (aText[i] == '{' || aText[i] == '[') ) depth++;
			if( !inCStr && (aText[i] == '}' || aText[i] == ']') ) depth--;
			// With aOuterOnly a delimiter splits only at depth 0 or below. Delimiters inside
			// quotes never split, e.g. a,[b,c] on ',' gives "a" and "[b,c]".
			if( (!aOuterOnly || depth <= 0) && !inCStr && aText[i] == aDelimeter )
			{
				retList.Add( temp );
				temp = string.Empty;
			}
			else
				temp += aText[i];
		}
		
		// A trailing empty piece is dropped, so "a," gives one item while ",a" gives two. Empty
		// input gives an empty array.
		if( temp != string.Empty ) retList.Add( temp );
		
		return retList.ToArray();
	}
	//------------------------------------------------------------------------------------------//
}
