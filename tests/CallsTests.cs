/*
 * Calls the project's classes directly, without loading a level: text lookup, XML node paths,
 * colour-coded labels, JSON parsing, hashing and build settings by platform. Test parallelization
 * is turned off for the whole assembly because these tests, like the level tests, change shared
 * static state such as Engine, PlayerPrefs and Application.platform. Tests that build objects or
 * draw start with Engine.Reset.
 */
using System.Collections;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The project's own classes and calls, without a scene.</summary>
public class CallsTests
{
	/// <summary>
	/// Only hosts Language.Init and has no behaviour of its own.
	/// </summary>
	class Caller : MonoBehaviour { }

	class ChatLine : MonoBehaviour
	{
		void OnGUI()
		{
			// Each \c code is followed by eight hex digits, RRGGBBAA, and colours the text after
			// it, so this label draws as two runs: "You:" in E6E6E6FF and " hello" in white.
			SGUI.Label(new Rect(0, 0, 400, 20), "\\cE6E6E6FFYou:\\cffffffff hello", "label");
			SGUI.Label(new Rect(0, 40, 400, 20), "plain", "label");
		}
	}

	[Fact]
	public void LanguageReadsItsFileAndGivesTheKeyItLacks()
	{
		Engine.Reset();
		Language.Init("EN", new GameObject("caller").AddComponent<Caller>());
		Assert.True(Language.isInitialized);
		Assert.Equal("Unlocked ${X}/${TOTAL} cars", Language.Get("GARAGE_UNLOCKED"));
		Assert.Contains("\n", Language.Get("MAINMENU_WELCOME_TEXT"));
		// A key missing from the file comes back as the key itself.
		Assert.Equal("NO_SUCH_KEY", Language.Get("NO_SUCH_KEY"));
	}

	[Fact]
	public void XmlParserBuildsTheTreeThatNodePathsWalk()
	{
		XMLNode root = new XMLParser().Parse("<cars count=\"2\"><car><name> Hatch </name></car><car><name>Bull</name></car></cars>");
		// In a path, a name is followed by its index among like-named children, @ reads an
		// attribute and _text reads the trimmed text, which turns " Hatch " into "Hatch".
		Assert.Equal("2", root.GetValue("cars>0>@count"));
		Assert.Equal("Hatch", root.GetValue("cars>0>car>0>name>0>_text"));
		Assert.Equal("Bull", root.GetNode("cars>0>car>1").GetValue("name>0>_text"));
		Assert.Equal(2, root.GetNodeList("cars>0>car").Count);
	}

	[Fact]
	public void SguiDrawsColourCodesAsColouredRunsAndNeverShowsThem()
	{
		Engine.Reset();
		SGUI.Init();
		new GameObject("chat").AddComponent<ChatLine>();
		Engine.Frame();
		var drawn = GUI.LastFrame;
		Assert.Equal(new[] { "You:", " hello", "plain" }, drawn.ConvertAll(d => d.text).ToArray());
		Assert.Equal(0xE6 / 255f, drawn[0].color.r, 3);
		Assert.Equal(1f, drawn[1].color.g, 3);
		// The second run starts 32 pixels in, right after "You:", and no code characters appear in
		// the drawn text.
		Assert.Equal(32f, drawn[1].rect.x);
		SGUI.InvalidateTextures();
	}

	[Fact]
	public void JsonKeepsEveryValueAsTextInNestedTables()
	{
		// Numbers stay as text ("150"), an empty string is kept, arrays become ArrayList and
		// objects become Hashtable.
		Hashtable data = JSON.ParseJSON("{\"name\" : \"Bull\" ,\"note\":\"\",\n \"price\": 150 ,\"stars\":[\"3\", \"4\"],\"cars\":[{\"id\":\"1\"} , {\"id\":\"2\"}],\"owner\":{\"id\":\"7\"}\n}");
		Assert.Equal("Bull", data["name"]);
		Assert.Equal("", data["note"]);
		Assert.Equal(2, ((ArrayList)data["cars"]).Count);
		Assert.Equal("2", ((Hashtable)((ArrayList)data["cars"])[1])["id"]);
		Assert.False(data.ContainsKey(""));
		Assert.Equal("150", data["price"]);
		Assert.Equal("4", ((ArrayList)data["stars"])[1]);
		Assert.Equal("7", ((Hashtable)data["owner"])["id"]);
	}

	[Fact]
	public void Md5SumGivesLowercaseHex()
	{
		// The result is 32 lowercase hex characters.
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5.Md5Sum("abc"));
	}

	[Fact]
	public void BuildSettingsAnswerByPlatform()
	{
		var settings = new BuildSettings();
		Application.platform = RuntimePlatform.Android;
		// On Android, a new BuildSettings answers the first store check true; clearing
		// Android_IsAmazon switches the answer to the other store.
		Assert.True(settings.IsAmazon());
		Assert.False(settings.IsA10WithSPILAPI());
		settings.Android_IsAmazon = false;
		Assert.True(settings.IsGooglePlay());
		Application.platform = RuntimePlatform.WindowsWebPlayer;
		// Web player platforms count as the A10 build.
		Assert.True(settings.IsA10WithSPILAPI());
		Assert.False(settings.IsGooglePlay());
		// The platform is static, so it is set back to the desktop default that the other tests
		// expect.
		Application.platform = RuntimePlatform.WindowsPlayer;
	}
}
