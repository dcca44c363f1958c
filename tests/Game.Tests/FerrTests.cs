/*
 * Exercises the Ferr helpers against fixed inputs: the JSON reader and writer (indexing and casts,
 * compact output that re-parses to the same text, replacing and adding members, shallow conversion
 * of a plain object, error reporting), hex colour conversion and the delegate-backed comparer.
 * Ferr_JSON.failed and Ferr_JSON.error are static, so each check reads them straight after its own
 * Parse call.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FerrTests
{
	/// <summary>
	/// Plain object for MakeShallow; the expected text keeps these four fields in declaration
	/// order, and the int field comes back typed as a Number.
	/// </summary>
	class Settings
	{
		public int level = 3;
		public string car = "Drill";
		public bool sound = true;
		public float speed = 1.5f;
	}

	[Fact]
	public void Json_parses_reads_back_and_writes_text_that_parses_the_same()
	{
		// The input mixes a comma inside a string, a negative number, an exponent and nested
		// arrays, so the reader has to keep string and bracket boundaries apart.
		Ferr_JSONValue json = Ferr_JSON.Parse("{ \"name\": \"borer, big\", \"speed\": 2.5, \"free\": false, \"pos\": {\"x\": -1, \"y\": 3e2}, \"levels\": [1, \"two\", [true]] }");

		Assert.False(Ferr_JSON.failed);
		Assert.Equal("borer, big", (string)json["name"]);
		Assert.Equal(2.5f, (float)json["speed"]);
		Assert.False((bool)json["free"]);
		Assert.Equal(-1f, (float)json["pos"]["x"]);
		Assert.Equal(300f, (float)json["pos"]["y"]);
		Assert.Equal(Ferr_JSONType.Array, json["levels"].type);
		Assert.Equal("two", (string)json["levels"][1]);
		Assert.True((bool)json["levels"][2][0]);
		// Indexing a key that is not present gives null rather than throwing.
		Assert.Null(json["missing"]);

		string text = json.ToString();
		// Output has no spaces, keeps keys in input order and writes 3e2 back as 300; parsing that
		// text again must print the same string.
		Assert.Equal("{\"name\":\"borer, big\",\"speed\":2.5,\"free\":false,\"pos\":{\"x\":-1,\"y\":300},\"levels\":[1,\"two\",[true]]}", text);
		Assert.Equal(text, Ferr_JSON.Parse(text).ToString());

		// Braces inside a string value must not be read as structure.
		json = Ferr_JSON.Parse("{\"face\": \":-{\", \"n\": [1, 2]}");
		Assert.False(Ferr_JSON.failed);
		Assert.Equal(":-{", (string)json["face"]);
		Assert.Equal(2f, (float)json["n"][1]);
	}

	[Fact]
	public void Json_set_members_replace_or_add_and_empty_containers_write_back()
	{
		Ferr_JSONValue json = Ferr_JSON.Parse("{\"a\":1,\"list\":[],\"obj\":{},\"quote\":\"say \\\"hi\\\"\",\"none\":null}");
		json["a"] = "one";
		json["b"] = true;

		// Replacing a keeps its first slot while the new key b goes last; escaped quotes, the
		// empty array and object, and null all write back unchanged.
		Assert.Equal("{\"a\":\"one\",\"list\":[],\"obj\":{},\"quote\":\"say \\\"hi\\\"\",\"none\":null,\"b\":true}", json.ToString());
	}

	[Fact]
	public void Json_make_shallow_stores_numbers_as_float_strings_and_bools()
	{
		Ferr_JSONValue json = Ferr_JSON.MakeShallow(new Settings());

		Assert.Equal(Ferr_JSONType.Number, json["level"].type);
		Assert.Equal(3f, (float)json["level"]);
		Assert.Equal("Drill", (string)json["car"]);
		Assert.True((bool)json["sound"]);
		Assert.Equal("{\"level\":3,\"car\":\"Drill\",\"sound\":true,\"speed\":1.5}", json.ToString());
	}

	[Fact]
	public void Json_bad_text_sets_failed_and_error_and_the_next_good_parse_clears_them()
	{
		// Each case breaks a different rule: missing value, missing colon, unclosed array,
		// unclosed string, cut-off literal and empty input.
		foreach (string bad in new[] { "{\"a\":}", "{\"a\" 1}", "[1,2", "\"open", "tru", "" })
		{
			Ferr_JSON.Parse(bad);
			Assert.True(Ferr_JSON.failed, bad);
			Assert.NotNull(Ferr_JSON.error);
		}

		Ferr_JSON.Parse("[]");
		Assert.False(Ferr_JSON.failed);
		Assert.Null(Ferr_JSON.error);
	}

	[Fact]
	public void Color_hex_round_trips_and_a_wrong_length_gives_red()
	{
		Color c = Ferr_Color.FromHex("FF800040");

		// The eight digits are read as RGBA: 80 hex is 128 and 40 hex is 64, each divided by 255,
		// and ToHex turns the colour back into the same string.
		Assert.Equal(new Color(1f, 128 / 255f, 0f, 64 / 255f), c);
		Assert.Equal("FF800040", Ferr_Color.ToHex(c));
		// A six-digit string is refused and Color.red comes back.
		Assert.Equal(Color.red, Ferr_Color.FromHex("FF8000"));
	}

	[Fact]
	public void Lambda_comparer_sorts_by_its_delegate()
	{
		List<string> cars = new List<string> { "ShearsCar", "Drill", "BorerCar" };
		// The delegate compares by length, so the order is by 5, 8 and 9 characters.
		cars.Sort(new Ferr_LambdaComparer<string>((a, b) => a.Length - b.Length));

		Assert.Equal(new[] { "Drill", "BorerCar", "ShearsCar" }, cars);
	}
}
