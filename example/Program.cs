// The start: plays the host's part for the game's scripts. It registers the scene table and the
// prefabs, loads scene 1 (the main menu) and then reads one command a line from standard input:
// frames to run and the player's input, and prints what the screen shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Host
{
	/// <summary>Whether the graphics card runs the shader StaticPerformanceOptimization tests.</summary>
	public static bool ShaderSupported = true;
	/// <summary>
	/// Every line that Execute and Screen print goes through this writer. It is the console until
	/// Start replaces it.
	/// </summary>
	static TextWriter output = Console.Out;
	/// <summary>
	/// This counts the AudioSource.Played entries already printed, so each Screen call lists only
	/// the sounds played since the previous call. Start sets it back to zero.
	/// </summary>
	static int soundsPrinted;

	/// <summary>
	/// Engine.Output reads the output field each time it writes, so engine lines follow the writer
	/// given here. Scenes.Register has to run before LoadLevelNow(1), because it supplies the scene
	/// names and the builder that loading uses.
	/// </summary>
	public static void Start(string prefsFile, TextWriter writer)
	{
		output = writer;
		Engine.Reset();
		Engine.Output = line => output.WriteLine(line);
		PlayerPrefs.FilePath = prefsFile;
		soundsPrinted = 0;
		Scenes.Register();
		Engine.LoadLevelNow(1);
	}

	/// <summary>
	/// Invariant culture makes a dot the decimal point whatever the machine's locale is.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>Carries out one command line; see the README for the list.</summary>
	public static void Execute(string line)
	{
		// Empty entries are dropped, so several spaces between words act as one. w[0] is the
		// command word.
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines whose first word starts with # do nothing.
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		// This is everything after the command word with its inner spaces kept, so "press Jump
		// key" gives "Jump key". Press, hold, release and type take it as a single argument.
		string rest = line.Trim().Substring(w[0].Length).Trim();
		switch (w[0])
		{
			// A plain "run" runs one frame, and "run 30" runs thirty.
			case "run": Engine.RunFrames(w.Length > 1 ? int.Parse(w[1]) : 1); break;
			// Click, press, type and a button press each run one frame right after setting the
			// input. Hold, release, axis, tilt and touch only change the input, which the next run
			// picks up.
			case "click": Input.Click(F(w[1]), F(w[2])); Engine.Frame(); break;
			case "press": Input.Press(rest); Engine.Frame(); break;
			case "hold": Input.Hold(rest); break;
			case "release": Input.Release(rest); break;
			case "axis": Input.SetAxis(w[1], F(w[2])); break;
			case "tilt": Input.acceleration = new Vector3(F(w[1]), F(w[2]), F(w[3])); break;
			case "touch":
				// The words after "touch" are read as x y pairs, and the count (w.Length - 1) / 2
				// rounds down. "touch 10 20 30 40 50" gives (10,20) and (30,40), and the 50 is
				// ignored. A bare "touch" sets an empty list.
				Input.SetTouches(Enumerable.Range(0, (w.Length - 1) / 2).Select(i => new Vector2(F(w[1 + 2 * i]), F(w[2 + 2 * i]))));
				break;
			case "type": Input.Type(rest); Engine.Frame(); break;
			case "button":
				// This searches every UIButton for one whose GameObject has this name. If several
				// share the name, the first found is used.
				var button = UnityEngine.Object.FindObjectsOfType(typeof(UIButton)).Cast<UIButton>().FirstOrDefault(b => b.name == w[1]);
				// After the name, "press" presses for one frame and then runs it, "hold" holds,
				// and any other word lets go.
				if (button == null) output.WriteLine("no button named " + w[1] + " is shown");
				else if (w[2] == "press") { button.Press(); Engine.Frame(); } else button.Hold(w[2] == "hold");
				break;
			case "send":
				// Words from the fourth on are joined by single spaces into one string argument.
				// With no such words the message is sent with no arguments, and a false result
				// means no object had that name.
				if (!Engine.SendMessageTo(w[1], w[2], w.Length > 3 ? new object[] { string.Join(" ", w.Skip(3)) } : new object[0]))
					output.WriteLine("no object named " + w[1]);
				break;
			// "store key" with no value stores an empty string.
			case "store": PlayerPrefs.SetString(w[1], w.Length > 2 ? w[2] : string.Empty); break;
			case "photon": Photon(w[1], w[2]); break;
			case "set": Set(w); break;
			case "screen": output.Write(Screen()); break;
			case "prefs":
				// Values are printed with invariant culture, so floats use a dot.
				foreach (var p in PlayerPrefs.All) output.WriteLine(p.Key + " = " + Convert.ToString(p.Value, CultureInfo.InvariantCulture));
				break;
			default: output.WriteLine("unknown command: " + w[0]); break;
		}
	}

	/// <summary>
	/// Players are kept by name, so a later "leave" or a second "join" uses the same PhotonPlayer
	/// object.
	/// </summary>
	static readonly System.Collections.Generic.Dictionary<string, PhotonPlayer> players = new System.Collections.Generic.Dictionary<string, PhotonPlayer>();

	/// <summary>Plays Photon's part for another player: "join" spawns their car as a remote one, "leave" removes them.</summary>
	static void Photon(string what, string name)
	{
		// A name is given a player on its first mention, even when that mention is "leave".
		if (!players.ContainsKey(name)) players[name] = new PhotonPlayer { name = name };
		var player = players[name];
		// The player stays in the dictionary after leaving, so joining again reuses it.
		if (what == "leave") { Engine.SendMessageTo("GameSetup", "RemovePlayer", player); return; }
		// Any word other than "leave" counts as a join. It needs a level scene: the menu builds no
		// Spawnpoint objects, so the index throws and Main reports it.
		var spawn = GameObject.FindGameObjectsWithTag("Spawnpoint")[0].transform;
		Engine.SendMessageTo("GameSetup", "AddPlayer", player, name);
		// The remote car appears 8 m behind the first spawn point in world z. It is built from
		// Garage.currentCarNr, so it is the model currently chosen locally.
		Engine.SendMessageTo("GameSetup", "SpawnOnNetwork", spawn.position + new Vector3(0, 0, -8), spawn.rotation, Garage.currentCarNr, name, false, player);
		GameSetup.SP.GetPlayer(player).transform.SendMessage("setName", name);
	}

	static void Set(string[] w)
	{
		// The platform is parsed by its enum name with case counted, and an unknown name throws.
		// Unknown "set" keys do nothing.
		if (w[1] == "platform") Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), w[2]);
		else if (w[1] == "screen") { UnityEngine.Screen.width = int.Parse(w[2]); UnityEngine.Screen.height = int.Parse(w[3]); }
		else if (w[1] == "shader") ShaderSupported = w[2] == "on";
		else if (w[1] == "gpu")
		{
			// "set gpu Vendor Name | Card Name" splits at the bar and trims both halves. Without a
			// bar there is no second half, and the index throws.
			string[] vendorAndName = string.Join(" ", w.Skip(2)).Split('|');
			SystemInfo.graphicsDeviceVendor = vendorAndName[0].Trim();
			SystemInfo.graphicsDeviceName = vendorAndName[1].Trim();
		}
	}

	static string V(Vector3 v) { return v.ToString(); }
	/// <summary>
	/// Numbers get at most two decimals with trailing zeros dropped, so 3.14159 becomes "3.14", 2.5
	/// becomes "2.5" and 7 becomes "7".
	/// </summary>
	static string N(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }

	static T[] All<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}

	/// <summary>What the screen shows: GUI controls, texts, the camera, the cars and the sounds.</summary>
	public static string Screen()
	{
		var s = new StringBuilder();
		s.AppendLine(string.Format(CultureInfo.InvariantCulture, "== {0} (scene {1}), frame {2}, time {3:0.00} s, time scale {4}, quality {5} ==",
			Application.loadedLevelName, Application.loadedLevel, Time.frameCount, Time.time, Time.timeScale, QualitySettings.currentLevel));
		foreach (var d in GUI.LastFrame) s.AppendLine("gui " + d);
		// Only non-empty sprite texts are listed. Colours are added only when some run is not
		// white, so "[#FF0000]Hi" prints one red run "Hi".
		foreach (var t in All<SpriteText>().Where(t => t.Text.Length > 0))
		{
			var runs = t.Runs();
			s.AppendLine("text " + t.name + ": \"" + string.Concat(runs.Select(r => r.Value)) + "\" size " + N(t.characterSize)
				+ (runs.All(r => r.Key.Equals(Color.white)) ? "" : ", colours " + string.Join(", ", runs.Select(r => r.Key + " \"" + r.Value + "\""))));
		}
		foreach (var t in All<GUIText>()) if (t.text.Length > 0) s.AppendLine("guitext " + t.name + ": \"" + t.text + "\"");
		// Text meshes are listed even when empty, prefixed by their root object's name to tell the
		// cars' name tags apart.
		foreach (var t in All<TextMesh>()) s.AppendLine("mesh " + t.transform.root.name + "/" + t.name + ": \"" + t.text + "\"");
		foreach (var t in All<GUITexture>())
			s.AppendLine("guitexture " + t.name + ": <" + (t.texture ? t.texture.name : "none") + "> alpha " + N(t.color.a));
		foreach (var c in All<Camera>()) s.AppendLine("camera " + c.name + ": fov " + N(c.fieldOfView) + ", at " + V(c.transform.position) + ", angles " + V(c.transform.localEulerAngles));
		foreach (var t in All<Terrain>())
			s.AppendLine("terrain " + t.name + ": pixel error " + N(t.heightmapPixelError) + ", trees " + N(t.treeDistance) + ", billboards " + N(t.treeBillboardDistance) + ", details " + N(t.detailObjectDistance));
		foreach (var g in All<GlowEffect>()) s.AppendLine("glow " + (g.enabled ? "on" : "off"));
		foreach (var m in All<Speedmeter>()) s.AppendLine("needle " + m.name + ": " + N(m.transform.eulerAngles.z) + " degrees");
		// Only renderers of interest are listed: billboards, clouds, the boost effect, car bodies,
		// and anything whose parent is a gap trigger, which means the gap posts.
		foreach (var r in All<Renderer>()) if (r.GetComponent<BillBoard>() || r.GetComponent<Clouds>() || r.name == "SpeedBoostEffect" || r.name == "Body" || r.transform.parent && r.transform.parent.GetComponent<ScoreColliderScript>())
			s.AppendLine("look " + (r.transform.parent ? r.transform.parent.name + "/" : "") + r.name + ": "
				+ string.Join(", ", r.sharedMaterials.Select(m => m.name + (m.mainTexture ? " <" + m.mainTexture.name + ">" : "")
				+ " tint " + N(m.color.r) + " alpha " + N(m.color.a) + " offset " + m.mainTextureOffset)));
		foreach (var car in All<Car>())
			s.AppendLine("car " + car.name + (car.playerCar ? " (you)" : "") + ": engine pitch " + N(car.audio.pitch) + ", boost " + N(car.speedBoost)
				+ (GameMenuEz.SP ? ", boost bar " + N(GameMenuEz.SP.boostBar.Value) : "") + ", flames " + (car.boostParticleEmitter.emit ? "on" : "off"));
		foreach (var b in All<Rigidbody>())
			s.AppendLine("body " + b.name + ": at " + V(b.transform.position) + ", speed " + N(b.velocity.magnitude) + ", up " + V(b.transform.up));
		// Only sounds past the count printed last time are listed, then the count moves to the end
		// of the list.
		foreach (var sound in AudioSource.Played.Skip(soundsPrinted)) s.AppendLine("sound " + sound);
		soundsPrinted = AudioSource.Played.Count;
		return s.ToString();
	}
}

public static class Program
{
	public static void Main(string[] args)
	{
		// The prefs file comes from the first argument, or game.prefs when there is none.
		Host.Start(args.Length > 0 ? args[0] : "game.prefs", Console.Out);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Any exception from one command, such as a missing word or a bad number, is printed
			// with the line, and reading goes on with the next line.
			try { Host.Execute(line); }
			catch (Exception e) { Console.WriteLine("could not carry out \"" + line + "\": " + e.Message); }
		}
	}
}
