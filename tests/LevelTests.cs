using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs L1-L14: the two levels, run from the start through the menu.</summary>
public class LevelTests
{
	static Play Desert(string mode = Play.FreeRoam) { return new Play().ToMenu().ToLevel(Play.Desert, mode); }

	[Fact]
	public void L1_TheLevelStartsPausedWithItsHelpAndTheCarAtASpawnPoint()
	{
		using (var p = new Play().ToMenu())
		{
			p.Do(Play.PlayNow, "run 2", Play.Desert, "run 20", Play.FreeRoam, "run 3");
			Assert.False(LoadLevelPrefab.loadedLevel);
			p.Do("run 1");
			Assert.True(LoadLevelPrefab.loadedLevel);
			string s = p.Screen;
			Assert.Contains("Desert (scene 2)", s);
			Assert.Contains("time scale 0", s);
			Assert.Contains("gui texture <freeroahelp>", s);
			Assert.Matches("body Car48\\(Clone\\): at \\((0|10)\\.0, 0\\.5, 0\\.0\\)", s);
			Assert.Contains("car Car48(Clone) (you)", s);
			p.Do(Play.StartPlaying, "run 100");
			Assert.Contains("time scale 1", p.Screen);
			Vector3 behind = p.Car.transform.position - Camera.main.transform.position;
			Assert.InRange(behind.z, 6f, 9f);
		}
	}

	[Fact]
	public void L2_KeysDriveAndSteerTheCarWhileTheGaugesFollow()
	{
		using (var p = new Play(() => PlayerPrefs.SetInt("useSlide", 0)).ToMenu().ToLevel(Play.Desert, Play.FreeRoam))
		{
			Car car = p.Car;
			p.Do("axis Vertical 1", "run 150");
			Assert.True(car.transform.position.z > 20f);
			Assert.True(car.audio.pitch > 0.6f);
			Assert.True(Camera.main.fieldOfView > 62f);
			p.Do("axis Horizontal -1", "run 50");
			Assert.InRange(car.transform.eulerAngles.y, 200f, 350f);
			p.Do("press c", "press c");
			Assert.Equal(car.transform, Camera.main.transform.parent);
			p.Do("press Fire2");
			Assert.Contains("sound horn: horn", p.Screen);
		}
	}

	[Fact]
	public void L3_SlideZonesDriveAndBoostDrainsAndRefills()
	{
		using (var p = Desert())
		{
			Car car = p.Car;
			p.Do("run 400", "touch 1100 600", "run 50");
			Assert.True(car.rigidbody.velocity.z > 3f);
			float full = car.speedBoost;
			p.Do("touch 1100 450", "run 25");
			Assert.True(car.speedBoost < full - 0.4f);
			Assert.Contains("flames on", p.Screen);
			Assert.Equal(car.speedBoost / car.maxSpeedBoostTime, GameMenuEz.SP.boostBar.Value, 2);
			float drained = car.speedBoost;
			p.Do("touch 100 800 1100 600", "run 50");
			Assert.True(car.speedBoost > drained);
			Assert.Contains("flames off", p.Screen);
			Assert.InRange(car.transform.eulerAngles.y, 200f, 350f);
		}
	}

	[Fact]
	public void L3_TiltModeUsesTheGasAndBoostButtonsAndTiltSpinsTheCarInTheAir()
	{
		using (var p = new Play(() => PlayerPrefs.SetInt("useSlide", 0)).ToMenu().ToLevel(Play.Desert, Play.FreeRoam))
		{
			Car car = p.Car;
			p.Do("button GasButton hold", "run 200", "button GasButton release");
			Assert.True(car.transform.position.z > 15f);
			float boost = car.speedBoost;
			p.Do("button BoostButton hold", "run 10", "button BoostButton release");
			Assert.True(car.speedBoost < boost);
			p.Do("run 15");
			Quaternion before = car.transform.rotation;
			p.Do("tilt 0 -1 0", "run 20");
			Assert.True(Quaternion.Angle(before, car.transform.rotation) > 25f);
		}
	}

	[Fact]
	public void L4_ResetByKeyOrZoneOncePerTwoSecondsAndNotWithTheMenuOpen()
	{
		using (var p = Desert())
		{
			Car car = p.Car;
			p.Do("run 150");
			float ground = car.transform.position.y;
			p.Do("press r");
			Assert.True(car.transform.position.y > ground + 2f);
			float lifted = car.transform.position.y;
			p.Do("run 20", "press r");
			Assert.True(car.transform.position.y < lifted);
			p.Do("run 150", Play.ResetZone);
			Assert.True(car.transform.position.y > ground + 2f);
			p.Do("run 150", Play.MenuZone, Play.ResetZone);
			Assert.True(car.transform.position.y < ground + 1f);
		}
	}

	[Fact]
	public void L4_TheRespawnTriggerAndTheStuckHint()
	{
		using (var p = Desert())
		{
			Car car = p.Car;
			p.Do("axis Vertical 1", "run 225", "tilt 0 -1 0", "run 30", "tilt 0 0 0", "axis Vertical 0", "run 300");
			Assert.True(car.transform.up.y < -0.7f);
			Assert.Contains("\"Stuck? Press R to reset your car\"", p.Screen);
			p.Do("press r", "run 100", "axis Vertical 1");
			bool fell = false, back = false;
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
	public void L5_JumpsAndFlipsScoreAndTheBestScoreIsSaved()
	{
		using (var p = Desert())
		{
			string all = string.Empty;
			p.Do("axis Vertical 1", "run 225", "tilt 0 -1 0", "run 40", "tilt 0 0 0");
			for (int i = 0; i < 20; i++) all += p.Do("run 10", "screen");
			Assert.Contains("\"New best air time: ", all);
			Assert.Matches("\"New best flip: \\d+(\\.\\d)? degrees!\"", all);
			Assert.Contains("sound Car48(Clone): crash3", all);
			int score = Scoreboard.score;
			Assert.True(score > 1025);
			Assert.Contains("bestscore2 = " + score, p.Do("prefs"));
			Assert.Contains("\"Press the spacebar for a speedboost!\"", p.Do("run 600", "screen"));
		}
	}

	[Fact]
	public void L6_AGapScoresOnceTurnsGreenAndFindingThemAllGivesTheBonus()
	{
		using (var p = Desert())
		{
			string s = p.Do("axis Vertical 1", "run 320", "screen");
			Assert.Contains("text Text: \"Ramp gap!\"", s);
			Assert.Contains("text Text: \"You found all gaps! 1000 points\"", s);
			Assert.Contains("text Score: \"Score: 1025\"", s);
			Assert.Equal(2, s.Split('\n').Count(l => l.StartsWith("look GAP/Post: gapGreen")));
			Assert.Equal(1, Scoreboard.gapCount);
		}
	}
}
