using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// JSON value: a string, number, bool, object (named members) or array.
/// </summary>
public class Ferr_JSONValue
{
	/// <summary>
	/// Kind of the value
	/// </summary>
	public Ferr_JSONType type = Ferr_JSONType.Object;

	/// <summary>
	/// string, float, bool, List of Ferr_JSONObject for an object, List of Ferr_JSONValue for an
	/// array; null for JSON's null
	/// </summary>
	public object data = new List<Ferr_JSONObject>();
	//------------------------------------------------------------------------------------------//

	/// <summary>
	/// Member of an object by name; null when there is none. Setting it makes this an object.
	/// </summary>
	public Ferr_JSONValue this[string aName]
	{
		get
		{
			List<Ferr_JSONObject> members = data as List<Ferr_JSONObject>;
			if( members != null )
				foreach( Ferr_JSONObject member in members )
					if( member.name == aName ) return member.val;
			return null;
		}
		set
		{
			if( !(data is List<Ferr_JSONObject>) )
			{
				type = Ferr_JSONType.Object;
				data = new List<Ferr_JSONObject>();
			}
			List<Ferr_JSONObject> members = (List<Ferr_JSONObject>)data;
			foreach( Ferr_JSONObject member in members )
				if( member.name == aName ) { member.val = value; return; }
			members.Add( new Ferr_JSONObject( aName, value ) );
		}
	}

	/// <summary>
	/// Item of an array by index
	/// </summary>
	public Ferr_JSONValue this[int aIndex]
	{
		get { return ((List<Ferr_JSONValue>)data)[aIndex]; }
	}

	public static implicit operator Ferr_JSONValue(float aValue) { return new Ferr_JSONValue { type = Ferr_JSONType.Number, data = aValue }; }
	public static implicit operator Ferr_JSONValue(string aValue) { return new Ferr_JSONValue { type = Ferr_JSONType.String, data = aValue }; }
	public static implicit operator Ferr_JSONValue(bool aValue) { return new Ferr_JSONValue { type = Ferr_JSONType.Bool, data = aValue }; }
	public static implicit operator float(Ferr_JSONValue aValue) { return (float)aValue.data; }
	public static implicit operator string(Ferr_JSONValue aValue) { return (string)aValue.data; }
	public static implicit operator bool(Ferr_JSONValue aValue) { return (bool)aValue.data; }
	//------------------------------------------------------------------------------------------//

	/// <summary>
	/// Parses the text into this value; throws on text that is not JSON.
	/// </summary>
	/// <param name="aText">text</param>
	public void FromString(string aText)
	{
		aText = aText.Trim();
		if( aText.Length == 0 )
			throw new System.Exception( "Bad JSON Value: empty" );

		char first = aText[0];
		char last = aText[aText.Length - 1];
		if( first == '{' || first == '[' )
		{
			if( last != (first == '{' ? '}' : ']') )
				throw new System.Exception( "Bad JSON Value: " + aText );
			// Only commas outside quotes and nesting separate the items.
			string[] items = Ferr_JSON._Split( aText.Substring( 1, aText.Length - 2 ).Trim(), ',', true );
			if( first == '{' )
			{
				List<Ferr_JSONObject> members = new List<Ferr_JSONObject>();
				foreach( string item in items )
					members.Add( new Ferr_JSONObject( item ) );
				type = Ferr_JSONType.Object;
				data = members;
			}
			else
			{
				List<Ferr_JSONValue> values = new List<Ferr_JSONValue>();
				foreach( string item in items )
				{
					Ferr_JSONValue val = new Ferr_JSONValue();
					val.FromString( item );
					values.Add( val );
				}
				type = Ferr_JSONType.Array;
				data = values;
			}
		}
		else if( first == '\"' )
		{
			if( aText.Length < 2 || last != '\"' )
				throw new System.Exception( "Bad JSON String: " + aText );
			type = Ferr_JSONType.String;
			data = System.Text.RegularExpressions.Regex.Unescape( aText.Substring( 1, aText.Length - 2 ) );
		}
		else if( aText == "true" || aText == "false" )
		{
			type = Ferr_JSONType.Bool;
			data = aText == "true";
		}
		else if( aText == "null" )
		{
			type = Ferr_JSONType.Object;
			data = null;
		}
		else
		{
			float number;
			if( !float.TryParse( aText, NumberStyles.Float, CultureInfo.InvariantCulture, out number ) )
				throw new System.Exception( "Bad JSON Value: " + aText );
			type = Ferr_JSONType.Number;
			data = number;
		}
	}

	/// <summary>
	/// Writes the value as JSON text
	/// </summary>
	public override string ToString()
	{
		if( data == null )
			return "null";
		switch( type )
		{
		case Ferr_JSONType.String:
			return "\"" + ((string)data).Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" ) + "\"";
		case Ferr_JSONType.Number:
			return ((float)data).ToString( "R", CultureInfo.InvariantCulture );
		case Ferr_JSONType.Bool:
			return (bool)data ? "true" : "false";
		case Ferr_JSONType.Array:
			return "[" + string.Join( ",", ((List<Ferr_JSONValue>)data).ConvertAll( v => v.ToString() ) ) + "]";
		default:
			return "{" + string.Join( ",", ((List<Ferr_JSONObject>)data).ConvertAll( o => o.ToString() ) ) + "}";
		}
	}
	//------------------------------------------------------------------------------------------//
}
