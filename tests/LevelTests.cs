/*
 * Plays the game through the Play harness as a player would. Each test opens the main menu, enters
 * the Desert level in a game mode, sends Do commands such as run (frames), press, axis, tilt,
 * touch, click, button, send and photon, and then checks the text dump from Screen or prefs. Every
 * Play is disposed in a using block. Some tests set Engine.FrameStep to 0.2 for a long wait and
 * then set it back to 0.02, so that later frame counts keep their timing. Shared statics such as
 * Scoreboard, GameMenuEz.SP, GameSetup.SP and Camera.main are read directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The two levels, run from the start through the menu.</summary>
public class LevelTests
{
	/// <summary>
	/// Enters the Desert level from the menu, in free roam unless another mode is given.
	/// </summary>
	static Play Desert(string mode = Play.FreeRoam) { return new Play().ToMenu().ToLevel(Play.Desert, mode); }

	[Fact]
	public void TheLevelStartsPausedWithItsHelpAndTheCarAtASpawnPoint()
	{
		using (var p = new Play().ToMenu())
		{
			// The menu buttons need frames between clicks, and the level prefab is not loaded
			// until one more frame has run after the mode is chosen.
			p.Do(Play.PlayNow, "run 2", Play.Desert, "run 20", Play.FreeRoam, "run 3");
			Assert.False(LoadLevelPrefab.loadedLevel);
			p.Do("run 1");
			Assert.True(LoadLevelPrefab.loadedLevel);
			string s = p.Screen;
			Assert.Contains("Desert (scene 2)", s);
			// The level opens paused with the mode's help picture and resumes only after
			// StartPlaying.
			Assert.Contains("time scale 0", s);
			Assert.Contains("gui texture <freeroahelp>", s);
			// The car is placed at one of two spawn points, x 0 or x 10, at height 0.5.
			Assert.Matches("body Car48\\(Clone\\): at \\((0|10)\\.0, 0\\.5, 0\\.0\\)", s);
			Assert.Contains("car Car48(Clone) (you)", s);
			p.Do(Play.StartPlaying, "run 100");
			Assert.Contains("time scale 1", p.Screen);
			Vector3 behind = p.Car.transform.position - Camera.main.transform.position;
			// With the camera following, the car stays 6 to 9 units ahead of it along z.
			Assert.InRange(behind.z, 6f, 9f);
		}
	}

	[Fact]
	public void KeysDriveAndSteerTheCarWhileTheGaugesFollow()
	{
		// The action runs before the game starts; with useSlide at 0 the keyboard and tilt
		// controls are used instead of the slide zones.
		using (var p = new Play(() => PlayerPrefs.SetInt("useSlide", 0)).ToMenu().ToLevel(Play.Desert, Play.FreeRoam))
		{
			Car car = p.Car;
			// A standing car pushed sideways slides, and its back wheel's slip sound plays.
			p.Do("run 100");
			// Sets the car's velocity along its own x axis, which is sideways, so the wheels slip
			// at once.
			car.rigidbody.velocity = car.transform.TransformDirection(new Vector3(8, 0, 0));
			p.Do("run 2");
			Assert.Contains("sound WheelBackRight: skid", p.Screen);
			p.Do("axis Vertical 1", "run 150");
			Assert.True(car.transform.position.z > 20f);
			Assert.True(car.audio.pitch > 0.6f);
			Assert.True(Camera.main.fieldOfView > 62f);
			string needle = System.Text.RegularExpressions.Regex.Match(p.Screen, "needle SpeedometerNeedle: ([0-9.]+) degrees").Groups[1].Value;
			// The needle turns 210 degrees per 50 units of speed, to within one degree; a speed of
			// 25 gives 105 degrees.
			Assert.Equal(car.rigidbody.velocity.magnitude / 50 * 210, float.Parse(needle, System.Globalization.CultureInfo.InvariantCulture), 1);
			p.Do("axis Horizontal -1", "run 50");
			// Steering left from a heading of +z lowers the yaw, which wraps below 360.
			Assert.InRange(car.transform.eulerAngles.y, 200f, 350f);
			// The default view has no parent (the chat test shows this), and two presses of c step
			// on to the view that is fixed to the car.
			p.Do("press c", "press c");
			Assert.Equal(car.transform, Camera.main.transform.parent);
			p.Do("press Fire2");
			Assert.Contains("sound horn: horn", p.Screen);
		}
	}

	[Fact]
	public void SlideZonesDriveAndBoostDrainsAndRefills()
	{
		using (var p = Desert())
		{
			Car car = p.Car;
			// With slide controls, a touch low on the right side drives the car forward.
			p.Do("run 400", "touch 1100 600", "run 50");
			Assert.True(car.rigidbody.velocity.z > 3f);
			float full = car.speedBoost;
			// A touch higher on the right side uses the boost, which drains speedBoost and turns
			// on the flames and the camera tint.
			p.Do("touch 1100 450", "run 25");
			Assert.True(car.speedBoost < full - 0.4f);
			Assert.Contains("flames on", p.Screen);
			Assert.Contains("look Main Camera/SpeedBoostEffect: speedBoost tint 1 alpha 0.96", p.Screen);
			// The boost bar shows speedBoost as a fraction of maxSpeedBoostTime.
			Assert.Equal(car.speedBoost / car.maxSpeedBoostTime, GameMenuEz.SP.boostBar.Value, 2);
			float drained = car.speedBoost;
			// A touch at the left steers while the drive touch continues; with no boost touch, the
			// boost refills and its effects go away.
			p.Do("touch 100 800 1100 600", "run 50");
			Assert.True(car.speedBoost > drained);
			Assert.Contains("flames off", p.Screen);
			Assert.DoesNotContain("SpeedBoostEffect", p.Screen);
			Assert.InRange(car.transform.eulerAngles.y, 200f, 350f);
		}
	}

	[Fact]
	public void TiltModeUsesTheGasAndBoostButtonsAndTiltSteersAndSpinsTheCarInTheAir()
	{
		using (var p = new Play(() => PlayerPrefs.SetInt("useSlide", 0)).ToMenu().ToLevel(Play.Desert, Play.FreeRoam))
		{
			Car car = p.Car;
			// Tilt 0.5 turns the car toward -x and -0.5 turns it toward +x.
			p.Do("button GasButton hold", "run 100", "tilt 0 0.5 0", "run 20");
			Assert.True(car.transform.forward.x < -0.1f);
			p.Do("tilt 0 -0.5 0", "run 40");
			Assert.True(car.transform.forward.x > 0.1f);
			p.Do("tilt 0 0 0", "run 60", "button GasButton release");
			Assert.True(car.transform.position.z > 15f);
			float boost = car.speedBoost;
			p.Do("button BoostButton hold", "run 10", "button BoostButton release");
			Assert.True(car.speedBoost < boost);
			p.Do("run 15");
			Quaternion before = car.transform.rotation;
			// By this point the car is in the air, and a full tilt turns it more than 25 degrees
			// in 20 frames.
			p.Do("tilt 0 -1 0", "run 20");
			Assert.True(Quaternion.Angle(before, car.transform.rotation) > 25f);
		}
	}

	[Fact]
	public void ResetByKeyOrZoneOncePerTwoSecondsAndNotWithTheMenuOpen()
	{
		using (var p = Desert())
		{
			Car car = p.Car;
			p.Do("run 150");
			float ground = car.transform.position.y;
			// R lifts the car more than 2 units above the ground.
			p.Do("press r");
			Assert.True(car.transform.position.y > ground + 2f);
			float lifted = car.transform.position.y;
			// A second press 20 frames (0.4 s) later is ignored, so the car has sunk from its
			// lifted height.
			p.Do("run 20", "press r");
			Assert.True(car.transform.position.y < lifted);
			// After 150 frames (3 s) the reset zone works again.
			p.Do("run 150", Play.ResetZone);
			Assert.True(car.transform.position.y > ground + 2f);
			// While the menu is open the reset zone does nothing, and the car stays on the ground.
			p.Do("run 150", Play.MenuZone, Play.ResetZone);
			Assert.True(car.transform.position.y < ground + 1f);
		}
	}

	[Fact]
	public void TheRespawnTriggerAndTheStuckHint()
	{
		using (var p = Desert())
		{
			Car car = p.Car;
			// Driving for 225 frames, then tilting fully for 30, lands the car on its roof; after
			// it stands still, the stuck hint appears.
			p.Do("axis Vertical 1", "run 225", "tilt 0 -1 0", "run 30", "tilt 0 0 0", "axis Vertical 0", "run 300");
			Assert.True(car.transform.up.y < -0.7f);
			Assert.Contains("\"Stuck? Press R to reset your car\"", p.Screen);
			p.Do("press r", "run 100", "axis Vertical 1");
			bool fell = false, back = false;
			// Watches for the fall below -20 and then the return above 0 near z = 0, checking
			// every 20 frames for at most 3000 frames and stopping once the car is back.
			for (int i = 0; i < 150 && !back; i++)
			{
				p.Do("run 20");
				Vector3 at = car.transform.position;
				if (at.y < -20f) fell = true;
				else if (fell) back = at.y > 0f && Mathf.Abs(at.z) < 10f;
			}
			Assert.True(back);
		}
	}

	[Fact]
	public void JumpsAndFlipsScoreAndTheBestScoreIsSaved()
	{
		using (var p = Desert())
		{
			string all = string.Empty;
			p.Do("axis Vertical 1", "run 225", "tilt 0 -1 0", "run 40", "tilt 0 0 0");
			// Messages show only for a short time, so the screen is collected every 10 frames.
			for (int i = 0; i < 20; i++) all += p.Do("run 10", "screen");
			Assert.Contains("\"New best air time: ", all);
			Assert.Matches("\"New best flip: \\d+(\\.\\d)? degrees!\"", all);
			Assert.Contains("sound Car48(Clone): crash3", all);
			int score = Scoreboard.score;
			Assert.True(score > 1025);
			// The new score is saved as the best score.
			Assert.Contains("bestscore2 = " + score, p.Do("prefs"));
			Assert.Contains("\"Press the spacebar for a speedboost!\"", p.Do("run 600", "screen"));
		}
	}

	[Fact]
	public void AGapScoresOnceTurnsGreenAndFindingThemAllGivesTheBonusInEachLevel()
	{
		using (var p = Desert())
		{
			string s = p.Do("axis Vertical 1", "run 320", "screen");
			Assert.Contains("text Text: \"Ramp gap!\"", s);
			Assert.DoesNotContain("You found all gaps", s);
			Assert.Contains("text Score: \"Score: 25\"", s);
			// A gap has two posts, and both turn green once the gap scores.
			Assert.Equal(2, s.Split('\n').Count(l => l.StartsWith("look GAP/Post: gapGreen")));
			s = p.Do("run 100", "axis Vertical 0", "screen");
			Assert.Contains("text Text: \"Canyon gap!\"", s);
			Assert.Contains("text Text: \"You found all gaps! 1000 points\"", s);
			// 1050 is 25 for each of the two gaps plus the 1000 bonus.
			Assert.Contains("text Score: \"Score: 1050\"", s);
			var gap = UnityEngine.Object.FindObjectsOfType(typeof(ScoreColliderScript)).Cast<ScoreColliderScript>().First(g => g.message == "Canyon gap!");
			// A second trigger right away adds nothing.
			gap.OnTriggerEnter(p.Car.collider);
			Assert.Equal(1050, Scoreboard.score);
			p.Do("run 160");
			int score = Scoreboard.score;
			gap.OnTriggerEnter(p.Car.collider);
			// Once 160 frames (3.2 s) have passed, the gap scores 25 again, but gapCount stays 2
			// because each gap counts only once toward the bonus.
			Assert.Equal(score + 25, Scoreboard.score);
			Assert.Equal(2, Scoreboard.gapCount);
			// Restart clears the found gaps, so the bonus is paid again after the level is
			// restarted.
			p.Do(Play.MenuZone, "click 640 500", "run 3", Play.StartPlaying, "axis Vertical 1");
			Assert.DoesNotContain("You found all gaps", p.Do("run 320", "screen"));
			Assert.Contains("text Text: \"You found all gaps! 1000 points\"", p.Do("run 100", "screen"));
		}
	}
}

public class EventTests
{
	/// <summary>
	/// Keeps only the text-mesh lines of a screen dump.
	/// </summary>
	static string Texts(string screen)
	{
		return string.Join("\n", screen.Split('\n').Where(l => l.StartsWith("text ")));
	}

	[Fact]
	public void ARandomEventStartsAfterFifteenSecondsAndAWinPaysOut()
	{
		using (var p = new Play().ToMenu().ToLevel(Play.Desert, Play.RandomEvents))
		{
			// At 0.02 s a frame, 740 frames is 14.8 s, which is before the fifteen-second start;
			// 30 more frames bring the time to 15.4 s.
			Assert.DoesNotContain("EventText", p.Do("run 740", "screen"));
			string s = Texts(p.Do("run 30", "screen"));
			Assert.Contains("text Text: \"Coin event! Collect 15 coins\"", s);
			// The event text is drawn in three coloured runs: red label, yellow goal, red count.
			Assert.Contains("text EventText: \"Event: Collect 15 coins\nCollected coins: 0\" size 1, colours RGBA(1.000, 0.000, 0.000, 1.000) \"Event: \", RGBA(1.000, 0.922, 0.016, 1.000) \"Collect 15 coins\nCollected coins: \", RGBA(1.000, 0.000, 0.000, 1.000) \"0\"", p.Screen);
			// The timer reads about four minutes (3:5x or 4:0x).
			Assert.Matches("EventTime: \"[34]:[05]\\d\"", s);
			p.Do("axis Vertical 1", "run 150", "axis Vertical 0");
			s = Texts(p.Screen);
			Assert.Matches("Text: \"You collected 1\\d of 40 coins!\"", s);
			Assert.Contains("Text: \"You won 25 crashdrive credits!\"", s);
			Assert.Contains("Score: 1000\"", s);
			// A win adds 25 credits to the 100 that a new game starts with.
			Assert.Contains("CDcredits = 125", p.Do("prefs"));
			Assert.DoesNotContain("StopAllEvents", p.Do("run 400"));
			// The event ends between 400 and 520 frames (8 to 10.4 s) after the win.
			Assert.Contains("StopAllEvents", p.Do("run 120"));
		}
	}

	[Fact]
	public void AnEventThatTimesOutFailsWithoutPointsAndTheNextFollows()
	{
		using (var p = new Play().ToMenu().ToLevel(Play.Desert, Play.RandomEvents))
		{
			p.Do("run 770");
			Assert.Contains("\"Coin event! Collect 15 coins\"", p.Screen);
			// At 0.2 s a frame, 1200 frames cover 240 s, which runs past the roughly four-minute
			// timer.
			Engine.FrameStep = 0.2f;
			string s = p.Do("run 1200", "screen");
			Engine.FrameStep = 0.02f;
			Assert.Contains("\"Not enough coins collected. Event failed.\"", s);
			Assert.Contains("Score: 0\"", s);
			// A failed event leaves the credits at 100.
			Assert.Contains("CDcredits = 100", p.Do("prefs"));
			Assert.Contains("StopAllEvents", p.Do("run 520"));
		}
	}

	[Fact]
	public void AWonChallengeIsStoredAndTheGameReturnsToTheChallengeList()
	{
		using (var p = new Play().ToMenu())
		{
			p.ToLevel(Play.Desert, Play.Score1000).Do("run 99");
			Assert.Contains("\"Score event! Gain 1000 points\"", p.Screen);
			string s = p.Do("axis Vertical 1", "run 430", "axis Vertical 0", "screen");
			Assert.Contains("\"You completed the challenge!\"", s);
			// The game pauses on the completion message and then goes back to the main menu after
			// about 150 to 210 frames.
			Assert.Contains("time scale 0", s);
			Assert.Contains("Desert (scene 2)", p.Do("run 150", "screen"));
			s = p.Do("run 60", "screen");
			Assert.Contains("MainMenu (scene 1)", s);
			// The challenge button is marked completed, and the win is stored under challenge_2_7.
			Assert.Matches("button \"1000\".*\\n.*<completed>", s);
			Assert.Contains("challenge_2_7 = 1", p.Do("prefs"));
		}
	}

	[Fact]
	public void ACheckpointChallengeIsWonByPassingEveryCheckpoint()
	{
		using (var p = new Play().ToMenu())
		{
			p.ToLevel(Play.Desert, Play.Checkpoints4).Do("run 99");
			// The checkpoint challenge starts its timer just under four minutes.
			Assert.Contains("EventTime: \"3:5", p.Screen);
			string s = p.Do("axis Vertical 1", "run 220", "screen");
			Assert.Contains("\"You passed all checkpoints!\"", s);
			Assert.Contains("\"You completed the challenge!\"", s);
			Assert.Contains("challenge_2_4 = 1", p.Do("prefs"));
		}
	}

	[Fact]
	public void APurpleGapIsWonByJumpingIt()
	{
		// With 9 as the second argument, the random event drawn is the purple gap, not the coin
		// event.
		using (var p = new Play(null, 9).ToMenu().ToLevel(Play.Desert, Play.RandomEvents))
		{
			string s = p.Do("run 770", "screen");
			Assert.Contains("\"Purple gap! Find and jump the purple gap\"", s);
			Assert.Equal(2, s.Split('\n').Count(l => l.StartsWith("look GAP/Post: gapPurple")));
			s = p.Do("axis Vertical 1", "run 330", "screen");
			Assert.Contains("\"You jumped the purple gap!\"", s);
			Assert.Contains("Score: 1025\"", s);
			// After the jump, the purple posts go back to their usual look.
			Assert.DoesNotContain("gapPurple", s);
			Assert.Contains("CDcredits = 125", p.Do("prefs"));
		}
	}

	[Fact]
	public void AFailedChallengeIsNotStored()
	{
		using (var p = new Play().ToMenu())
		{
			p.ToLevel(Play.Desert, Play.Score1000).Do("run 59");
			Engine.FrameStep = 0.2f;
			// 880 frames at 0.2 s is 176 s, long enough for the score challenge to fail.
			p.Do("run 880");
			Engine.FrameStep = 0.02f;
			string s = string.Empty;
			for (int i = 0; i < 30; i++) s += p.Do("run 20", "screen");
			Assert.Contains("\"Only 0 of 1000 points gained. Event failed.\"", s);
			Assert.Contains("\"You failed the challenge!\"", s);
			// After a failure the game shows the mode selection window again, and nothing is
			// stored.
			Assert.Contains("gui window \"Select a game mode", p.Screen);
			Assert.DoesNotContain("challenge_2_7", p.Do("prefs"));
		}
	}
}

public class GameMenuTests
{
	[Fact]
	public void TheInGameMenuPausesAndOffersHelpOptionsRestartAndExit()
	{
		// totalPlayTime starts at 100 so the later check can see it grow.
		using (var p = new Play(() => PlayerPrefs.SetString("totalPlayTime", "100")).ToMenu().ToLevel(Play.Desert, Play.FreeRoam))
		{
			p.Do("run 50", Play.MenuZone);
			string s = p.Screen;
			Assert.Contains("time scale 0", s);
			// The open menu pauses the game and mutes the listener; closing it brings back volume
			// 1.
			Assert.Equal(0f, AudioListener.volume);
			foreach (var b in new[] { "Help", "Options", "Exit to menu", "Restart", "Close menu" }) Assert.Contains("gui button \"" + b + "\"", s);
			p.Do("click 640 130", "run 1");
			Assert.Contains("gui texture <freeroahelp>", p.Screen);
			p.Do(Play.StartPlaying, "run 1");
			Assert.Contains("time scale 1", p.Screen);
			Assert.Equal(1f, AudioListener.volume);
			// Opens Options, sets the volume to 0 and switches to tilt controls, and both are
			// saved.
			p.Do(Play.MenuZone, "click 640 230", "run 1", "click 750 400", "run 1", "click 450 600", "run 1");
			Assert.True(GameMenuEz.SP.tiltControls.activeSelf);
			Assert.False(GameMenuEz.SP.slideControls.activeSelf);
			string prefs = p.Do("prefs");
			Assert.Contains("volume = 0", prefs);
			Assert.Contains("useSlide = 0", prefs);
			p.Do("click 600 200", "run 1");
			Assert.Contains("time scale 1", p.Screen);
			// The saved volume of 0 still applies after the menu closes.
			Assert.Equal(0f, AudioListener.volume);
			// Restart reloads the level paused, with its help picture.
			p.Do(Play.MenuZone, "click 640 500", "run 3");
			s = p.Screen;
			Assert.Matches("Desert \\(scene 2\\).*time scale 0", s);
			Assert.Contains("gui texture <freeroahelp>", s);
			// Exit to menu goes back to scene 1 and adds the played time to totalPlayTime.
			p.Do(Play.StartPlaying, "run 150", Play.MenuZone, "click 640 400", "run 2");
			Assert.Contains("MainMenu (scene 1)", p.Screen);
			Assert.Contains("totalPlayTime = 103", p.Do("prefs"));
		}
	}
}

public class SceneryTests
{
	[Fact]
	public void ZeroTogglesTheFiguresAndTheQualityFollowsTheFpsUnlessAutoOptimizeIsOff()
	{
		using (var p = new Play().ToMenu().ToLevel(Play.Desert, Play.FreeRoam))
		{
			p.Do("press 0", "run 30");
			// At 0.02 s a frame the counter reads a steady 50 fps.
			Assert.Contains("guitext FPSCounter: \"Press 0 to hide\nLowest:50 Highest:50\nLast:50 Avg:", p.Screen);
			p.Do("press 0");
			Assert.DoesNotContain("guitext FPSCounter", p.Screen);
			// At a steady 50 fps, the adjuster raises the quality one step at a time, from Good to
			// Beautiful and then to Fantastic, within 2300 frames (46 s).
			string log = p.Do("run 2300");
			int beautiful = log.IndexOf("Quality Adjuster: higher settings, now:Beautiful/6");
			Assert.InRange(log.IndexOf("Quality Adjuster: higher settings, now:Fantastic/6"), beautiful + 1, log.Length);
			Assert.Equal(QualityLevel.Fantastic, QualitySettings.currentLevel);
		}
		// With autoOptimize at 0 the adjuster stays silent, and the level keeps the starting
		// level, Good.
		using (var p = new Play(() => PlayerPrefs.SetInt("autoOptimize", 0)).ToMenu().ToLevel(Play.Desert, Play.FreeRoam))
		{
			Assert.DoesNotContain("Quality Adjuster", p.Do("run 600"));
			Assert.Equal(QualityLevel.Good, QualitySettings.currentLevel);
		}
	}

	[Fact]
	public void ASlowCardLowersDetailAndQualityAndTurnsOffTheGlowOnEachLoad()
	{
		using (var p = new Play().ToMenu())
		{
			// A slow card name lowers the quality to Fast, cuts terrain detail and turns off the
			// glow when the level loads.
			p.Do("set gpu Intel | Mobile Intel GMA 950");
			p.ToLevel(Play.Desert, Play.FreeRoam);
			string s = p.Screen;
			Assert.Contains("quality Fast", s);
			Assert.Contains("terrain Terrain: pixel error 25, trees 1250, billboards 18, details 0", s);
			Assert.Contains("glow off", s);
			// Without a detection shader the card's name is still checked.
			((StaticPerformanceOptimization)UnityEngine.Object.FindObjectOfType(typeof(StaticPerformanceOptimization))).shaderDetectFragmentPrograms = null;
			Assert.Contains("Slow Intel card detected", p.Do("send PerformanceOptimizer OnLevelWasLoaded"));
		}
		using (var p = new Play().ToMenu())
		{
			// A card without the needed shader support also loses the glow.
			p.Do("set shader off");
			p.ToLevel(Play.Desert, Play.FreeRoam);
			Assert.Contains("glow off", p.Screen);
		}
		using (var p = new Play().ToMenu())
		{
			// A fast card keeps full terrain detail and the glow.
			p.Do("set gpu NVIDIA | NVIDIA GeForce GTX 960");
			p.ToLevel(Play.Desert, Play.FreeRoam);
			Assert.Contains("terrain Terrain: pixel error 5, trees 5000", p.Screen);
			Assert.Contains("glow on", p.Screen);
		}
	}

	[Fact]
	public void CloudsScrollNameTagsFaceTheCameraAndGuiScalingFollowsTheScreen()
	{
		using (var p = new Play().ToMenu())
		{
			// On an 800 by 480 screen the start button is at 400,430, and the GUI scales down: the
			// score text is size 18 and the boost button is 80 wide.
			p.Do(Play.PlayNow, "run 2", Play.Desert, "run 20", Play.FreeRoam, "set screen 800 480", "run 5", "click 400 430", "run 1");
			Assert.Contains("time scale 1", p.Screen);
			Assert.Contains("text Score: \"Score: 0\" size 18", p.Screen);
			Assert.Equal(80f, GameMenuEz.SP.boostButton.width);
			Assert.Matches("look DesertLevel\\(Clone\\)/Billboard: billboardFrame \\(Instance\\) tint 1 alpha 1 offset \\(0\\.0, 0\\.0\\), billboardImage \\(Instance\\) <ad(Cars|Drinks|Tyres)>", p.Screen);
			p.Do("run 50");
			var clouds = (Clouds)UnityEngine.Object.FindObjectOfType(typeof(Clouds));
			// The cloud texture scrolls at scrollSpeed per second along y, and it has also moved
			// along x.
			Assert.Equal(Time.time * clouds.scrollSpeed, clouds.renderer.material.mainTextureOffset.y, 1);
			Assert.True(clouds.renderer.material.mainTextureOffset.x > 0.3f);
			p.Do("photon join Bob", "run 3");
			Transform tag = GameSetup.SP.GetPlayerList().Cast<PlayerInfo>().Single(i => i.name == "Bob").transform.Find("playerName/rotatedName");
			Vector3 toCamera = (Camera.main.transform.position - tag.position).normalized;
			// The remote player's name tag is turned to face the camera.
			Assert.True(Vector3.Dot(tag.forward, toCamera) > 0.99f);
		}
	}

	[Fact]
	public void NetworkCallbacksWorkOffline()
	{
		using (var p = new Play().ToMenu().ToLevel(Play.Desert, Play.FreeRoam))
		{
			p.Do("photon join Bob", "run 2");
			PlayerInfo bob = GameSetup.SP.GetPlayerList().Cast<PlayerInfo>().Single(i => i.name == "Bob");
			// A remote car is named after the car prefab plus Remote and a number; it moves by
			// NetworkRigidbody and does not count as the player's car.
			Assert.Matches("^Car48\\(Clone\\)Remote[1-9]$", bob.transform.name);
			Assert.True(((MonoBehaviour)bob.transform.GetComponent("NetworkRigidbody")).enabled);
			Assert.False(bob.transform.GetComponent<Car>().playerCar);
			Assert.Contains("mesh " + bob.transform.name + "/rotatedName: \"Bob\"", p.Screen);
			// The local car has no name tag, and its NetworkRigidbody is off.
			Assert.Null(p.Car.transform.Find("playerName"));
			Assert.False(((MonoBehaviour)p.Car.GetComponent("NetworkRigidbody")).enabled);
			p.Do("photon leave Bob", "run 1");
			// After the player leaves, the car is destroyed, and only the local player stays in
			// the list.
			Assert.False(bob.transform);
			Assert.Single(GameSetup.SP.GetPlayerList());

			// A lost connection removes the remote players and unregisters the host, leaving one
			// player and one car.
			p.Do("photon join Ann", "send GameSetup OnDisconnectedFromServer LostConnection", "run 60");
			Assert.Contains("[MasterServer] UnregisterHost", p.Do("run 1") + p.Do("photon join Cy", "send GameSetup OnDisconnectedFromServer LostConnection", "run 60"));
			Assert.Single(GameSetup.SP.GetPlayerList());
			Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Car)));

			// The room callbacks add the local player once again and keep the existing car as its
			// transform.
			string log = p.Do("send GameSetup OnJoinedRoom", "send GameSetup OnCreatedRoom", "run 2");
			Assert.DoesNotContain("OnJoined", log);
			Assert.Contains("addplayer", log);
			Assert.Equal(p.Car.transform, GameSetup.SP.localPlayerInfo.transform);
		}
	}
}

public class ChatTests
{
	static string[] Lines(string screen)
	{
		// Chat lines are the GUI labels at x 430, inside the chat window.
		return screen.Split('\n').Where(l => l.StartsWith("gui label") && l.Contains("@430,")).ToArray();
	}

	[Fact]
	public void EnterFocusesTheChatAndPostsTheLineWhileKeysLeaveTheCarAlone()
	{
		using (var p = new Play().ToMenu().ToLevel(Play.Desert, Play.FreeRoam))
		{
			p.Do("run 100");
			Assert.Contains("gui window \"\" @430,10 420x160", p.Screen);
			p.Do("press return", "type hello");
			Assert.True(Chat.usingChat);
			Assert.Contains("gui textfield* \"hello\"", p.Screen);
			float y = p.Car.transform.position.y;
			// While the chat has focus, R and C are typed into the chat and leave the car and
			// camera unchanged.
			p.Do("press r", "press c");
			Assert.Equal(y, p.Car.transform.position.y, 2);
			Assert.Null(Camera.main.transform.parent);
			p.Do("press return", "run 1");
			Assert.False(Chat.usingChat);
			string s = p.Screen;
			Assert.Single(Lines(s));
			// The posted line is drawn as a grey "You:" run, then the text 32 pixels to its right.
			Assert.Contains("gui label \"You:\" @430,120 395x15 RGBA(0.902, 0.902, 0.902, 1.000)", s);
			Assert.Contains("gui label \" hello\" @462,120", s);
			Assert.Contains("gui textfield \"\"", s);
			// Return gives the chat focus again.
			p.Do("press return");
			Assert.True(Chat.usingChat);
		}
	}

	[Fact]
	public void LongLinesAreCutAndSplitAndOnlySixAreKept()
	{
		using (var p = new Play().ToMenu().ToLevel(Play.Desert, Play.FreeRoam))
		{
			// A 150-character line is cut into 71 characters, then three spaces and the next 69
			// (29 a, 40 b); the last 10 b's are not shown.
			p.Do("send Chat addGameChatMessage " + new string('a', 100) + new string('b', 50), "run 1");
			string[] lines = Lines(p.Screen);
			Assert.Equal(2, lines.Length);
			Assert.Equal(new string('a', 71), lines[0].Split('"')[1]);
			Assert.Equal("   " + new string('a', 29) + new string('b', 40), lines[1].Split('"')[1]);
			// Five more lines make seven, and only six are kept, so the first piece of the long
			// line is dropped.
			for (int i = 1; i <= 5; i++) p.Do("send Chat postRecord line" + i);
			p.Do("run 1");
			lines = Lines(p.Screen);
			Assert.Equal(6, lines.Length);
			Assert.StartsWith("gui label \"   " + new string('a', 29), lines[0]);
			Assert.StartsWith("gui label \"Youline1\" @430,56", lines[1]);
			// Rows are 16 pixels apart, so the five new lines run from y 56 to y 120.
			Assert.StartsWith("gui label \"Youline5\" @430,120", lines[5]);
		}
	}
}
