/*
 * Drives the game through Play, which starts each run from a fresh PlayerPrefs file, feeds in
 * typed commands and exposes the printed log, the screen dump and the saved prefs for the
 * assertions. Each test creates its own Play in a using block, so its prefs file is deleted when
 * the test ends. An optional setup action writes prefs before the game starts, and ToMenu gets
 * past the welcome screen. Most checks read text that appears only after enough "run" steps, so
 * the run counts before each assertion matter.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The main menu, run from the start.</summary>
public class MenuTests
{
	/// <summary>
	/// Whole days since the Unix epoch in UTC, the form the game stores under "lastday"; for
	/// example, 1,700,000,000 seconds divided by 86400 gives 19675 after integer division.
	/// </summary>
	static int Today { get { return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds / 86400; } }

	[Fact]
	public void FirstStartGivesTheWelcomeAndTheMenu()
	{
		// No setup action, so the game sees empty prefs, as on a first launch.
		using (var p = new Play())
		{
			p.Do("run 10");
			Assert.Contains("gui window \"Welcome!\"", p.Screen);
			// Continue closes the welcome window, and three more steps later the menu shows the
			// starting 100 credits.
			p.Do(Play.Continue, "run 3");
			string s = p.Screen;
			Assert.Contains("gui label \"100\"", s);
			Assert.Contains("\"Unlocked 3/45 cars\"", s);
			Assert.Contains("\"Challenges done: 0/18\"", s);
			Assert.Contains("\"Best score: 0\"", s);
			Assert.Contains("body Car48(Clone): at (0.0, ", s);
			Assert.Contains("CDcredits = 100", p.Do("prefs"));
		}
	}

	[Fact]
	public void AnEarlierDayGivesFiftyCreditsAndTheWelcomeBack()
	{
		// The last day was three days ago and 20 credits were stored; the expected 70 means a
		// later day adds 50.
		using (var p = new Play(() => { PlayerPrefs.SetString("lastday", (Today - 3) + ""); PlayerPrefs.SetString("CDcredits", "20"); }))
		{
			p.Do("run 10");
			Assert.Contains("gui window \"Welcome back!\"", p.Screen);
			Assert.Contains("CDcredits = 70", p.Do("prefs"));
		}
	}

	[Fact]
	public void TheSameDayGivesNothingAndALaterDayTakesEverything()
	{
		// With the same day stored, no window opens and the 20 credits stay unchanged.
		using (var p = new Play(() => { PlayerPrefs.SetString("lastday", Today + ""); PlayerPrefs.SetString("CDcredits", "20"); }))
		{
			p.Do("run 10");
			Assert.DoesNotContain("gui window", p.Screen);
			Assert.Contains("CDcredits = 20", p.Do("prefs"));
		}
		// A second Play gets its own new prefs file, so nothing carries over from the first block.
		using (var p = new Play(() =>
		{
			// A last day two days in the future is expected to log the cheater error, zero the
			// credits, empty the unlocked list and reset "lastday" to today.
			PlayerPrefs.SetString("lastday", (Today + 2) + "");
			PlayerPrefs.SetString("CDcredits", "500");
			PlayerPrefs.SetString("unlockedcars", "0#2#3");
		}))
		{
			string log = p.Do("run 10");
			Assert.Contains("Error: CHEATER", log);
			string prefs = p.Do("run 10", "prefs");
			Assert.Contains("CDcredits = 0", prefs);
			Assert.Contains("unlockedcars = \n", prefs);
			Assert.Contains("lastday = " + Today, prefs);
			Assert.Contains("\"Unlocked 3/45 cars\"", p.Screen);
		}
	}

	[Fact]
	public void TheGarageListsAClassCheapestFirstAndTheSelectedCarIsDriven()
	{
		using (var p = new Play().ToMenu())
		{
			// Opens the garage, waits 60 steps, then clicks the class tab at 615,27.
			p.Do(Play.ChangeCar, "run 60", "click 615 27", "run 2");
			string s = p.Screen;
			Assert.Contains("gui label \"Compact\" @38,180", s);
			// Car5 must follow car1 with a lock and the price "50", and the next pattern fixes the
			// order car5, car2, car3, car4.
			Assert.Matches("button <car1>[^\\n]*\\n(.*\\n)?gui button <car5>.*\\n.*<lock>.*\\n.*\"50\"", s);
			Assert.Matches("car5>(.|\\n)*car2>(.|\\n)*car3>(.|\\n)*car4>", s);
			// Clicking the locked car previews it dimmed (tint 0.15) with a buy button, without
			// buying it.
			p.Do("click 320 300", "run 5");
			s = p.Screen;
			Assert.Contains("\"Wild Rider\"", s);
			Assert.Contains("gui button \"Buy for 50 credits\"", s);
			Assert.Contains("body Car5(Clone)", s);
			Assert.Contains("look Car5(Clone)/Body: paint5 (Instance) tint 0.15 alpha 1", s);
			// Picks car 1 and confirms at 1000,720; the saved carInt then decides which car the
			// level spawns as the player's.
			p.Do("click 100 300", "run 5", "click 1000 720", "run 2");
			Assert.Contains("carInt = 1", p.Do("prefs"));
			p.ToLevel(Play.Desert, Play.FreeRoam);
			Assert.Contains("car Car1(Clone) (you)", p.Screen);
		}
	}

	[Fact]
	public void BuyingACarTakesItsPriceUnlocksSavesAndSelectsIt()
	{
		using (var p = new Play().ToMenu())
		{
			p.Do(Play.ChangeCar, "run 60", "click 615 27", "run 2", "click 320 300", "run 5");
			// The buy button at 1000,700 takes 50 of the 100 credits, adds 5 to the unlocked list
			// and raises the tint to 1.
			string log = p.Do("click 1000 700", "run 5");
			Assert.Contains("[SpilAPI] TrackEventDetailed BoughtCar NewTotalUnlockedCars=4 (4)", log);
			string prefs = p.Do("prefs");
			Assert.Contains("CDcredits = 50", prefs);
			Assert.Contains("unlockedcars = 0#1#5#6#48", prefs);
			Assert.Contains("carInt = 5", prefs);
			Assert.Contains("sound MainMenu: bought", p.Screen);
			Assert.Contains("look Car5(Clone)/Body: paint5 (Instance) tint 1 alpha 1", p.Screen);
		}
	}

	[Fact]
	public void TooFewCreditsOnTheServerShowsTheNotEnoughCreditsWindow()
	{
		using (var p = new Play().ToMenu())
		{
			p.Do(Play.ChangeCar, "run 60", "click 615 27", "run 2", "click 320 300", "run 5");
			// Storing 10 credits just before the click makes the price of 50 unaffordable, so car
			// 5 must stay out of the prefs.
			p.Do("store CDcredits 10", "click 1000 700", "run 3");
			Assert.Contains("gui window \"Not enough credits\"", p.Screen);
			Assert.DoesNotContain("#5", p.Do("prefs"));
		}
	}

	[Fact]
	public void SoundAndSteeringOptionsAreSaved()
	{
		using (var p = new Play().ToMenu())
		{
			p.Do(Play.Options, "run 1");
			Assert.Contains("gui window \"Options", p.Screen);
			// The two clicks turn the volume and slide steering off; the volume also reaches
			// AudioListener directly.
			p.Do("click 700 320", "run 1", "click 400 500", "run 1");
			string prefs = p.Do("prefs");
			Assert.Contains("volume = 0", prefs);
			Assert.Contains("useSlide = 0", prefs);
			Assert.Equal(0f, AudioListener.volume);
		}
	}

	[Fact]
	public void PickingALevelShowsItsChallengesAndAChallengeLoadsIt()
	{
		// Marks challenge 3_1 done and sets a best score of 777 before the game starts.
		using (var p = new Play(() => { PlayerPrefs.SetInt("challenge_3_1", 1); PlayerPrefs.SetInt("bestscore3", 777); }).ToMenu())
		{
			p.Do(Play.PlayNow, "run 2", Play.Green, "run 3");
			Assert.Matches("guitexture MainMenu: <none> alpha 0\\.[0-7]", p.Screen);
			p.Do("run 20");
			string s = p.Screen;
			Assert.Contains("guitexture Background: <greenBG>", s);
			// The 15 challenge shows as completed, 25 as open and 35 as locked with a locked
			// trophy.
			Assert.Matches("button \" 15 \".*\\n.*<completed>", s);
			Assert.Matches("button \" 25 \".*\\n.*<none>", s);
			Assert.Matches("button \" 35 \".*\\n.*<lock>\\s.*\\n.*<trophyLocked>", s);
			Assert.Contains("gui button \" 5 \"", s);
			// Clicking the locked 35 challenge must leave the game in menu scene 1.
			p.Do(Play.Coins35, "run 2");
			Assert.Contains("MainMenu (scene 1)", p.Screen);
			p.Do("click 700 770", "run 2", "click 700 770", "run 2");
			Assert.Contains("\"Best score: 777\"", p.Screen);
			// Choosing the 15 coin challenge logs StartGame_Coins and loads Green with its coin
			// help; the prefs record challenge 1 with parameter 15.
			Assert.Contains("[SpilAPI] TrackEvent StartGame_Coins\n", p.Do(Play.PlayNow, "run 2", Play.Green, "run 20", Play.Coins15, "run 3"));
			s = p.Screen;
			Assert.Contains("Green (scene 3)", s);
			Assert.Contains("gui texture <coinshelp>", s);
			string prefs = p.Do("prefs");
			Assert.Contains("currentChallenge = 1", prefs);
			Assert.Contains("challengeParameter = 15", prefs);
			Assert.True(GameSetup.RUNEVENTS);
		}
	}

	[Fact]
	public void MoreGamesTracksAndOpensTheSdkPageOrTheStore()
	{
		using (var p = new Play().ToMenu())
		{
			string log = p.Do(Play.MoreGames);
			Assert.Contains("[SpilAPI] TrackEvent MoreGamesClicked", log);
			Assert.Contains("[SpilAPI] ShowMoreGames", log);
			p.Do("set platform Android");
			log = p.Do(Play.MoreGames);
			Assert.Contains("[Application] OpenURL http://www.amazon.com/gp/mas/dl/android", log);
			Assert.DoesNotContain("ShowMoreGames", log);
		}
	}

	[Fact]
	public void WindowsReachedBySwitchMenuGoBackAndShiftCAddsCredits()
	{
		using (var p = new Play().ToMenu())
		{
			// Each entry reads "menu name|window title|click that goes back"; an empty title means
			// the check looks for a Back button instead.
			var windows = new[] { "credits|Credits|click 100 40", "cdcredits|About credits|click 100 40", "needslogin|Welcome!|click 600 780",
				"selectSPMP|Select a game mode|click 600 650", "selectmultiplayer|Select a game mode|click 600 650", "advanced||click 100 40" };
			foreach (var w in windows)
			{
				var part = w.Split('|');
				p.Do("send MainMenu SwitchMenu " + part[0], "run 1");
				Assert.Contains(part[1] == "" ? "gui button \"Back\"" : "gui window \"" + part[1], p.Screen);
				p.Do(part[2], "run 1");
				Assert.Contains("\"Play now\"", p.Screen);
			}
			// Shift+C adds 1000 to the starting 100 credits.
			p.Do("hold left shift", "press c", "release left shift");
			Assert.Contains("CDcredits = 1100", p.Do("prefs"));
		}
	}

	[Fact]
	public void AdsSkipTheFirstChanceThenWaitFiveMinutesFromTheLastOne()
	{
		using (var p = new Play().ToMenu())
		{
			// Seconds from tick count; storing now minus 301 puts the last ad just over five
			// minutes back.
			long now = DateTime.Now.Ticks / 10000000;
			Assert.Contains("HasIgnoredChartBoost = 1", p.Do("prefs"));
			Assert.False(MINEVELChartboost.SP.PollChartBoost());
			p.Do("store lastChartBoost " + (now - 301));
			Assert.True(MINEVELChartboost.SP.PollChartBoost());
			// Closing an interstitial restarts the wait, so the poll fails again.
			p.Do("send Chartboost didCloseInterstitialEvent Default");
			Assert.False(MINEVELChartboost.SP.PollChartBoost());
		}
	}

	[Fact]
	public void PageMessagesSetTheUserAndRefreshTheMoney()
	{
		using (var p = new Play().ToMenu())
		{
			p.Do("send APIFunctions DropMessage SetUID;42");
			Assert.Equal("42", APIFunctions.uid);
			p.Do("send APIFunctions DropMessage SetName;Guest");
			Assert.Matches("playerName = Player \\d+", p.Do("prefs"));
			// "SetUID 7" has no semicolon and must leave the uid at 42, while refreshMoney shows
			// the 300 credits just stored.
			p.Do("send APIFunctions DropMessage SetUID 7", "store CDcredits 300", "send APIFunctions DropMessage refreshMoney;", "run 1");
			Assert.Equal("42", APIFunctions.uid);
			Assert.Contains("gui label \"300\"", p.Screen);
			p.Do("send APIFunctions DropMessage SetUID;-1");
			Assert.Contains("API init: success", p.Do("send APIFunctions DropMessage DoneSending;"));
		}
	}
}
