/*
 * Draws the in-game pause menu with immediate-mode GUI. Enabling the component freezes time, mutes
 * audio and unlocks screen rotation. Disabling it restores the volume, sets timeScale to 1 and
 * locks the screen to the current landscape side. OnGUI draws a black backdrop, scales everything
 * from the 480x320 design space, and then draws either the submenu named by currentMenu or the
 * main button list. Closing any menu disables the component, which triggers the restore.
 */
using UnityEngine;
using System.Collections;

public class GameMenu : MonoBehaviour
{
	/// <summary>
	/// Routes OnGUI to a submenu. It starts as "help", so the first opening shows the help screen,
	/// and an empty string shows the main list.
	/// </summary>
	private string currentMenu = "help";
	/// <summary>
	/// Design size; the GUI matrix scales it to the screen, e.g. a 960x640 screen scales by 2 on
	/// both axes.
	/// </summary>
	private float guiDesignWidth = 480;     
	private float guiDesignHeight = 320; 
	
	public GUISkin skin; 
	private Texture2D helpImageFooter;
	private Texture2D helpImage2;
	private Texture2D helpImage3;
	public Texture2D creditsField;
	public GUIStyle customButton;
	public GUIStyle nullStyle;
	public Texture2D boostButton;
	public Texture2D brakeButton;
	public Texture2D blackPix;
	public UIButton buttonMenu;
	public UIButton buttonReset;
	public Material speedBoostMat;
	
	/// <summary>
	/// Once set, OnGUI only draws the black backdrop while exitGame stops the game.
	/// </summary>
	bool exitClicked = false;
	
	void Awake()
	{		
		MINEVELChartboost.SP.PollChartBoost();
		
		//HACK set it up here to make sure it is never black.
		speedBoostMat.color = new Color(1, 1, 1, 0);
		
		AudioListener.volume = PlayerPrefs.GetFloat("volume", 1);
		Time.timeScale = 0;
		
		lastAudioVol = AudioListener.volume;
		
		
		// Groups stored challenge numbers in threes: 1 to 3 give 1 (coins help), 4 to 6 give 2
		// (checkpoint help), 7 to 9 give 3 (score help). For example, 5 gives (5-1)/3+1 = 2. A
		// stored 0 would also give 1, because C# integer division truncates -1/3 to 0, so it is
		// mapped to -1 explicitly to reach the default case.
		int currentChallenge = PlayerPrefs.GetInt("currentChallenge", 0);
		currentChallenge = ((currentChallenge -1) / 3)+1;
		if(PlayerPrefs.GetInt("currentChallenge", 0) == 0)
			currentChallenge = -1;
		
		string special = string.Empty;
		if(Car.useSlideControl)
			special = string.Empty;
		
		switch(currentChallenge)
		{
		case 1:
			helpImageFooter = 
				(Texture2D)Resources.Load("Helpscreens/"+special+"coinshelp", typeof(Texture2D));
			break;
		case 2:
			helpImageFooter = 
				(Texture2D)Resources.Load("Helpscreens/"+special+"checkpointhelp", typeof(Texture2D));
			break;
		case 3:
			helpImageFooter = 
				(Texture2D)Resources.Load("Helpscreens/"+special+"scorehelp", typeof(Texture2D));
			break;
		default:
			// Outside challenges, the footer depends on whether random events are enabled.
			if(!GameSetup.RUNEVENTS)
				helpImageFooter = 
					(Texture2D)Resources.Load("Helpscreens/"+special+"freeroahelp", typeof(Texture2D));
			else
				helpImageFooter = 
					(Texture2D)Resources.Load("Helpscreens/"+special+"randomevents", typeof(Texture2D));
			break;
		}
		
		
		helpImage2 = 
			(Texture2D)Resources.Load("Helpscreens/"+"slider_top", typeof(Texture2D));
		helpImage3 = 
			(Texture2D)Resources.Load("Helpscreens/"+"tilt", typeof(Texture2D));
	}
	
	/// <summary>
	/// Saves the current volume before muting so OnDisable can restore it.
	/// </summary>
	void OnEnable()
	{
		Time.timeScale = 0;
		lastAudioVol = AudioListener.volume;
		AudioListener.volume = 0;
		
		LockRotation(false);
	}
	
	void OnDisable()
	{
		AudioListener.volume = lastAudioVol;
		Time.timeScale = 1;
		
		LockRotation(true);
	}
	
	/// <summary>
	/// Locks only when the device reports a landscape side; in any other orientation, the current
	/// setting is left as it is.
	/// </summary>
	public void LockRotation(bool lockScreen)
	{
		if(lockScreen)
		{
			if(Input.deviceOrientation == DeviceOrientation.LandscapeRight)
				Screen.orientation = ScreenOrientation.LandscapeRight;
			else if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		else
		{
			Screen.orientation = ScreenOrientation.AutoRotation;
		}
	}
	
	void OnGUI()
	{ 		// separate background
		// Drawn at full screen size before the matrix is scaled, so it covers the screen at any
		// resolution.
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blackPix, ScaleMode.StretchToFill);
		
		if(exitClicked)
			return;
		
		Matrix4x4 svMat = GUI.matrix; // save current matrix      
		
		// substitute matrix - only scale is altered from standard        
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / guiDesignWidth, Screen.height / guiDesignHeight, 1));
		
		GUI.skin = skin;
		
		GUI.depth = 0;

		if(currentMenu == "help")
		{
			showHelpMenu();
			return;
		}
		else if(currentMenu == "showCreditsMenu")
		{
			showCreditsMenu();
			return;
		}
		else if(currentMenu == "options")
		{
			showOptionsMenu();
			return;
		}
		else if(currentMenu == "ChangeCarSureMenu")
		{
			ChangeCarSureMenu();
			return;
		}
		else if(currentMenu == "HostChangeCarMenu")
		{
			HostChangeCarMenu();
			return;
		}

		// Centres a 200x280 group in design space: 480/2-100 = 140 across and 320/2-140 = 20 down.
		GUI.BeginGroup(new Rect(guiDesignWidth/2 -100,
                                guiDesignHeight/2 -140,
                               200, 280));
		
		GUI.Box(new Rect(0, 0, 200, 280), string.Empty);
		
		if (SGUI.Button(new Rect(25, 10, 150, 40), 
						Language.Get ("GAME_MENU_HELP"), 
						skin.button))
		{
			currentMenu = "help";
		}
		
		if (SGUI.Button(new Rect(25, 50, 150, 40), 
						Language.Get ("GAME_MENU_OPTIONS"), 
						skin.button))
		{
			currentMenu = "options";
		}
		
		if (SGUI.Button(new Rect(25, 120, 150, 40), 
						Language.Get ("GAME_MENU_EXITGAME"), 
						skin.button))
		{
			// The flag is set before starting the coroutine so the menu stops drawing immediately.
			exitClicked = true;
			currentMenu = "exit";
			StartCoroutine(exitGame());
		}
		if (SGUI.Button(new Rect(25, 160, 150, 40), 
						"Restart", 
						skin.button))
		{
			Application.LoadLevel(Application.loadedLevel);
		}
		
		if (SGUI.Button(new Rect(25, 230, 150, 40), 
						Language.Get ("GAME_MENU_CLOSEMENU"), 
						skin.button))
		{
			CloseMenu();
		}
		
		GUI.EndGroup();
		
		GUI.matrix = svMat; // restore matrix
	}
	
	/// <summary>
	/// Stores the current level and score in PlayerPrefs before loading level 1.
	/// </summary>
	void OpenChangeCar() {
		PlayerPrefs.SetInt("ChangingCarFromLevel", Application.loadedLevel);
		PlayerPrefs.SetInt("oldScore", Scoreboard.score);
		Application.LoadLevel(1);
	}
	
	IEnumerator exitGame()
	{
		yield return StartCoroutine(GameSetup.SP.StopGame());
		Application.LoadLevel(1);
	}
	
	/// <summary>
	/// Disabling the component runs OnDisable, which restores audio, time and orientation. The
	/// cleared currentMenu makes the next opening show the main list.
	/// </summary>
	void CloseMenu()
	{
		currentMenu = string.Empty;
		enabled =false;
	}
	
	float lastAudioVol;
	
	void showOptionsMenu()
	{
		SGUI.Box(new Rect(guiDesignWidth/2 -160,
                                guiDesignHeight/2 -110,
                                300, 180), Language.Get ("GAME_MENU_OPTIONS"), skin.box);
		
		GUI.BeginGroup(new Rect(guiDesignWidth/2 -150,
                                guiDesignHeight/2 -100,
                                300, 180));
		
		if (SGUI.Button(new Rect(90, 0, 100, 40), 
						Language.Get("GAME_MENU_CLOSEMENU"), 
						skin.button))
		{
			CloseMenu();
		}
		
		GUI.BeginGroup(new Rect(-85.0f, -28.0f, 400, 400));
		
		SGUI.Label(new Rect(127, 64, 410, 30),
				Language.Get("MAINMENU_OPTIONS_SOUNDVOL"), skin.label);
		
		
		// The two toggles act as a radio pair. Clicking Off while on makes the second toggle
		// return true, which sets 0. Clicking On while off sets 1 on the first toggle, and the
		// second toggle, now unchecked, keeps 1. The listener stays muted while the menu is open,
		// and OnDisable applies the chosen value.
		lastAudioVol = GUI.Toggle(new Rect(130, 99, 100, 60), lastAudioVol > 0, "") ? 1: 0;
		SGUI.Label(new Rect(160, 94, 33, 60), "On", skin.label);
		
		lastAudioVol = GUI.Toggle(new Rect(250, 99, 100, 60), lastAudioVol <= 0, "") ? 0: 1;
		SGUI.Label(new Rect(275, 94, 45, 60), "Off", skin.label);
		// GUI.changed stays true for the rest of this event once any control changes, so a volume
		// change also runs the steering save below.
		if(GUI.changed)
		{
			PlayerPrefs.SetFloat("volume", lastAudioVol);
		}
		
		SGUI.Label(new Rect(127, 135, 410, 30), "Steering controls:", skin.label);
		
		// Another radio pair: Tilt is shown checked when slide control is off, and each toggle
		// writes the shared flag in turn.
		Car.useSlideControl = !GUI.Toggle(new Rect(130, 170, 100, 60), !Car.useSlideControl, "");
		SGUI.Label(new Rect(160, 165, 33, 60), "Tilt", skin.label);
		
		Car.useSlideControl = GUI.Toggle(new Rect(250, 170, 100, 60), Car.useSlideControl, "");
		SGUI.Label(new Rect(275, 165, 45, 60), "Slide", skin.label);
		if(GUI.changed)
		{
			Car.SP.SetSlideControl(Car.useSlideControl);
			PlayerPrefs.SetInt("useSlide", Car.useSlideControl ? 1 : 0);
		}
        
		GUI.EndGroup();
		GUI.EndGroup();
	}
	
	void HostChangeCarMenu()
	{
		SGUI.Box(new Rect(guiDesignWidth/2 -190,
                                guiDesignHeight/2 -110,
                                360, 180), string.Empty, skin.box);
		
		GUI.BeginGroup(new Rect(guiDesignWidth/2 -180,
                                guiDesignHeight/2 -100,
                                360, 180));
		
		if (SGUI.Button(new Rect(120, 0, 100, 40), 
						Language.Get("GAME_MENU_CLOSEMENU"), 
						skin.button))
		{
			CloseMenu();
		}
		
		SGUI.Label(new Rect(3, 50, 326, 220), Language.Get("GAME_MENU_HOST_CHANGECAR"), skin.label);
        
		GUI.EndGroup();
	}
	
	void ChangeCarSureMenu()
	{
		OpenChangeCar();
		
		SGUI.Box(new Rect(Screen.width/2 -190,
                                guiDesignHeight/2 -110,
                                360, 180), string.Empty, skin.box);
		
		GUI.BeginGroup(new Rect(Screen.width/2 -180,
                                guiDesignHeight/2 -100,
                                360, 180));
		
		if (SGUI.Button(new Rect(120, 0, 100, 40), 
						Language.Get("GAME_MENU_CLOSEMENU"), 
						skin.button))
		{
			CloseMenu();
		}
		
		SGUI.Label(new Rect(3, 50, 326, 220), Language.Get("GAME_MENU_CLIENT_CHANGECAR"), skin.label);
        
		if (SGUI.Button(new Rect(120, 110, 100, 40), 
						Language.Get ("MAINMENU_CHANGECAR"), 
						skin.button))
		{
			OpenChangeCar();
		}
        
		GUI.EndGroup();
	}
	
	void showCreditsMenu()
	{
		SGUI.Box(new Rect(guiDesignWidth/2 -190,
                                guiDesignHeight/2 -110,
                                360, 180), string.Empty, skin.box);
		
		GUI.BeginGroup(new Rect(guiDesignWidth/2 -180,
                                guiDesignHeight/2 -100,
                                360, 180));
        
		if (SGUI.Button(new Rect(120, 0, 100, 40), 
						Language.Get("GAME_MENU_CLOSEMENU"), 
						skin.button))
		{
			CloseMenu();
		}
		SGUI.Label(new Rect(3, 40, 326, 220), "You can earn crashdrive credits by\nwinning events.\nUse these credits to unlock\nnew cars in the main menu!",
			skin.label);	
        
		GUI.EndGroup();
	}
	
	/// <summary>
	/// The footer spans y 135 to 320 and the steering image spans y 0 to 155. They overlap by 20
	/// units, and the steering image is drawn last, so it sits on top.
	/// </summary>
	void showHelpMenu()
	{
        
		if (SGUI.Button(new Rect(guiDesignWidth/2 -150,
                              guiDesignHeight-50,
                              300, 40), 
						Language.Get("GAME_HELP_STARTPLAYING"), skin.button))
		{

			CloseMenu();
		}
        
		GUI.DrawTexture(new Rect(0, 135, guiDesignWidth, 185), helpImageFooter, ScaleMode.StretchToFill);
        
		if(Car.useSlideControl)
			GUI.DrawTexture(new Rect(0, 0, guiDesignWidth, 155), helpImage2);
		else
			GUI.DrawTexture(new Rect(0, 0, guiDesignWidth, 155), helpImage3);
	}
}
