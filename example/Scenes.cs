// The scene table and the Resources prefabs: what the Unity editor would have saved for this game,
// built in code. Scenes 0 and 1 are the main menu, 2 the Desert level, 3 the Green level. Art is
// blank placeholders; colliders are boxes placed so that a car can drive, jump and reach every
// trigger.
using System.Linq;
using UnityEngine;

/// <summary>Stands in for the glow image effect of the engine's standard assets.</summary>
public class GlowEffect : MonoBehaviour { }

public static class Scenes
{
	/// <summary>
	/// The array is indexed by scene number, so 0 and 1 both name MainMenu.
	/// </summary>
	public static readonly string[] Names = { "MainMenu", "MainMenu", "Desert", "Green" };

	/// <summary>
	/// The parent is set before localPosition, so the position is relative to the parent. A null
	/// parent places the object at world coordinates.
	/// </summary>
	static GameObject Obj(string name, Transform parent, Vector3 position, string tag = "Untagged")
	{
		var go = new GameObject(name) { tag = tag };
		go.transform.parent = parent;
		go.transform.localPosition = position;
		return go;
	}

	static Texture2D Tex(string name, int width = 64, int height = 64) { return new Texture2D(width, height) { name = name }; }
	static Material Mat(string name) { return new Material { name = name }; }
	static AudioClip Clip(string name, float length = 1f) { return new AudioClip { name = name, length = length }; }

	/// <summary>
	/// By default the box is solid and centred on the object.
	/// </summary>
	static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false, Vector3 center = default(Vector3))
	{
		var box = go.AddComponent<BoxCollider>();
		box.size = size; box.isTrigger = trigger; box.center = center;
		return box;
	}

	static Renderer Look(GameObject go, params Material[] materials)
	{
		var r = go.AddComponent<Renderer>();
		r.sharedMaterials = materials;
		return r;
	}

	/// <summary>
	/// The clip may be null. Gap uses this to give each trigger a silent AudioSource.
	/// </summary>
	static AudioSource Sound(GameObject go, AudioClip clip)
	{
		var a = go.AddComponent<AudioSource>();
		a.clip = clip;
		return a;
	}

	/// <summary>
	/// The callback runs at once on the new component, before it is returned, so lambdas passed
	/// here see their loop variables as they are at that moment.
	/// </summary>
	static T With<T>(GameObject go, System.Action<T> set) where T : Component
	{
		var c = go.AddComponent<T>();
		set(c);
		return c;
	}

	/// <summary>Registers the Resources assets and the scene builder with the engine.</summary>
	public static void Register()
	{
		Engine.SceneNames = Names;
		// Scenes 0 and 1 build the menu. Every higher number builds a level, green only for 3, so
		// 2 and any number above 3 give Desert.
		Engine.BuildScene = level => { if (level <= 1) Menu(); else Level(level == 3); };
		// n copies nr so that each factory builds its own car number and not the loop's final
		// value. Cars 1 to 51 are registered as "Cars/1" to "Cars/51".
		for (int nr = 1; nr <= 51; nr++) { int n = nr; Resources.Register("Cars/" + n, Engine.Asset(() => Car(n))); }
		foreach (bool green in new[] { false, true })
		{
			string level = green ? "Green" : "Desert";
			// Each level gets three prefabs named from it, such as "DesertLevel",
			// "DesertCheckpoints" and "GreenCoins".
			Resources.Register(level + "Level", Engine.Asset(() => LevelPrefab(level)));
			Resources.Register(level + "Checkpoints", Engine.Asset(() => Checkpoints(level)));
			Resources.Register(level + "Coins", Engine.Asset(() => Coins(level)));
		}
		foreach (var help in new[] { "coinshelp", "checkpointhelp", "scorehelp", "freeroahelp", "randomevents", "slider_top", "tilt" })
			Resources.Register("Helpscreens/" + help, Tex(help, 480, 185));
		Resources.Register("Sounds/crash3", Clip("crash3"));
		Resources.Register("BuildSettings", new BuildSettings { name = "BuildSettings" });
	}

	// ---- prefabs ----

	/// <summary>The car's class, 0-6, gives its tuning as Garage.GetCarType counts them.</summary>
	static int CarClass(int nr) { return nr <= 5 ? 0 : nr <= 10 ? 1 : nr <= 20 ? 2 : nr <= 30 ? 3 : nr <= 40 ? 4 : nr <= 50 ? 5 : 6; }

	/// <summary>
	/// The name "Body" matters, because Host.Screen lists renderers with that name. The emitter
	/// passed to Car is what Screen reports as the flames.
	/// </summary>
	static GameObject Car(int nr)
	{
		int cls = CarClass(nr);
		var root = new GameObject("Car" + nr);
		var body = root.AddComponent<Rigidbody>();
		body.mass = 25; body.angularDrag = 1.5f;
		// The collision box is 1.8 m wide and 3.2 m long, and its centre is 0.75 m above the car's
		// pivot.
		Box(root, new Vector3(1.8f, 0.7f, 3.2f), false, new Vector3(0, 0.75f, 0));
		var engine = Sound(root, Clip("engine" + nr)); engine.loop = true;
		Look(Obj("Body", root.transform, Vector3.zero), Mat("paint" + nr), Mat("glass"));
		var flames = Obj("BoostFlames", root.transform, new Vector3(0, 0.5f, -2.1f));
		var emitter = flames.AddComponent<ParticleEmitter>();
		var horn = Obj("horn", root.transform, Vector3.zero);
		Sound(horn, Clip("horn", 0.5f)); horn.AddComponent<HornScript>();
		var tag = Obj("playerName", root.transform, new Vector3(0, 2f, 0));
		var tagText = Obj("rotatedName", tag.transform, Vector3.zero);
		tagText.AddComponent<TextMesh>(); tagText.AddComponent<NameScript>();
		var wheels = new[] { WheelType.FrontLeft, WheelType.FrontRight, WheelType.BackLeft, WheelType.BackRight };
		foreach (var type in wheels)
		{
			// Left wheels sit at x -0.8 and right ones at 0.8, front at z 1.3 and back at -1.3, so
			// BackRight lands at (0.8, 0.55, -1.3).
			var at = new Vector3(type == WheelType.FrontLeft || type == WheelType.BackLeft ? -0.8f : 0.8f, 0.55f,
				type == WheelType.FrontLeft || type == WheelType.FrontRight ? 1.3f : -1.3f);
			// The tyre graphic and the Wheel object share a position, and each Wheel is handed its
			// own graphic's transform.
			var graphic = Obj("Graphic" + type, root.transform, at);
			Look(graphic, Mat("tyre"));
			var wheelObject = Obj("Wheel" + type, root.transform, at);
			Sound(wheelObject, Clip("skid"));
			With<Wheel>(wheelObject, w => { w.wheelType = type; w.wheelGraphicTransform = graphic.transform; w.wheelRadius = 0.35f; w.suspensionRange = 0.45f; });
		}
		With<Car>(root, c =>
		{
			// Only the third camera mode parents the target, and it sets no distance or height.
			c.cameraModes = new[]
			{
				new CameraMode { distance = 8, height = 3.5f, normalFOV = 60, zoomedFOV = 80 },
				new CameraMode { distance = 5, height = 2, normalFOV = 65, zoomedFOV = 90 },
				new CameraMode { parentTheTarget = true, normalFOV = 70 },
			};
			// Front-wheel drive is added from class 4 on, which means cars 31 and up.
			c.frontWheelSteering = true; c.rearWheelDrive = true; c.frontWheelDrive = cls >= 4;
			c.maxSteeringAngle = 35; c.minSteeringAngle = 10; c.highSpeed = 30;
			// Tuning rises with class: class 0 gets acceleration 20 and motor speed 30, and car 25
			// (class 3) gets 26 and 36.
			c.maxAcceleration = 20 + 2 * cls; c.maxMotorSpeed = 30 + 2 * cls; c.maxTorque = 400; c.minTorque = 200;
			c.motorDrag = 2; c.maxEnginePitch = 1.2f; c.minEnginePitch = 0.4f;
			c.centerOfMass = new Vector3(0, 0.2f, 0);
			c.boostParticleEmitter = emitter;
		});
		root.AddComponent<CarNetworkInit>();
		root.AddComponent<NetworkRigidbody>();
		return root;
	}

	/// <summary>
	/// These three materials are static, so every gap in every level load shares the same Material
	/// objects.
	/// </summary>
	static Material green = Mat("gapGreen"), red = Mat("gapRed"), blue = Mat("gapPurple");

	static GameObject Gap(string name, string tag, string message, Vector3 at, Vector3 size, bool looping)
	{
		// Gaps have no parent and stand at the scene root, tagged for Scoreboard to find.
		var gap = Obj(name, null, at, tag);
		Box(gap, size, true);
		Sound(gap, null);
		With<ScoreColliderScript>(gap, s => { s.isLooping = looping; s.message = message; s.greenMat = green; s.redMat = red; s.blauwMat = blue; s.gapSound = Clip("gap"); });
		// The posts sit at plus and minus half the gap's width, so a 30 m gap has posts at x -15
		// and 15.
		foreach (float side in new[] { -1f, 1f }) Look(Obj("Post", gap.transform, new Vector3(side * size.x / 2, 0, 0)), red);
		return gap;
	}

	static GameObject LevelPrefab(string level)
	{
		var root = new GameObject(level + "Level");
		// The box is 1 m tall and centred at y -0.5, so the ground's top face lies at y 0 over 400
		// by 400 m.
		Box(Obj("Ground", root.transform, new Vector3(0, -0.5f, 0)), new Vector3(400, 1, 400));
		// A ramp 40 m ahead of the first spawn point: 12 m long, rising at 25 degrees.
		var ramp = Obj("Ramp", root.transform, new Vector3(5, 0.5f, 45));
		ramp.transform.localEulerAngles = new Vector3(-25, 0, 0);
		// Centring the 6 m box 3 m down puts its top face through the ramp's pivot, so the driving
		// surface starts at the pivot height and tilts with it.
		Box(ramp, new Vector3(30, 6, 14), false, new Vector3(0, -3f, 0));
		var respawn = Obj("RespawnZone", root.transform, new Vector3(0, -40, 0));
		// This trigger lies 40 m below the ground and spans 2000 m, so a car that falls off the
		// 400 m ground passes through it.
		Box(respawn, new Vector3(2000, 10, 2000), true);
		respawn.AddComponent<RespawnTrigger>();
		var billboard = Obj("Billboard", root.transform, new Vector3(-20, 8, 60));
		Look(billboard, Mat("billboardFrame"), Mat("billboardImage"));
		// The billboard has three textures to choose from.
		With<BillBoard>(billboard, b => b.textures = new Texture[] { Tex("adCars"), Tex("adDrinks"), Tex("adTyres") });
		var clouds = Obj("Clouds", root.transform, new Vector3(0, 120, 0));
		Look(clouds, Mat("clouds"));
		clouds.AddComponent<Clouds>();
		return root;
	}

	static GameObject Checkpoints(string level)
	{
		var root = new GameObject(level + "Checkpoints");
		// In a row ahead of both spawn points, so a car driving straight passes them all.
		var places = new[] { new Vector3(5, 2, 15), new Vector3(5, 2, 25), new Vector3(5, 2, 35) };
		for (int i = 0; i < places.Length; i++)
		{
			var cp = Obj("Checkpoint" + (i + 1), root.transform, places[i], "Checkpoint");
			// Each checkpoint is a thin 30 by 4 by 1 m trigger wall, wide enough to cover both
			// spawn points' lanes.
			Box(cp, new Vector3(30, 4, 1), true);
			Look(cp, Mat("checkpoint"));
			Sound(cp, Clip("checkpoint"));
			cp.AddComponent<Checkpoint>();
		}
		return root;
	}

	static GameObject Coins(string level)
	{
		var root = new GameObject(level + "Coins");
		// A line of twenty coins, one metre up, ahead of each spawn point.
		for (int i = 0; i < 40; i++)
		{
			// Integer division puts coins 1 to 20 at x 0 and coins 21 to 40 at x 10, matching the
			// two spawn points. For i = 25 the coin lands at x 10, z 6 + 5 * 1.8 = 15, and each
			// row ends at z 40.2.
			var coin = Obj("Coin" + (i + 1), root.transform, new Vector3(i / 20 * 10, 1, 6 + (i % 20) * 1.8f), "PickupEvent");
			Box(coin, new Vector3(1.5f, 1.5f, 1.5f), true);
			Sound(coin, Clip("coin"));
			// The renderer sits on a child named "Coin", while the trigger, sound and PickupEvent
			// stay on the parent.
			Look(Obj("Coin", coin.transform, Vector3.zero), Mat("gold"));
			coin.AddComponent<PickupEvent>();
		}
		return root;
	}

	// ---- scenes ----

	static GUISkin skin = new GUISkin { name = "skin" };

	static GameObject Camera(Vector3 at)
	{
		// The camera is tagged MainCamera.
		var camera = Obj("Main Camera", null, at, "MainCamera");
		camera.AddComponent<Camera>();
		return camera;
	}

	static void Menu()
	{
		var camera = Camera(new Vector3(0, 2, -7));
		camera.transform.localEulerAngles = new Vector3(18, -4, 0);
		With<APIFunctions>(Obj("APIFunctions", null, Vector3.zero), a => { });
		Obj("Chartboost", null, Vector3.zero).AddComponent<MINEVELChartboost>();
		Obj("SpilAPI", null, Vector3.zero).AddComponent<SpilAPI>();
		var stand = Obj("CarStand", null, Vector3.zero);
		// The stand's box top lies at y 0, under the CarStand object that Garage parents cars to.
		Box(Obj("Stand", null, new Vector3(0, -0.5f, 0)), new Vector3(6, 1, 6));
		// This GUITexture is later handed to MainMenuGUI as its background.
		var background = Obj("Background", null, Vector3.zero).AddComponent<GUITexture>();
		var menu = Obj("MainMenu", null, Vector3.zero);
		menu.AddComponent<GUITexture>();
		Sound(menu, Clip("bought"));
		var lockImage = Tex("lock", 32, 32);
		With<Garage>(menu, g =>
		{
			g.carGarageParent = stand.transform;
			// The FOV and rotation lists hold seven entries each, as many as CarClass has values.
			g.CarFOVList = new[] { 40, 42, 44, 46, 48, 50, 52 };
			g.CarRotationList = new[] { 10, 11, 12, 13, 14, 15, 16 };
			g.garageBG = Tex("garageBG", 640, 420); g.bar_empty = Tex("barEmpty", 184, 20); g.bar_filled = Tex("barFilled", 34, 10);
			g.lockImage = lockImage; g.greyPixel = Tex("grey", 1, 1);
			g.customButton = "customButton"; g.customButtonCentered = "customButtonCentered"; g.skin = skin;
			// Textures and car info cover indices 0 to 51. A price is 50 + 25 per class + 10 * (i
			// % 5) unless the index is 1, 6 or 48, so car 12 (class 2) costs 50 + 50 + 20 = 120.
			// Its stars are speed 1 + 14 % 5 = 5, acceleration 1 + 24 % 5 = 5 and boost 1 + 36 % 5
			// = 2.
			g.carTextures = Enumerable.Range(0, 52).Select(i => Tex("car" + i, 107, 58)).ToArray();
			// Prices rise through each class; the first car of the first three classes is free.
			g.carInfo = Enumerable.Range(0, 52).Select(i => new CarInfo
			{
				creditsCost = i == 1 || i == 6 || i == 48 ? 0 : 50 + 25 * CarClass(i) + 10 * (i % 5),
				speedStars = 1 + (CarClass(i) + i) % 5, accelStars = 1 + (i * 2) % 5, boostStars = 1 + (i * 3) % 5,
			}).ToArray();
		});
		With<MainMenuGUI>(menu, m =>
		{
			// The menu uses the same GUISkin object as Garage and the levels.
			m.skin = skin; m.customButton = "customButton"; m.nullstyle = "nullstyle";
			m.CDLogo = Tex("logo", 300, 100); m.menuButtons = Tex("menuButtons", 250, 200);
			m.changeCarButton = Tex("changeCar", 120, 40); m.creditsField = Tex("creditsField", 180, 31);
			m.levelDesertSelected = Tex("desertSelected"); m.levelGreenSelected = Tex("greenSelected");
			m.crashdriveCredit = Tex("credit", 32, 32); m.completedImage = Tex("completed", 32, 32);
			m.trophyImage = Tex("trophy", 32, 32); m.trophyLockedImage = Tex("trophyLocked", 32, 32);
			m.bgGUITexture = background; m.greenBGImage = Tex("greenBG", 250, 120); m.desertBGImage = Tex("desertBG", 250, 120);
			m.clickSound = Clip("click", 0.1f); m.gameVersion = 1.4f;
		});
	}

	static SpriteText Text(string name, Transform parent = null)
	{
		return Obj(name, parent, Vector3.zero).AddComponent<SpriteText>();
	}

	static UIButton Button(string name, Transform parent)
	{
		return Obj(name, parent, Vector3.zero).AddComponent<UIButton>();
	}

	/// <summary>
	/// Both levels build the same scene. Only the isGreenLevel flag handed to LoadLevelPrefab
	/// differs.
	/// </summary>
	static void Level(bool green)
	{
		var camera = Camera(new Vector3(0, 5, -10));
		camera.AddComponent<GlowEffect>();
		Obj("SkyCamera", camera.transform, Vector3.zero).AddComponent<Camera>();
		// The collision mask includes every layer except layer 12.
		With<SmoothFollow>(camera, s => s.collMask = ~(1 << 12));
		Obj("SpilAPI", null, Vector3.zero).AddComponent<SpilAPI>();
		With<Chat>(Obj("Chat", null, Vector3.zero), c => { c.showChat = true; c.skin = skin; });
		With<Terrain>(Obj("Terrain", null, Vector3.zero), t => { });
		With<StaticPerformanceOptimization>(Obj("PerformanceOptimizer", null, Vector3.zero), p =>
		{
			// Host.ShaderSupported is read when the level is built, so "set shader" only matters
			// if it comes before the level loads.
			p.shaderDetectFragmentPrograms = new Shader { name = "DetectFragmentPrograms", isSupported = Host.ShaderSupported };
			p.glowEffectToDisable = camera.GetComponent<GlowEffect>();
		});
		var fps = Obj("FPSCounter", null, Vector3.zero);
		fps.AddComponent<GUIText>();
		With<FPSCounter>(fps, f => f.FPSPixel = Tex("fpsPixel", 1, 1));
		With<Speedmeter>(Obj("SpeedometerNeedle", null, Vector3.zero), s => { });
		// The two spawn points stand 10 m apart, on the same x as the two coin rows, and inside
		// the width of the checkpoints and gaps.
		foreach (var spawn in new[] { new Vector3(0, 0.5f, 0), new Vector3(10, 0.5f, 0) })
			Obj("Spawnpoint", null, spawn, "Spawnpoint");
		// The gap and looping triggers stand in the scene, where Scoreboard.Start counts them. A car
		// driving straight from a spawn point jumps the ramp gap, then passes the canyon gap and the looping.
		Gap("GAP", "Gaps", "GAP_RAMP", new Vector3(5, 6, 75), new Vector3(30, 12, 1), false);
		Gap("GAP", "Gaps", "GAP_CANYON", new Vector3(5, 2, 110), new Vector3(30, 4, 1), false);
		// Only the looping passes true, and it is tagged "Loopings" where the two gaps are tagged
		// "Gaps".
		Gap("Looping", "Loopings", "LOOPING", new Vector3(5, 2, 140), new Vector3(30, 4, 1), true);

		var gui = Obj("GUI", null, Vector3.zero);
		var score = Text("Score", gui.transform);
		With<GUIScaling>(score.gameObject, s => { s.characterSizeiPhone480 = 12; s.characterSizeiPhoneHD = 18; s.characterSizeiPad = 24; });
		var messages = Obj("Messages", gui.transform, Vector3.zero).AddComponent<UIScrollList>();
		// The message prefab is a UIListItem with a child SpriteText. Scoreboard gets it for the
		// UIScrollList, whose CreateItem instantiates a copy under the list.
		var messagePrefab = Engine.Asset(() =>
		{
			var item = new GameObject("Message");
			item.AddComponent<UIListItem>();
			Text("Text", item.transform);
			return item;
		});
		var slide = Obj("SlideControls", gui.transform, Vector3.zero);
		// The steering zones sit under SlideControls, while gas, brake and boost sit under
		// TiltControls, and GameMenuEz is handed both parents.
		Obj("SteerZones", slide.transform, Vector3.zero).AddComponent<AutoSpriteControlBase>();
		var tilt = Obj("TiltControls", gui.transform, Vector3.zero);
		var boostButton = Button("BoostButton", tilt.transform);
		With<GUIScaling>(boostButton.gameObject, s =>
		{
			s.iPhone480 = new Vector2(48, 48); s.iPhoneHD = new Vector2(80, 80); s.iPad = new Vector2(128, 128);
			s.offsetiPhone480 = new Vector2(-10, 0); s.offsetiPhoneHD = new Vector2(-20, 0); s.offsetiPad = new Vector2(-40, 0);
		});
		// One material is shared by the boost effect's renderer, GameMenu and GameMenuEz.
		var boostMaterial = Mat("speedBoost");
		// The effect is a child of the camera, 1 m in front of it, and Host.Screen finds it by its
		// name.
		var boostEffect = Obj("SpeedBoostEffect", camera.transform, new Vector3(0, 0, 1));
		Look(boostEffect, boostMaterial);

		With<Scoreboard>(Obj("Scoreboard", null, Vector3.zero), s =>
		{
			s.skin = skin; s.guiMessageList = messages; s.guiMessagePrefab = messagePrefab; s.spriteTextScore = score;
		});
		var menu = Obj("GameMenu", null, Vector3.zero);
		var menuButton = Button("MenuButton", gui.transform);
		// The menu and reset buttons are handed to both GameMenu and GameMenuEz.
		var resetButton = Button("ResetButton", gui.transform);
		With<GameMenu>(menu, m =>
		{
			m.skin = skin; m.customButton = "customButton"; m.nullStyle = "nullStyle";
			m.creditsField = Tex("creditsField", 180, 31); m.boostButton = Tex("boost"); m.brakeButton = Tex("brake");
			m.blackPix = Tex("black", 1, 1); m.speedBoostMat = boostMaterial;
			m.buttonMenu = menuButton; m.buttonReset = resetButton;
		});
		With<GameMenuEz>(menu, m =>
		{
			m.menuButton = menuButton; m.resetButton = resetButton;
			m.gasButton = Button("GasButton", tilt.transform); m.brakeButton = Button("BrakeButton", tilt.transform);
			m.boostButton = boostButton;
			// Host.Screen prints this bar's Value through GameMenuEz.SP.
			m.boostBar = Obj("BoostBar", gui.transform, Vector3.zero).AddComponent<UIProgressBar>();
			m.slideControls = slide; m.tiltControls = tilt;
			m.speedMat = boostMaterial; m.speedBoost = boostEffect;
		});
		var events = Obj("Events", null, Vector3.zero);
		Sound(events, Clip("challengeStart", 2));
		With<Events>(events, e =>
		{
			e.spriteTextTime = Text("EventTime", gui.transform); e.spriteTextEvent = Text("EventText", gui.transform);
			e.endGameSound = Clip("endGame", 2);
		});
		Obj("EventSpawner", null, Vector3.zero).AddComponent<EventSpawner>();
		With<GameSetup>(Obj("GameSetup", null, Vector3.zero), g => g.customGUIStyle = "custom");
		// This flag is the only thing that tells Desert from Green.
		With<LoadLevelPrefab>(Obj("LevelLoader", null, Vector3.zero), l => l.isGreenLevel = green);
	}
}
