using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// One run of the game from its start (example/): a fresh PlayerPrefs file, the device defaults,
/// scene 1 loaded, and the start's commands fed in as a person would type them.
/// </summary>
public sealed class Play : IDisposable
{
	public const string Continue = "click 300 600", ChangeCar = "click 1150 700", PlayNow = "click 300 300", Options = "click 200 690",
		MoreGames = "click 200 800", Green = "click 300 400", Desert = "click 1000 400", FreeRoam = "click 600 620",
		RandomEvents = "click 950 620", StartPlaying = "click 640 760", MenuZone = "click 50 40", ResetZone = "click 50 120",
		Coins15 = "click 510 270", Coins35 = "click 890 270", Checkpoints4 = "click 510 385", Score1000 = "click 510 500";

	readonly string prefsFile = Path.GetTempFileName();
	readonly StringWriter output = new StringWriter();

	/// <param name="stored">Sets PlayerPrefs before the game starts, as an earlier run would have.</param>
	public Play(Action stored = null, int seed = 3)
	{
		Application.platform = RuntimePlatform.WindowsPlayer;
		UnityEngine.Screen.width = 1280; UnityEngine.Screen.height = 840;
		SystemInfo.graphicsDeviceVendor = "Generic"; SystemInfo.graphicsDeviceName = "Generic Renderer";
		QualitySettings.currentLevel = QualityLevel.Good;
		AudioListener.volume = 1;
		Host.ShaderSupported = true;
		UnityEngine.Random.InitState(seed);
		Scoreboard.bestAirTime = Scoreboard.bestJump = Scoreboard.bestAngles = 0;
		Chat.usingChat = false;
		APIFunctions.totalPlayTime = 0;
		File.Delete(prefsFile);
		PlayerPrefs.FilePath = prefsFile;
		if (stored != null) stored();
		Host.Start(prefsFile, output);
	}

	/// <summary>Runs the commands and gives what they printed.</summary>
	public string Do(params string[] commands)
	{
		output.GetStringBuilder().Clear();
		foreach (var c in commands) Host.Execute(c);
		return output.ToString();
	}

	public string Screen { get { return Host.Screen(); } }

	/// <summary>Past the first launch's welcome screen, to the main menu.</summary>
	public Play ToMenu()
	{
		Do("run 10", Continue, "run 3");
		return this;
	}

	/// <summary>From the main menu into a level and past its help screen.</summary>
	public Play ToLevel(string level, string mode)
	{
		Do(PlayNow, "run 2", level, "run 20", mode, "run 5", StartPlaying, "run 1");
		return this;
	}

	public Car Car { get { return UnityEngine.Object.FindObjectsOfType(typeof(Car)).Cast<Car>().First(c => c.playerCar); } }

	public void Dispose() { File.Delete(prefsFile); }
}
