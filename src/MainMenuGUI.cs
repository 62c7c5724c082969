/*
 * Runs the main menu scene. Awake reads saved preferences and resets per-run game flags, Start
 * picks the opening screen, and OnGUI draws whichever screen the currentMenu string names on every
 * GUI pass. Screens change through SwitchMenu, except the options button, which sets currentMenu
 * directly; SwitchMenu also opens and closes the attached Garage component. Picking a level runs
 * the ChangeLevel coroutine, which swaps the background and stores the level number in the static
 * levelToLoad. Picking a challenge or mode writes its settings to PlayerPrefs and the static
 * GameSetup flags, and the "playnow" screen then loads levelToLoad once.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using LitJson;

public class MainMenuGUI : MonoBehaviour
{
	public static bool isIPad;
	public GUISkin skin;
	/// <summary>
	/// Static handle to this component, assigned in Awake; if several instances wake, the last one
	/// to wake is kept.
	/// </summary>
	public static MainMenuGUI SP;
	public Texture2D CDLogo;
	public Texture2D menuButtons;
	public Texture2D changeCarButton;
	public Texture2D creditsField;
	public GUIStyle nullstyle;
	private string gameFileName;
	private string gameURL;
	private string gameURL2;
	private string gameHost;
	private Camera mainCamera;
	private Transform mainCameraTransform;
	public bool notEnoughCreditsRotation;
	private Garage garage;
	public GUIStyle customButton;
	public Texture2D levelDesertSelected;
	public Texture2D levelGreenSelected;
	public Texture2D crashdriveCredit;
	private GUITexture blackFadeTexture;
	/// <summary>
	/// Nonzero when the scene was entered to change cars from a level, read once from the
	/// ChangingCarFromLevel pref. It makes Start open the garage, and it makes
	/// SwitchMenu(string.Empty) jump straight to "playnow".
	/// </summary>
	public int isInGame;
	public float gameVersion;
	/// <summary>
	/// Virtual resolution that OnGUI stretches to the real screen. The level and challenge screens
	/// and options switch it to 510x335, and the default main-menu branch restores 640x420.
	/// </summary>
	public float scaleWidth = 640f;
	public float scaleHeight = 420f;
	private string currentMenu = string.Empty;
	/// <summary>
	/// Layout size used to place controls inside the scaled GUI space; nothing here changes these
	/// when scaleWidth and scaleHeight change.
	/// </summary>
	public int widthAdjustment = 640;
	public int heightAdjustment = 420;
	private string errorMessage = string.Empty;
	private string nameInput = string.Empty;
	private float bestScore;
	private Texture2D lockImage;
	public Texture2D completedImage;
	public Texture2D trophyLockedImage;
	public Texture2D trophyImage;
	public GUITexture bgGUITexture;
	public Texture2D greenBGImage;
	public Texture2D desertBGImage;
	public AudioClip clickSound;
	/// <summary>
	/// Set after the first LoadLevel call so the repeated OnGUI passes do not start the load again.
	/// </summary>
	private bool isLoadingLevel;
	private int totalChallenges;
	private int completedChallenges;
	private static bool startedFlurry;
	/// <summary>
	/// True while ChangeLevel is running; a second ChangeLevel started during that time exits at
	/// once.
	/// </summary>
	public bool switching;
	/// <summary>
	/// True for tilt steering and false for slide; saved as the inverse in the useSlide pref.
	/// </summary>
	private bool tiltInput;
	/// <summary>
	/// Scene index loaded by the "playnow" screen. ChangeLevel is called here with 2 or 3, and 3
	/// picks the green background while any other value picks the desert one.
	/// </summary>
	public static int levelToLoad = 2;
	/// <summary>
	/// Real time when the level load was requested, kept in a static so it outlives the scene
	/// change.
	/// </summary>
	public static float levelLoadTime;
	/// <summary>
	/// One of the three conditions CanLoadLevel requires.
	/// </summary>
	public static bool gameIsNotOffline = true;
	/// <summary>
	/// Calls Resources.Load again on every access rather than caching the asset.
	/// </summary>
	public static BuildSettings buildSettings
	{
		get
		{
			return (BuildSettings)Resources.Load("BuildSettings", typeof(BuildSettings));
		}
	}
	private void Awake()
	{
		// The player name is reset to "You" on every menu load, so Start always reads back "You".
		PlayerPrefs.SetString("playerName", "You");
		GameSetup.ISMULTIPLAYER = false;
		GameSetup.RUNEVENTS = false;
		// Cleared here because only StartChallenge sets it; free roam and random-event starts
		// therefore run with challenge 0.
		PlayerPrefs.SetInt("currentChallenge", 0);
		AudioListener.volume = PlayerPrefs.GetFloat("volume", 1f);
		Time.timeScale = 1f;
		SP = this;
		this.blackFadeTexture = base.GetComponent<GUITexture>();
		this.garage = (base.GetComponent(typeof(Garage)) as Garage);
		this.lockImage = this.garage.lockImage;
		// Textures are invalidated on every menu load, but the GUI helper and the English strings
		// are set up only once per run.
		SGUI.InvalidateTextures();
		if (!Language.isInitialized)
		{
			SGUI.Init();
			Language.Init("EN", this);
		}
		// With no saved useSlide pref this default of 1 gives slide steering, so tiltInput starts
		// false.
		int defaultUseSlide = 1;
		if (SystemInfo.deviceModel.Contains("iPad"))
		{
			MainMenuGUI.isIPad = true;
		}
		this.tiltInput = (PlayerPrefs.GetInt("useSlide", defaultUseSlide) != 1);
		this.mainCamera = Camera.main;
		this.mainCameraTransform = this.mainCamera.transform;
		this.bgGUITexture.pixelInset = new Rect(0f, 0f, Screen.width, Screen.height);
		MainMenuGUI.levelToLoad = 2;
		// The coroutine waits 0.2 s before it sets levelToLoad, so the next line still reads the
		// best score for level 2. ChangeLevel later replaces it with the best score of the saved
		// level.
		base.StartCoroutine(this.ChangeLevel(PlayerPrefs.GetInt("lastLevelToLoad", 2)));
		this.bestScore = PlayerPrefs.GetInt("bestscore" + MainMenuGUI.levelToLoad, 0);
		this.isInGame = PlayerPrefs.GetInt("ChangingCarFromLevel", 0);
		// Cleared right after reading so the garage-first start happens only once per return from
		// a level.
		PlayerPrefs.SetInt("ChangingCarFromLevel", 0);
		this.CheckChallenges();
	}
	/// <summary>
	/// Opens a link in a way that fits the running platform. Desktop players, the editor and the OS
	/// X web player leave fullscreen first so the browser window is visible. Web players call
	/// window.open in the hosting page instead of Application.OpenURL.
	/// </summary>
	public static void FriendlyOpenURL(string url)
	{
		if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			Screen.fullScreen = false;
		}
		if (Application.platform != RuntimePlatform.OSXWebPlayer && Application.platform != RuntimePlatform.WindowsWebPlayer)
		{
			Application.OpenURL(url);
		}
		else
		{
			// Backslashes are doubled and single quotes escaped so the URL fits inside the
			// single-quoted JavaScript string literals below; the same string is passed as both
			// the address and the window name.
			string safeUrl = url.Replace("\\", "\\\\").Replace("'", "\\'");
			Application.ExternalEval("window.open('" + safeUrl + "','" + safeUrl + "')");
		}
	}
	public void playClickSound()
	{
		this.audio.PlayOneShot(this.clickSound);
	}
	/// <summary>
	/// Counts finished challenges for levels 2 and 3, nine each, which gives the fixed total of 18.
	/// A challenge counts as finished when its pref holds exactly 1, so 0, missing or any other
	/// value counts as not done.
	/// </summary>
	private void CheckChallenges()
	{
		this.totalChallenges = 18;
		this.completedChallenges = 0;
		int[] completedPerLevel = new int[4];
		for (int level = 2; level <= 3; level++)
		{
			for (int chal = 1; chal <= 9; chal++)
			{
				if (this.CompletedChallenge(level, chal))
				{
					this.completedChallenges++;
					completedPerLevel[level]++;
				}
			}
		}
	}
	private bool CompletedChallenge(int level, int chal)
	{
		int state = PlayerPrefs.GetInt("challenge_" + level + "_" + chal, 0);
		return state == 1;
	}
	/// <summary>
	/// Only one opening screen is chosen. Returning from a level to change cars wins over the
	/// justPlayedChallenge flag, and in that case the flag is not cleared.
	/// </summary>
	private void Start()
	{
		if (!MainMenuGUI.startedFlurry)
		{
			MainMenuGUI.startedFlurry = true;
		}
		this.nameInput = PlayerPrefs.GetString("playerName", "You");
		base.StartCoroutine(AssetBundleLoader.LoadCars(this));
		if (this.isInGame != 0)
		{
			this.SwitchMenu("garage");
		}
		else if (PlayerPrefs.GetInt("justPlayedChallenge", 0) == 1)
		{
			PlayerPrefs.SetInt("justPlayedChallenge", 0);
			this.SwitchMenu("selectchallenge");
		}
		MINEVELChartboost.SP.PollChartBoost();
	}
	/// <summary>
	/// Sends one GET request carrying the device's unique identifier and logs the response text.
	/// </summary>
	private IEnumerator ReportIOSINMOBI()
	{
		WWW www = new WWW("http://ma.mkhoj.com/downloads/trackerV1?adv_id=ADVERTISER_ID_PLACEHOLDER&udid=" + SystemInfo.deviceUniqueIdentifier + "&app_id=APP_ID_PLACEHOLDER&platform=iphone");
		yield return www;
		Debug.Log("IM:" + www.text);
	}
	/// <summary>
	/// Any non-empty message replaces every other screen in OnGUI until the player presses Close,
	/// which clears it.
	/// </summary>
	public void SetError(string msg)
	{
		this.errorMessage = msg;
	}
	public void StartedHost()
	{
		Resources.UnloadUnusedAssets();
		this.SwitchMenu("playnow");
	}
    public void JoinedGame()
    {
        Resources.UnloadUnusedAssets();
        this.SwitchMenu("playnow");
    }
	/// <summary>
	/// A level can be loaded only when at least one car has loaded, the scene's stream is ready,
	/// and the offline flag allows it.
	/// </summary>
	public static bool CanLoadLevel(int levelNR)
	{
		return AssetBundleLoader.carCount > 0 && Application.CanStreamedLevelBeLoaded(levelNR) && MainMenuGUI.gameIsNotOffline;
	}
	/// <summary>
	/// Switches the selected level. It fades the black overlay, waits 0.2 s, then updates the
	/// background, best score, saved lastLevelToLoad and levelToLoad. Calls made while one is
	/// running are dropped, so a second level picked within those 0.2 s is ignored.
	/// </summary>
	public IEnumerator ChangeLevel(int to)
	{
        if (this.switching) yield break;
        this.switching = true;
        Fade.use.Alpha(this.blackFadeTexture, 0f, 0.8f, 0.2f, EaseType.In);
        yield return new WaitForSeconds(0.2f);
        this.bgGUITexture.texture = ((to == 3) ? this.greenBGImage : this.desertBGImage);
        this.bgGUITexture.pixelInset = new Rect(0f, 0f, Screen.width, Screen.height);
        this.bestScore = PlayerPrefs.GetInt("bestscore" + to, 0);
        PlayerPrefs.SetInt("lastLevelToLoad", to);
        MainMenuGUI.levelToLoad = to;
        this.switching = false;
	}
	/// <summary>
	/// Changes screens. The garage is closed whenever the current screen is "garage", even when
	/// switching to "garage" again, in which case it is then reopened. When isInGame is set, going
	/// back to the empty main menu recurses into "playnow", which loads the level straight away.
	/// </summary>
	public void SwitchMenu(string to)
	{
		if (this.currentMenu == "garage")
		{
			this.garage.CloseGarage();
		}
		this.currentMenu = to;
		if (to == string.Empty && this.isInGame != 0)
		{
			this.SwitchMenu("playnow");
		}
		else if (to == "playnow")
		{
			this.garage.CheckValidCar();
		}
		else if (to == "garage")
		{
			this.garage.OpenGarage();
		}
		else if (to == "credits")
		{
			Screen.fullScreen = false;
		}
	}
	/// <summary>
	/// These three helpers return constants, so the ZeroOrCenter offsets add nothing and windows
	/// sit at fixed virtual coordinates.
	/// </summary>
	public static bool IsSmallScreen()
	{
		return false;
	}
	public static float ZeroOrCenterGUIWidth()
	{
		return 0f;
	}
	public static float ZeroOrCenterGUIHeight()
	{
		return 0f;
	}
	/// <summary>
	/// Draws the screen named by currentMenu. Coordinates are in virtual units that the GUI matrix
	/// scales to the screen. The error box and the garage return early, and every other screen
	/// falls through to the single dispatch chain below.
	/// </summary>
	private void OnGUI()
	{
		// Debug builds only: Shift+C grants 1000 credits through a coroutine.
		if (Debug.isDebugBuild && UnityEngine.Input.GetKeyDown(KeyCode.C) && UnityEngine.Input.GetKey(KeyCode.LeftShift))
		{
			base.StartCoroutine(APIFunctions.SP.ReceiveCredits(1000));
			Debug.Log("CHEAT CREDITS");
		}
		Matrix4x4 matrix = GUI.matrix;
		// Maps the virtual space to the screen. For example, 1280x840 with a 640x420 virtual size
		// gives a scale of 2 on both axes. Changes that a screen makes to scaleWidth or
		// scaleHeight take effect on the next pass, because the matrix is built here first.
		Matrix4x4 scaleMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1f * Screen.width / this.scaleWidth, 1f * Screen.height / this.scaleHeight, 1f));
		GUI.matrix = scaleMatrix;
		// Nothing is drawn until the localized strings are ready.
		if (!Language.isInitialized)
		{
			return;
		}
		if (this.errorMessage != string.Empty)
		{
			GUI.Box(new Rect(10f, 90f, this.widthAdjustment - 20, this.heightAdjustment - 95), "Error", this.skin.box);
			GUI.Label(new Rect(this.widthAdjustment / 2 - 90, this.heightAdjustment / 2 - 15, 180f, 50f), this.errorMessage, this.skin.label);
			if (GUI.Button(new Rect(this.widthAdjustment / 2 - 40, this.heightAdjustment / 2 + 30, 80f, 20f), "Close", this.skin.button))
			{
				this.errorMessage = string.Empty;
			}
			return;
		}
		// The credits counter appears only on the main menu and garage screens.
		if (this.currentMenu == string.Empty || this.currentMenu == "garage" || this.currentMenu == "mainmenu")
		{
			if (this.currentMenu == "garage")
			{
				// Group centred on a 640x420 area; with the default 640x420 layout size its origin
				// is (0,0). The counter is raised 100 units above the bottom edge.
				GUI.BeginGroup(new Rect(this.widthAdjustment / 2 - 320, this.heightAdjustment / 2 - 210, 640f, 420f));
				int creditsOffset = 100;
				GUI.Label(new Rect(640 - this.creditsField.width, 420 - this.creditsField.height - creditsOffset, this.creditsField.width, this.creditsField.height), this.creditsField, this.customButton);
				SGUI.Label(new Rect(580f, 392 - creditsOffset, 53f, 25f), "\\cE7C718FF" + APIFunctions.SP.GetCredits(), this.customButton);
				SGUI.Label(new Rect(470f, 389 - creditsOffset, 75f, 31f), Language.Get("MAINMENU_CRASHDRIVE_CREDITS"), this.customButton);
				GUI.EndGroup();
			}
			else
			{
				GUI.Label(new Rect(this.widthAdjustment - this.creditsField.width, this.heightAdjustment - this.creditsField.height, this.creditsField.width, this.creditsField.height), this.creditsField, this.customButton);
				SGUI.Label(new Rect(this.widthAdjustment - 60, this.heightAdjustment - 28, 53f, 25f), "\\cE7C718FF" + APIFunctions.SP.GetCredits(), this.customButton);
				SGUI.Label(new Rect(this.widthAdjustment - 180 + 10, this.heightAdjustment - 31, 75f, 31f), Language.Get("MAINMENU_CRASHDRIVE_CREDITS"), this.customButton);
			}
		}
		// The garage draws its own GUI, so the skin and the menu dispatch below are skipped.
		if (this.currentMenu == "garage")
		{
			this.garage.ShowGUI();
			return;
		}
		GUI.skin = this.skin;
		if (this.currentMenu == string.Empty || this.currentMenu == "mainmenu")
		{
			if (MainMenuGUI.IsSmallScreen())
			{
				GUI.Label(new Rect(this.widthAdjustment / 2 - this.CDLogo.width / 4, 0f, this.CDLogo.width / 2, this.CDLogo.height / 2), this.CDLogo, this.customButton);
			}
			else
			{
				GUI.Label(new Rect(this.widthAdjustment / 2 - this.CDLogo.width / 2, 10f, this.CDLogo.width, this.CDLogo.height), this.CDLogo, this.customButton);
			}
		}
		if (this.currentMenu == "advanced")
		{
			if (SGUI.Button(new Rect(0f, 0f, 150f, 40f), Language.Get("MAINMENU_BACK_BUTTON"), this.skin.button))
			{
				this.playClickSound();
				this.SwitchMenu(string.Empty);
			}
		}
		else if (this.currentMenu == "selectSPMP")
		{
			SGUI.Window(0, new Rect(MainMenuGUI.ZeroOrCenterGUIWidth() + 75f, MainMenuGUI.ZeroOrCenterGUIHeight() + 50f, 490f, 250f), this.SelectSPMPWindow, Language.Get("MAINMENU_SELECTGAMEMODE"), this.skin.window);
			if (SGUI.Button(new Rect(240f, 310f, 160f, 40f), Language.Get("MAINMENU_BACK_BUTTON"), this.skin.button))
			{
				this.playClickSound();
				this.SwitchMenu(string.Empty);
			}
		}
		else if (this.currentMenu == "selectchallenge")
		{
			// Switching the scale here makes the same 490-wide window fill more of the screen from
			// the next pass on.
			this.scaleWidth = 510f;
			this.scaleHeight = 335f;
			SGUI.Window(0, new Rect(MainMenuGUI.ZeroOrCenterGUIWidth() + 10f, MainMenuGUI.ZeroOrCenterGUIHeight() + 20f, 490f, 271f), this.SelectChallengeWindow, Language.Get("MAINMENU_SELECTGAMEMODE") + "                    ", this.skin.window);
			if (SGUI.Button(new Rect(200f, 290f, 160f, 40f), Language.Get("MAINMENU_BACK_BUTTON"), this.skin.button))
			{
				this.playClickSound();
				this.SwitchMenu("selectlevel");
			}
		}
		else if (this.currentMenu == "selectmultiplayer")
		{
			SGUI.Window(0, new Rect(MainMenuGUI.ZeroOrCenterGUIWidth() + 10f, MainMenuGUI.ZeroOrCenterGUIHeight() + 20f, 490f, 250f), this.SelectMultiplayerWindow, Language.Get("MAINMENU_SELECTGAMEMODE"), this.skin.window);
			if (SGUI.Button(new Rect(240f, 310f, 160f, 40f), Language.Get("MAINMENU_BACK_BUTTON"), this.skin.button))
			{
				this.playClickSound();
				this.SwitchMenu(string.Empty);
			}
		}
		else if (this.currentMenu == "playnow")
		{
			// Loads the level on the first pass only; the label keeps showing while Unity switches
			// scenes.
			SGUI.Label(new Rect(50f, 270f, 410f, 40f), Language.Get("MAINMENU_LOADING_STARTINGGAME"), this.skin.label);
			if (!this.isLoadingLevel)
			{
				MainMenuGUI.levelLoadTime = Time.realtimeSinceStartup;
				Application.LoadLevel(MainMenuGUI.levelToLoad);
				this.isLoadingLevel = true;
			}
		}
		else if (this.currentMenu == "credits")
		{
			if (SGUI.Button(new Rect(0f, 0f, 160f, 40f), Language.Get("MAINMENU_BACK_BUTTON"), this.skin.button))
			{
				this.playClickSound();
				this.SwitchMenu(string.Empty);
			}
			SGUI.Window(0, new Rect(MainMenuGUI.ZeroOrCenterGUIWidth() + 10f, MainMenuGUI.ZeroOrCenterGUIHeight() + 20f, 490f, 250f), this.CreditsWindow, Language.Get("MAINMENU_CREDITS_BUTTON"), this.skin.window);
		}
		else if (this.currentMenu == "options")
		{
			this.scaleWidth = 510f;
			this.scaleHeight = 335f;
			if (SGUI.Button(new Rect(190f, 275f, 160f, 40f), Language.Get("MAINMENU_BACK_BUTTON"), this.skin.button))
			{
				this.playClickSound();
				this.SwitchMenu(string.Empty);
			}
			SGUI.Window(0, new Rect(MainMenuGUI.ZeroOrCenterGUIWidth() + 10f, MainMenuGUI.ZeroOrCenterGUIHeight() + 20f, 490f, 250f), this.OptionsWindow, Language.Get("MAINMENU_OPTIONS_BUTTON") + "                                     ", this.skin.window);
		}
		else if (this.currentMenu == "cdcredits")
		{
			if (SGUI.Button(new Rect(0f, 0f, 160f, 40f), Language.Get("MAINMENU_BACK_BUTTON"), this.skin.button))
			{
				// Puts the camera back to the angle the main menu uses before leaving the credits
				// screen.
				this.mainCameraTransform.localEulerAngles = new Vector3(18f, -4f, this.mainCameraTransform.localEulerAngles.z);
				this.playClickSound();
				this.SwitchMenu(string.Empty);
			}
			SGUI.Window(0, new Rect(MainMenuGUI.ZeroOrCenterGUIWidth(), MainMenuGUI.ZeroOrCenterGUIHeight() + 50f, 640f, 250f), this.CrashdriveCreditsWindow, Language.Get("MAINMENU_CRASHDRIVE_CREDITS2"), this.skin.window);
		}
		else if (this.currentMenu == "needslogin")
		{
			SGUI.Window(0, new Rect(MainMenuGUI.ZeroOrCenterGUIWidth(), MainMenuGUI.ZeroOrCenterGUIHeight() + 50f, 640f, 250f), this.NeedLoginWindow, Language.Get("MAINMENU_WELCOME"), this.skin.window);
			if (SGUI.Button(new Rect(this.widthAdjustment / 2 - 80, this.heightAdjustment - 40, 160f, 40f), Language.Get("MAINMENU_CONTINUE_BUTTON"), this.skin.button))
			{
				this.playClickSound();
				this.SwitchMenu(string.Empty);
			}
		}
		else if (this.currentMenu == "welcomescreen")
		{
			SGUI.Window(0, new Rect(MainMenuGUI.ZeroOrCenterGUIWidth(), MainMenuGUI.ZeroOrCenterGUIHeight() + 50f, 640f, 250f), this.WelcomeWindow, Language.Get("MAINMENU_WELCOME"), this.skin.window);
			if (SGUI.Button(new Rect(this.widthAdjustment / 2 - 80 - 150, MainMenuGUI.ZeroOrCenterGUIHeight() + 290f, 160f, 40f), Language.Get("MAINMENU_CONTINUE_BUTTON"), this.skin.button))
			{
				this.playClickSound();
				this.SwitchMenu(string.Empty);
			}
			if (SGUI.Button(new Rect(this.widthAdjustment / 2 - 80 + 150, MainMenuGUI.ZeroOrCenterGUIHeight() + 290f, 160f, 40f), Language.Get("MAINMENU_UNLOCK_CARS"), this.skin.button))
			{
				this.playClickSound();
				this.SwitchMenu("garage");
			}
		}
		else if (this.currentMenu == "welcomeback")
		{
			SGUI.Window(0, new Rect(MainMenuGUI.ZeroOrCenterGUIWidth(), MainMenuGUI.ZeroOrCenterGUIHeight() + 50f, 640f, 250f), this.WelcomeBackWindow, Language.Get("MAINMENU_WELCOMEBACK"), this.skin.window);
			if (SGUI.Button(new Rect(this.widthAdjustment / 2 - 80 - 150, MainMenuGUI.ZeroOrCenterGUIHeight() + 290f, 160f, 40f), Language.Get("MAINMENU_CONTINUE_BUTTON"), this.skin.button))
			{
				this.playClickSound();
				this.SwitchMenu(string.Empty);
			}
			if (SGUI.Button(new Rect(this.widthAdjustment / 2 - 80 + 150, MainMenuGUI.ZeroOrCenterGUIHeight() + 290f, 160f, 40f), Language.Get("MAINMENU_UNLOCK_CARS"), this.skin.button))
			{
				this.playClickSound();
				this.SwitchMenu("garage");
			}
		}
		else if (this.currentMenu == "notenoughcredits")
		{
			// Turns the camera every pass while this screen is open; the back button below
			// restores the main-menu angle.
			this.mainCameraTransform.localEulerAngles = new Vector3(14f, 20f, this.mainCameraTransform.localEulerAngles.z);
			SGUI.Window(0, new Rect(MainMenuGUI.ZeroOrCenterGUIWidth() + 75f, MainMenuGUI.ZeroOrCenterGUIHeight() + 5f, 490f, 125f), this.NotEnoughCreditsWindow, Language.Get("MAINMENU_NOTENOUGHCREDITSTITLE"), this.skin.window);
			if (SGUI.Button(new Rect(120f, 350f, 160f, 40f), Language.Get("MAINMENU_BACK_BUTTON"), this.skin.button))
			{
				this.mainCameraTransform.localEulerAngles = new Vector3(18f, -4f, this.mainCameraTransform.localEulerAngles.z);
				this.SwitchMenu("garage");
			}
		}
		else if (this.currentMenu == "selectlevel")
		{
			this.scaleWidth = 510f;
			this.scaleHeight = 335f;
			SGUI.Window(0, new Rect(MainMenuGUI.ZeroOrCenterGUIWidth() + 10f, MainMenuGUI.ZeroOrCenterGUIHeight() + 20f, 490f, 250f), this.SelectLevelWindow, " Select level                                  ", this.skin.window);
			if (SGUI.Button(new Rect(175f, 290f, 160f, 40f), Language.Get("MAINMENU_BACK_BUTTON"), this.skin.button))
			{
				this.playClickSound();
				this.SwitchMenu(string.Empty);
			}
		}
		else
		{
			// Default branch, which covers the empty and "mainmenu" values as well as any unknown
			// menu name.
			this.scaleWidth = 640f;
			this.scaleHeight = 420f;
			GUI.Label(new Rect(0f, this.heightAdjustment - this.menuButtons.height, this.menuButtons.width, this.menuButtons.height), this.menuButtons, this.customButton);
			if (GUI.Button(new Rect(this.widthAdjustment - this.changeCarButton.width + 4, this.heightAdjustment - this.changeCarButton.height - 43, this.changeCarButton.width, this.changeCarButton.height), this.changeCarButton, this.customButton))
			{
				this.playClickSound();
				this.SwitchMenu("garage");
			}
			// Invisible button over the car display area, which opens the garage like the
			// change-car button above.
			if (GUI.Button(new Rect(316f, 132f, 287f, 148f), string.Empty, this.customButton))
			{
				this.playClickSound();
				this.SwitchMenu("garage");
			}
			if (AssetBundleLoader.currentlyLoading)
			{
				string loadingText = Language.Get("PRELOADER_LOADINGTEXT");
				// The ${PERCENT} placeholder is replaced with the asset loader's progress value
				// as-is.
				loadingText = loadingText.Replace("${PERCENT}", AssetBundleLoader.downloadProgress + string.Empty);
				SGUI.Label(new Rect(316f, 132f, 287f, 148f), loadingText, this.customButton);
			}
			string unlockedText = Language.Get("GARAGE_UNLOCKED");
			// Fills the "X of TOTAL cars unlocked" placeholders from the garage.
			unlockedText = unlockedText.Replace("${X}", this.garage.unlockedCarsAmount + string.Empty);
			unlockedText = unlockedText.Replace("${TOTAL}", this.garage.GetTotalCars() + string.Empty);
			SGUI.Label(new Rect(this.widthAdjustment - 200 - 190, this.heightAdjustment - 30, 210f, 28f), unlockedText, this.skin.label);
			if (SGUI.Button(new Rect(this.widthAdjustment - 124 - 105, this.heightAdjustment - 75 - 5, 300f, 28f), Language.Get("MAINMENU_CHANGECAR"), this.customButton))
			{
			}
			if (SGUI.Button(new Rect(65f, this.heightAdjustment - 282, 200f, 30f), Language.Get("MAINMENU_PLAYNOW_BUTTON"), this.customButton))
			{
				this.playClickSound();
				this.SwitchMenu("selectlevel");
			}
			if (SGUI.Button(new Rect(25f, 332f, 200f, 30f), Language.Get("MAINMENU_OPTIONS_BUTTON"), this.customButton))
			{
				this.playClickSound();
				// Sets the screen directly instead of calling SwitchMenu, so none of its side
				// effects run; from this branch the current screen is never "garage", so nothing
				// needs closing.
				this.currentMenu = "options";
			}
			if (SGUI.Button(new Rect(13f, 385f, 200f, 30f), "More Games", this.customButton))
			{
				SpilAPI.SP.instance.TrackEvent("MoreGamesClicked");
				this.playClickSound();
				// On Android the store link depends on a build-settings flag; other platforms use
				// the SDK's own more-games view.
				if (Application.platform == RuntimePlatform.Android)
				{
					if (MainMenuGUI.buildSettings.IsAmazon())
					{
						MainMenuGUI.FriendlyOpenURL("http://www.amazon.com/gp/mas/dl/android?p=nl.minevel.crashdrive&showAll=1");
					}
					else
					{
						MainMenuGUI.FriendlyOpenURL("https://play.google.com/store/search?q=pub:ExamplePublisher");
					}
				}
				else
				{
					SpilAPI.SP.instance.ShowMoreGames();
				}
			}
			// The summary shows completed against total challenges and, on a second line, the best
			// score of the currently selected level.
			SGUI.Label(new Rect(60f, 170f, 200f, 44f), "\\cFFFFFFFF" + Language.Get("MAINMENU_HIGHSCORE").Replace("${X}", this.completedChallenges + string.Empty).Replace("${Y}", this.totalChallenges + string.Empty) + "\n" + Language.Get("MAINMENU_HIGHSCORE2").Replace("${S}", this.bestScore.ToString() + string.Empty), this.customButton);
		}
		GUI.matrix = matrix;
	}
	private void NotEnoughCreditsWindow(int windowID)
	{
		SGUI.Label(new Rect(10f, 35f, 440f, 400f), "You need more credits to buy this car.\nYou can buy credits or earn credits by\nwinning in-game events.", this.skin.label);
	}
	private void NeedLoginWindow(int windowID)
	{
		SGUI.Label(new Rect(10f, 40f, 480f, 260f), Language.Get("MAINMENU_NEEDLOGIN_TEXT"), this.skin.label);
	}
	private void WelcomeBackWindow(int windowID)
	{
		SGUI.Label(new Rect(10f, 40f, 480f, 260f), Language.Get("MAINMENU_WELCOMEBACK_TEXT"), this.skin.label);
	}
	private void WelcomeWindow(int windowID)
	{
		SGUI.Label(new Rect(10f, 40f, 480f, 260f), Language.Get("MAINMENU_WELCOME_TEXT"), this.skin.label);
	}
	/// <summary>
	/// Also shows the inspector-set gameVersion next to the localized version label.
	/// </summary>
	private void CreditsWindow(int windowID)
	{
		SGUI.Label(new Rect(10f, 40f, 410f, 160f), Language.Get("MAINMENU_CREDITS_TEXT"), this.skin.label);
		SGUI.Label(new Rect(10f, 210f, 200f, 20f), this.gameVersion + " - " + Language.Get("GAME_VERSION"), this.skin.label);
	}
	private void CrashdriveCreditsWindow(int windowID)
	{
		SGUI.Label(new Rect(10f, 40f, 480f, 160f), Language.Get("MAINMENU_CDCREDITS_TEXT"), this.skin.label);
		SGUI.Label(new Rect(10f, 150f, 480f, 60f), Language.Get("MAINMENU_CDCREDITS_BUYCDCREDITS"), this.skin.label);
		GUI.DrawTexture(new Rect(20f, 195f, 32f, 32f), this.crashdriveCredit);
	}
	/// <summary>
	/// Each pair of toggles behaves like a radio choice.
	/// </summary>
	private void OptionsWindow(int windowID)
	{
		SGUI.Label(new Rect(127f, 64f, 410f, 30f), Language.Get("MAINMENU_OPTIONS_SOUNDVOL"), this.skin.label);
		// Volume is forced to exactly 0 or 1 while this window is drawn, so a saved value of 0.5
		// reads as on and becomes 1.
		AudioListener.volume = (!GUI.Toggle(new Rect(130f, 99f, 100f, 60f), AudioListener.volume > 0f, string.Empty)) ? 0 : 1;
		SGUI.Label(new Rect(160f, 94f, 33f, 60f), "On", this.skin.label);
		// The "Off" toggle is drawn as set when volume is 0. For example, with volume 1, clicking
		// Off makes this toggle return true, which sets volume to 0.
		AudioListener.volume = (!GUI.Toggle(new Rect(250f, 99f, 100f, 60f), AudioListener.volume <= 0f, string.Empty)) ? 1 : 0;
		SGUI.Label(new Rect(275f, 94f, 45f, 60f), "Off", this.skin.label);
		// GUI.changed is set by any control changed this pass, so the steering check below may
		// also save useSlide after a volume click.
		if (GUI.changed)
		{
			PlayerPrefs.SetFloat("volume", AudioListener.volume);
		}
		SGUI.Label(new Rect(127f, 135f, 410f, 30f), "Steering controls:", this.skin.label);
		this.tiltInput = GUI.Toggle(new Rect(130f, 170f, 100f, 60f), this.tiltInput, string.Empty);
		SGUI.Label(new Rect(160f, 165f, 33f, 60f), "Tilt", this.skin.label);
		// Second toggle shows slide. Setting it makes tiltInput false, and clearing it makes
		// tiltInput true.
		this.tiltInput = !GUI.Toggle(new Rect(250f, 170f, 100f, 60f), !this.tiltInput, string.Empty);
		SGUI.Label(new Rect(275f, 165f, 45f, 60f), "Slide", this.skin.label);
		if (GUI.changed)
		{
			// Saves 1 for slide and 0 for tilt, matching the default that Awake uses.
			PlayerPrefs.SetInt("useSlide", (!this.tiltInput) ? 1 : 0);
		}
	}
	/// <summary>
	/// Loads levelToLoad once it can be loaded; until then it shows streaming progress.
	/// </summary>
	private void PlayNowWindow(int windowID)
	{
		if (MainMenuGUI.CanLoadLevel(MainMenuGUI.levelToLoad))
		{
			SGUI.Label(new Rect(10f, 40f, 410f, 160f), Language.Get("MAINMENU_LOADING_STARTINGGAME"), this.skin.label);
			if (!this.isLoadingLevel)
			{
				MainMenuGUI.levelLoadTime = Time.realtimeSinceStartup;
				Application.LoadLevel(MainMenuGUI.levelToLoad);
				this.isLoadingLevel = true;
			}
		}
		else
		{
			// Progress is floored to a whole percent, so 0.456 shows as 45.
			string progressText = Language.Get("MAINMENU_LOADING_STARTINGGAME").Replace("${PERCENT}", Mathf.Floor(Application.GetStreamProgressForLevel(MainMenuGUI.levelToLoad) * 100f) + string.Empty);
			SGUI.Label(new Rect(40f, 40f, 410f, 160f), progressText, this.skin.label);
		}
	}
	/// <summary>
	/// Picks the icon drawn beside a challenge button: a tick when it is done; none when it is
	/// playable, either because it is the first of its group of three (1, 4 or 7) or because the
	/// one before it is done; otherwise the lock. For example, challenge 5 with challenge 4
	/// unfinished is locked.
	/// </summary>
	private Texture2D GetChallengeStatusImage(int level, int chal)
	{
		if (this.CompletedChallenge(level, chal))
		{
			return this.completedImage;
		}
		if (chal % 3 == 1 || this.CompletedChallenge(level, chal - 1))
		{
			return null;
		}
		return this.lockImage;
	}
	/// <summary>
	/// Numbers 1 to 3 are tracked as coin events, 4 to 6 as checkpoint events and 7 and above as
	/// score events. The parameter and number are saved for the level scene to read, and then the
	/// level loads.
	/// </summary>
	private void StartChallenge(int nr, int par)
	{
		string eventName = "StartGame_Coins";
		if (nr > 3 && nr <= 6)
		{
			eventName = "StartGame_Checkpoints";
		}
		else if (nr > 6)
		{
			eventName = "StartGame_Score";
		}
		SpilAPI.SP.instance.TrackEvent(eventName);
		PlayerPrefs.SetInt("challengeParameter", par);
		PlayerPrefs.SetInt("currentChallenge", nr);
		this.SwitchMenu("playnow");
	}
	/// <summary>
	/// Draws one challenge button with its status icon, plus a trophy for the last challenge in
	/// each group of three (3, 6 and 9).
	/// </summary>
	private void ChallengeGUI(int chalNr, int chalPar, int xPos, int yPos, string sizeFix)
	{
		// On level 3 the checkpoint challenges get one more than their listed parameter, so 4, 3
		// and 2 become 5, 4 and 3; the raised value is both shown and stored.
		if (MainMenuGUI.levelToLoad == 3 && chalNr >= 4 && chalNr <= 6)
		{
			chalPar++;
		}
		Texture2D challengeStatusImage = this.GetChallengeStatusImage(MainMenuGUI.levelToLoad, chalNr);
		// The button still draws when locked, but a click starts the challenge only if the status
		// image is not the lock.
		if (SGUI.Button(new Rect(xPos, yPos, 40f, 30f), sizeFix + chalPar + sizeFix, this.skin.button) && challengeStatusImage != this.lockImage)
		{
			this.playClickSound();
			GameSetup.RUNEVENTS = true;
			this.StartChallenge(chalNr, chalPar);
		}
		GUI.Label(new Rect(xPos + 20, yPos, this.lockImage.width * 0.5f, this.lockImage.height * 0.5f), challengeStatusImage, this.customButton);
		// The trophy is earned only when the third challenge of the group itself is done.
		if (chalNr % 3 == 0)
		{
			if (this.CompletedChallenge(MainMenuGUI.levelToLoad, chalNr))
			{
				GUI.Label(new Rect(385f, yPos, this.trophyImage.width, this.trophyImage.height), this.trophyImage, this.customButton);
			}
			else
			{
				GUI.Label(new Rect(385f, yPos, this.trophyLockedImage.width, this.trophyLockedImage.height), this.trophyLockedImage, this.customButton);
			}
		}
	}
	private void SelectSPMPWindow(int windowID)
	{
		SGUI.Label(new Rect(15f, 95f, 450f, 40f), "Do you want to play alone or together with others?", this.skin.label);
		if (SGUI.Button(new Rect(35f, 134f, 180f, 120f), Language.Get("MAINMENU_CHALLENGES_SINGLEPLAYER"), this.skin.button))
		{
			this.playClickSound();
			this.SwitchMenu("selectchallenge");
		}
		if (SGUI.Button(new Rect(275f, 134f, 180f, 120f), Language.Get("MAINMENU_CHALLENGES_MULTIPLAYER"), this.skin.button))
		{
			this.playClickSound();
			this.SwitchMenu("selectmultiplayer");
		}
	}
	/// <summary>
	/// Each choice starts ChangeLevel and switches screens at once. The background and levelToLoad
	/// change 0.2 s later, and while a switch is already running the new level is dropped even
	/// though the screen still changes.
	/// </summary>
	private void SelectLevelWindow(int windowID)
	{
		SGUI.Label(new Rect(96f, 56f, 100f, 100f), "Green   ", this.skin.label);
		if (GUI.Button(new Rect(48f, 86f, 250f, 120f), this.greenBGImage, this.nullstyle))
		{
			this.playClickSound();
			base.StartCoroutine(this.ChangeLevel(3));
			this.SwitchMenu("selectchallenge");
		}
		SGUI.Label(new Rect(307f, 56f, 100f, 100f), "Desert  ", this.skin.label);
		if (GUI.Button(new Rect(266f, 86f, 250f, 120f), this.desertBGImage, this.nullstyle))
		{
			this.playClickSound();
			base.StartCoroutine(this.ChangeLevel(2));
			this.SwitchMenu("selectchallenge");
		}
	}
	private void SelectChallengeWindow(int windowID)
	{
		SGUI.Label(new Rect(15f, 45f, 220f, 40f), Language.Get("MAINMENU_CHALLENGES_ORSELECT"), this.skin.label);
		SGUI.Label(new Rect(250f, 50f, 220f, 30f), Language.Get("MAINMENU_HIGHSCORE").Replace("${X}", this.completedChallenges + string.Empty).Replace("${Y}", this.totalChallenges + string.Empty), this.skin.label);
		int rowY = 75;
		SGUI.Label(new Rect(15f, rowY + 10, 135f, 30f), Language.Get("MAINMENU_CHALLENGES_COINS"), this.skin.label);
		// Each row passes the challenge number, its parameter and the button position; rows are 40
		// units apart.
		this.ChallengeGUI(1, 15, 175, rowY, " ");
		this.ChallengeGUI(2, 25, 250, rowY, " ");
		this.ChallengeGUI(3, 35, 325, rowY, " ");
		rowY += 40;
		SGUI.Label(new Rect(15f, rowY + 15, 135f, 30f), Language.Get("MAINMENU_CHALLENGES_CP"), this.skin.label);
		SGUI.Label(new Rect(15f, rowY + 10 + 25, 125f, 22f), Language.Get("MAINMENU_MINUTES"), this.skin.label);
		this.ChallengeGUI(4, 4, 175, rowY + 5, " ");
		this.ChallengeGUI(5, 3, 250, rowY + 5, " ");
		this.ChallengeGUI(6, 2, 325, rowY + 5, " ");
		rowY += 40;
		SGUI.Label(new Rect(15f, rowY + 20, 135f, 25f), Language.Get("MAINMENU_CHALLENGES_SCORE"), this.skin.label);
		// Score parameters are passed with an empty padding string, while the one- and two-digit
		// parameters above are padded with spaces.
		this.ChallengeGUI(7, 1000, 175, rowY + 10, string.Empty);
		this.ChallengeGUI(8, 2000, 250, rowY + 10, string.Empty);
		this.ChallengeGUI(9, 3000, 325, rowY + 10, string.Empty);
		SGUI.Label(new Rect(15f, 219f, 140f, 25f), Language.Get("MAINMENU_CHALLENGES_FREEROAM") + ":", this.skin.label);
		if (SGUI.Button(new Rect(175f, 209f, 110f, 40f), " Free roam", this.skin.button))
		{
			SpilAPI.SP.instance.TrackEvent("StartGame_Freeroam");
			// Free roam turns events off; the random-events button below turns them on. Neither
			// sets a challenge, so currentChallenge keeps the 0 set in Awake.
			GameSetup.RUNEVENTS = false;
			this.SwitchMenu("playnow");
		}
        if (SGUI.Button(new Rect(315f, 209f, 110f, 40f), "Random Events", this.skin.button))
		{
			SpilAPI.SP.instance.TrackEvent("StartGame_RandomEvents");
			GameSetup.RUNEVENTS = true;
			this.SwitchMenu("playnow");
		}
	}
	/// <summary>
	/// Both buttons turn on multiplayer for the next level and differ only in whether events run.
	/// </summary>
	private void SelectMultiplayerWindow(int windowID)
	{
		SGUI.Label(new Rect(110f, 215f, 275f, 40f), "You will be automatically connected.", this.skin.label);
		SGUI.Label(new Rect(15f, 55f, 450f, 40f), "Select the multiplayer game mode", this.skin.label);
		SGUI.Label(new Rect(45f, 165f, 170f, 20f), "Cruise around in free roam", this.skin.label);
		SGUI.Label(new Rect(285f, 165f, 170f, 20f), "Events earn you credits", this.skin.label);
		if (SGUI.Button(new Rect(35f, 119f, 180f, 80f), "FREE ROAM", this.skin.button))
		{
			GameSetup.ISMULTIPLAYER = true;
			GameSetup.RUNEVENTS = false;
			this.SwitchMenu("playnow");
		}
        if (SGUI.Button(new Rect(275f, 119f, 180f, 80f), "RANDOM EVENTS", this.skin.button))
		{
			GameSetup.ISMULTIPLAYER = true;
			GameSetup.RUNEVENTS = true;
			this.SwitchMenu("playnow");
		}
	}
}
