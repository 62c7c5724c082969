/*
 * Runs a car garage menu: it loads which cars are unlocked from remote app data, lists one
 * category's cars sorted by cost, previews the car being viewed, and lets the player buy and
 * select cars. Start waits for APIFunctions to load, then loads the unlocks and checks the daily
 * login reward. Update creates the preview car once its asset bundle is ready. SwitchCar destroys
 * that car and clears loadedCurrentCar, so Update loads the next one. currentCarNr is the car on
 * display and may be locked; selectedCar is the chosen car saved in PlayerPrefs. Camera FOV and
 * pitch are eased by coroutines, each guarded by its own flag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Garage : MonoBehaviour 
{
	public Transform carGarageParent;
	/// <summary>
	/// Static, so every Garage instance shares it; ShowGUI, the bar display and the buy button all
	/// read the car shown here.
	/// </summary>
	public static int 	currentCarNr = 0;
	private int 		selectedCar = 0;
	
	/// <summary>
	/// False means Update still has to instantiate currentCarNr; SwitchCar sets it back to false to
	/// request the next car.
	/// </summary>
	private bool loadedCurrentCar = false;
	GameObject currentCar;

	/// <summary>
	/// Car numbers run from 1 to totalCars; index 0 of per-car arrays is not counted as a car.
	/// </summary>
	public int 	totalCars = 51;

	/// <summary>
	/// Both arrays are indexed by car type (0 to 6, from GetCarType), not by car number.
	/// </summary>
	public int[] CarFOVList;
	public int[] CarRotationList;
	
	Camera mainCamera;
	Transform mainCameraTransform;
	
	public Texture2D garageBG;
	public Texture2D bar_empty;
	public Texture2D bar_filled;
	public Texture2D lockImage;
	
	public GUIStyle customButton;
	public GUIStyle customButtonCentered;
	public GUISkin skin;
	
	private int 	currentCarType = 0;
	private int 	totalAvailableCars = 0;
	public int		unlockedCarsAmount = 0;
		
	public Texture2D[] carTextures;
	public CarInfo[] carInfo;
	private bool garageIsOpen = false;
	
	private List<int> sortedCarList;
	
	/// <summary>
	/// Indexed directly by car number, which is why Awake sizes it totalCars + 1.
	/// </summary>
	private bool[] unlockedCar;
	
	/// <summary>
	/// These flags act as locks: a second ChangeFOV or ChangeCameraRotation waits until the running
	/// one finishes, so two never fight over the camera.
	/// </summary>
	bool okToChangeFOV = true;
	bool okToChangeRot = true;
	
	public Texture2D greyPixel;

	void Awake()
	{
		// With totalCars at 51, CarAllowed passes 45 numbers: 5 + 5 + 9 + 10 + 5 + 11.
		for(int i = 1; i <= totalCars; i++)
				if(CarAllowed(i))
					totalAvailableCars++;
		unlockedCar = new bool[totalCars + 1];
		// The saved car, or 48 when no key exists; LoadUnlockedCars later replaces it if that car
		// is not unlocked.
		selectedCar = currentCarNr = PlayerPrefs.GetInt("carInt", 48);
		currentCarType = GetCarType(currentCarNr);
		
		// Camera.main needs a camera tagged MainCamera; both fields are used later by the
		// camera-easing coroutines.
		mainCamera = Camera.main;
		mainCameraTransform = mainCamera.transform;
	}
	
	public int GetTotalCars()
	{
		return totalAvailableCars;
	}

	/// <summary>
	/// Only 1 to 10, 15 to 23 and 25 to 50 pass. Numbers 11 to 14, 24 and 51 are excluded, so the
	/// CarAllowed(51) check in ShowGUI hides that category button.
	/// </summary>
	bool CarAllowed(int i)
	{
		if(i >= 1 && i <= 5)return true;
		if(i >= 6 && i <= 10)return true;
		if(i >= 15 && i <= 23)return true;
		if(i >= 25 && i <= 34)return true;
		if(i >= 35 && i <= 39)return true;
		if(i >= 40 && i <= 50)return true;
		return false;
	}
	
	/// <summary>
	/// The list is sorted before the wait, so ShowGUI has a list while data loads. Unlocks are
	/// loaded before the daily check, and both wait for APIFunctions.
	/// </summary>
	IEnumerator Start()
	{
		SortCheapestCar();


		while(!APIFunctions.HasLoaded())
			yield return 0;
			
		yield return StartCoroutine(LoadUnlockedCars());
		yield return StartCoroutine(CheckLastPlay());
	}
	
	public void OpenGarage()
	{
		garageIsOpen = true;
		// The flag is set before the coroutine starts because ChangeCameraRotation reads it to
		// choose the pitch. A closed garage aims 4 degrees lower.
		StartCoroutine(ChangeCameraRotation(CarRotationList[currentCarType]));
	}
	
	public void CloseGarage()
	{
		garageIsOpen = false;
		StartCoroutine(ChangeCameraRotation(CarRotationList[currentCarType]));
	}
	
	
	public IEnumerator CheckLastPlay()
	{
        // Whole days since the Unix epoch in UTC; for example, 200000 seconds / 86400 gives day 2.
        System.TimeSpan diff = DateTime.UtcNow - new DateTime(1970, 1, 1);
        int timestamp = (int) diff.TotalSeconds; 
		int currentDay = timestamp / 86400; //tick every day

		while(!APIFunctions.HasLoaded())
			yield return 0;
		// The previous day is read before it is overwritten. A value of -1 is handled below as a
		// first play.
		int lastDay = APIFunctions.SP.GetLastPlayedDay();
		
		APIFunctions.SP.SetLastPlayedDay(currentDay);
		yield return StartCoroutine(APIFunctions.SP.PostAppData("lastday", "" + currentDay));
		
		
		
		if(lastDay == -1)
		{
			// A first-time player should have zero credits. Otherwise the account is flagged and
			// no welcome reward is given.
			if(APIFunctions.SP.GetCredits() != 0) 
			{
				Debug.LogError("Impossible!");
				StartCoroutine(APIFunctions.SP.PostAppData("isCheater", "creditsButNewPlayer"));
			}
			else
			{
				StartCoroutine(APIFunctions.SP.ReceiveCredits(100));
				MainMenuGUI.SP.SwitchMenu("welcomescreen");
			}
			
			//first time play game
		}else if(lastDay > currentDay)
		{
			// The stored day is later than today's day, so the clock has moved back since the last
			// session. Credits and unlocks are wiped and the scene is reloaded.
			Debug.LogError("CHEATER");
			yield return StartCoroutine(APIFunctions.SP.PostAppData("isCheater", "timeWarped"));
			yield return StartCoroutine(APIFunctions.SP.RemoveCredits( APIFunctions.SP.GetCredits() ));
			yield return StartCoroutine(APIFunctions.SP.PostAppData("unlockedcars", ""));
			Application.LoadLevel(Application.loadedLevel);
			//warped forwards in time
		}else if(lastDay == currentDay)
		{
			// Same day: nothing happens, so the reward below is given at most once per calendar
			// day.
			yield break;
			//all is well!
		}else{
			// Any earlier day, however many days ago, gives the same 50 credits.
			StartCoroutine(APIFunctions.SP.ReceiveCredits(50));
			MainMenuGUI.SP.SwitchMenu("welcomeback");
			//got 50 credits
		}
		
	}
	
	/// <summary>
	/// Unlocks arrive as car numbers joined by '#'. For example, "0#3#7" sets entries 0, 3 and 7.
	/// Empty pieces, as in the empty string written on a wipe, are skipped.
	/// </summary>
	public IEnumerator LoadUnlockedCars()
	{
		string unlockedCars = "";
		
		while(!APIFunctions.HasLoaded())
			yield return 0;
			
		unlockedCars = APIFunctions.SP.GetUnlockedCars();
		
		string[] unlocks = unlockedCars.Split("#"[0]);
		
		foreach(string unlocked in unlocks)
		{
			if(unlocked.Length >= 1)
			{
				// int.Parse allows trailing whitespace, so the appended space does not change the
				// number. Text that is not a number throws, and a number above totalCars indexes
				// past the array.
				int nr = int.Parse(unlocked + " ");
				unlockedCar[nr] = true;
			}
		}
		
		// The count is rebuilt from scratch. Cars with a cost of zero or less count as unlocked
		// even when the saved list omits them.
		unlockedCarsAmount = 0;
		for(int i = 1; i <= totalCars; i++)
		{
			if(!CarAllowed(i)) continue;
			if(carInfo[i].creditsCost <= 0 || unlockedCar[i])
			{
				unlockedCar[i] = true;
				unlockedCarsAmount++;
			}
		}

		
		// If the displayed car is locked, the view falls back to car 48. SelectCar keeps it only
		// if car 48 is unlocked; otherwise it logs an error.
		if(!unlockedCar[currentCarNr])
		{
			currentCarNr = 48;
			StartCoroutine(SwitchCar(currentCarNr));
			SelectCar(currentCarNr);
		}
		
		// Brings a preview dimmed as locked back to full colour. It does nothing if Update has not
		// created a car yet.
		SetMaterialsColor(1);
	}
	
	public IEnumerator SaveUnlockedCars()
	{
		// The list starts with "0", so it is never empty. For example, cars 1, 2 and 5 give
		// "0#1#2#5".
		string unlockedCars = "0";

		for(int i = 1; i <= totalCars; i++)
		{
			if(!CarAllowed(i)) continue;
			if(unlockedCar[i])
			{
				unlockedCars = unlockedCars + "#" + i;
			}
		}
		
		yield return StartCoroutine(APIFunctions.SP.PostAppData("unlockedcars", unlockedCars));
	}
	
	/// <summary>
	/// Selection sort by cost over the current type's allowed cars. For type 2: begin 11, end 21,
	/// leaving 15 to 20.
	/// </summary>
	public void SortCheapestCar()
	{
		int begin	= GetCarTypeBegin(currentCarType) + 1;
		int end		= begin + GetCarTypeCarCount(currentCarType);
		
		sortedCarList = new List<int>();
		ArrayList tempList = new ArrayList();
		
		for(int i = begin; i < end; i++)
		{
			if(!CarAllowed(i)) continue;
			tempList.Add(i);
		}
		
		while(tempList.Count > 0)
		{
			int cheapest = GetCheapestCarNumber(tempList);
			// ArrayList.Remove removes the first boxed int equal to the value, so each car number
			// leaves the list exactly once.
			tempList.Remove(cheapest);
			sortedCarList.Add(cheapest);
		}	
	}
	
	public int GetCheapestCarNumber(ArrayList carNumbers)
	{
		int winner = 0;
		int lowestCost = 99999;
		
		foreach(int i in carNumbers)
		{
			// The strict less-than keeps the lower car number when costs tie.
			if(carInfo[i].creditsCost < lowestCost)
			{
				winner = i;
				lowestCost = carInfo[i].creditsCost;
			}
		}
		
		return winner;
	}
	
	/// <summary>
	/// Splits car numbers into bands: 1 to 5, 6 to 10, then bands of ten; anything above 50 is type
	/// 6.
	/// </summary>
	public int GetCarType(int car)
	{
		if(car <= 5)  return 0;
		if(car <= 10) return 1;
		if(car <= 20) return 2;
		if(car <= 30) return 3;
		if(car <= 40) return 4;
		if(car <= 50) return 5;
		//51 is benchmarking car
		return 6;
	}
	
	/// <summary>
	/// Returns the number just before the type's first car; SortCheapestCar adds 1 and
	/// GetCarTypeCarCount gives the span.
	/// </summary>
	public int GetCarTypeBegin(int type)
	{
		if(type == 0) return 0;
		if(type == 1) return 5;
		if(type == 2) return 10;
		if(type == 3) return 20;
		if(type == 4) return 30;
		if(type == 5) return 40;
		if(type == 6) return 50;
		
		return 50;
	}
	
	public int GetCarTypeCarCount(int type)
	{
		if(type == 0) return 5;
		if(type == 1) return 5;
		if(type == 2) return 10;
		if(type == 3) return 10;
		if(type == 4) return 10;
		if(type == 5) return 10;
		if(type == 6) return 1;
		
		return 1;
	}
	
	public void SwitchCarType(int to)
	{
		currentCarType = to;
		// Resorting here changes which cars ShowGUI's grid shows on its next draw.
		SortCheapestCar();
	}
	
	public void CheckValidCar()
	{
		// When leaving, a browsed car that differs from the selected one is swapped back, so the
		// selected car is shown.
		if(currentCarNr != selectedCar)
			StartCoroutine(SwitchCar(selectedCar));
	}
	
	public static float GetGUIScale()
	{
		return MainMenuGUI.IsSmallScreen() ? 0.7619f : 1f;
	}
	
	/// <summary>
	/// Uses GUI calls, so it must run during an OnGUI pass. Large screens draw inside a 640 by 420
	/// group; small screens draw at 480 by 320 with a smaller scale.
	/// </summary>
	public void ShowGUI()
	{
		if(!MainMenuGUI.IsSmallScreen())
			GUI.BeginGroup(new Rect(0 ,0, 640, 420));
		
		GUI.skin = skin;

		
		GUI.DrawTexture(new Rect(0, 0, (MainMenuGUI.IsSmallScreen() ? 480	: 640) , (MainMenuGUI.IsSmallScreen() ? 320 : 420) ), garageBG, ScaleMode.StretchToFill);
		
		if(SGUI.Button(new Rect (4 * GetGUIScale() + 3, -3 , 120 * GetGUIScale(), 33 * GetGUIScale() ) , Language.Get("MAINMENU_BACK_BUTTON"), skin.button ))
		{
			CheckValidCar();
			MainMenuGUI.SP.SwitchMenu("");
		}
		
		SGUI.Label(new Rect(177 * GetGUIScale(), 8 * GetGUIScale(), 81 * GetGUIScale(), 24 * GetGUIScale()), Language.Get("GARAGE_CARTYPE"), customButton);
		// Category buttons are laid out in two rows of four. Types 3 and 6 are not in order across
		// them.
		if(SGUI.Button(new Rect (251 * GetGUIScale(), -3 , 113 * GetGUIScale(), 33 ) , Language.Get("GARAGE_CARTYPE0"), skin.button ))
		{
			MainMenuGUI.SP.playClickSound();
			SwitchCarType(0);
		}
		
		if(SGUI.Button(new Rect (385 * GetGUIScale(), -3 , 113 * GetGUIScale(), 33 ) , Language.Get("GARAGE_CARTYPE1"), skin.button ))
		{
			MainMenuGUI.SP.playClickSound();
			SwitchCarType(1);
		}
		
		if(SGUI.Button(new Rect (514 * GetGUIScale(), -3 , 113 * GetGUIScale(), 33 ) , Language.Get("GARAGE_CARTYPE2"), skin.button ))
		{
			MainMenuGUI.SP.playClickSound();
			SwitchCarType(2);
		}
		
		if(CarAllowed(51) && SGUI.Button(new Rect (117 * GetGUIScale(), 38 * GetGUIScale(), 113 * GetGUIScale(), 33 ) , Language.Get("GARAGE_CARTYPE6"), skin.button ))
		{
			MainMenuGUI.SP.playClickSound();
			SwitchCarType(6);
		}
		
		if(SGUI.Button(new Rect (251 * GetGUIScale(), 38 * GetGUIScale(), 113 * GetGUIScale(), 33 ) , Language.Get("GARAGE_CARTYPE4"), skin.button ))
		{
			MainMenuGUI.SP.playClickSound();
			SwitchCarType(4);
		}
		
		if(SGUI.Button(new Rect (385 * GetGUIScale(), 38 * GetGUIScale(), 113 * GetGUIScale(), 33 ) , Language.Get("GARAGE_CARTYPE5"), skin.button ))
		{
			MainMenuGUI.SP.playClickSound();
			SwitchCarType(5);
		}
		
		if(SGUI.Button(new Rect (514 * GetGUIScale(), 38 * GetGUIScale(), 113 * GetGUIScale(), 33 ) , Language.Get("GARAGE_CARTYPE3"), skin.button ))
		{
			MainMenuGUI.SP.playClickSound();
			SwitchCarType(3);
		}
		

		SGUI.Label(new Rect(19 * GetGUIScale(), 90 * GetGUIScale(), 190 * GetGUIScale(), 29 * GetGUIScale()), Language.Get("GARAGE_CARTYPE" + currentCarType), customButton);
		
		// Slot 0 is drawn without a count check, so the current type needs at least one car. Slots
		// go in two columns, and rows are 58 apart to match the slot height.
		CarGUISlot(sortedCarList[0], (0 	* GetGUIScale()), 126 * GetGUIScale());
		
		if(sortedCarList.Count >= 2)
			CarGUISlot(sortedCarList[1], (110 * GetGUIScale()), 126 * GetGUIScale());
			
		if(sortedCarList.Count >= 3)
			CarGUISlot(sortedCarList[2], (0 	* GetGUIScale()), 184 * GetGUIScale());
			
		if(sortedCarList.Count >= 4)
			CarGUISlot(sortedCarList[3], (110 * GetGUIScale()), 184 * GetGUIScale());
			
		if(sortedCarList.Count >= 5)
			CarGUISlot(sortedCarList[4], (0 	* GetGUIScale()), 242 * GetGUIScale());
			
		if(sortedCarList.Count >= 6)
			CarGUISlot(sortedCarList[5], (110 * GetGUIScale()), 242 * GetGUIScale());
			
		if(sortedCarList.Count >= 7)
			CarGUISlot(sortedCarList[6], (0 	* GetGUIScale()), 300 * GetGUIScale());
			
		if(sortedCarList.Count >= 8)
			CarGUISlot(sortedCarList[7], (110 * GetGUIScale()), 300 * GetGUIScale());
			
		if(sortedCarList.Count >= 9)
			CarGUISlot(sortedCarList[8], (0 	* GetGUIScale()), 358 * GetGUIScale());
			
		if(sortedCarList.Count >= 10)
			CarGUISlot(sortedCarList[9], (110 * GetGUIScale()), 358 * GetGUIScale());
		

		SGUI.Label(new Rect(304 * GetGUIScale(), 95 * GetGUIScale(), 273 * GetGUIScale(), 40 ), Language.Get("CARNAME_" + currentCarNr), customButtonCentered);
		SGUI.Label(new Rect(240 * GetGUIScale(),  347 * GetGUIScale(), 140 * GetGUIScale(), (20 * GetGUIScale())), Language.Get("GARAGE_SPEED_PROPERTY"), customButton);
		SGUI.Label(new Rect(240 * GetGUIScale(),  384 * GetGUIScale(), 140 * GetGUIScale(), (20 * GetGUIScale())), Language.Get("GARAGE_ACCELERATION_PROPERTY"), customButton);
		SGUI.Label(new Rect(447 * GetGUIScale(),  384 * GetGUIScale(), 140 * GetGUIScale(),  (20 * GetGUIScale())), Language.Get("GARAGE_BOOST_PROPERTY"), customButton);

		GUI.Label(new Rect(237 * GetGUIScale(), 364 * GetGUIScale(), 184 * GetGUIScale(), (20 * GetGUIScale())), bar_empty, customButton);
		GUI.Label(new Rect(237 * GetGUIScale(), 400 * GetGUIScale(), 184 * GetGUIScale(), (20 * GetGUIScale())), bar_empty, customButton);
		GUI.Label(new Rect(444 * GetGUIScale(), 400 * GetGUIScale(), 184 * GetGUIScale(), (20 * GetGUIScale())), bar_empty, customButton);
		
		ShowBars(242 * GetGUIScale(), 369 * GetGUIScale(), carInfo[currentCarNr].speedStars);
		ShowBars(242 * GetGUIScale(), 405 * GetGUIScale(), carInfo[currentCarNr].accelStars);
		ShowBars(449 * GetGUIScale(), 405 * GetGUIScale(), carInfo[currentCarNr].boostStars);
		
		
		// There are three states: locked, with a buy button only if credits cover the cost; shown
		// car already selected; or unlocked but not selected.
		if(!unlockedCar[currentCarNr])
		{
			GUI.Label(new Rect(390 * GetGUIScale(), 160 * GetGUIScale(), lockImage.width, 	lockImage.height), lockImage, customButton);
			if( APIFunctions.SP.GetCredits() >= carInfo[currentCarNr].creditsCost )
			{
				if(SGUI.Button(new Rect (453 * GetGUIScale(), 335 * GetGUIScale(), 166 * GetGUIScale(),  40 ) , Language.Get("GARAGE_BUY_CAR").Replace("${CREDITS}", "" + carInfo[currentCarNr].creditsCost), skin.button ))
				{ 
					MainMenuGUI.SP.playClickSound();
					StartCoroutine(BuyCar(currentCarNr));
				}
			}
		}else if(selectedCar == currentCarNr)
		{
				SGUI.Label(new Rect (453 * GetGUIScale(), 345 * GetGUIScale(), 166 * GetGUIScale(),  40 ) , Language.Get("GARAGE_SELECTED_CAR"), skin.label);
		}else{
			if(SGUI.Button(new Rect (453 * GetGUIScale(), 345 * GetGUIScale(), 166 * GetGUIScale(),  40 ) , Language.Get("GARAGE_SELECT_CAR"), skin.button ))
			{
				SelectCar(currentCarNr);
			}
		}
		
		
		if(!MainMenuGUI.IsSmallScreen())
			GUI.EndGroup();

	}
	
	public IEnumerator BuyCar(int buyCarNr)
	{
		// App data is refreshed first, so the credit check below uses the server's current count.
		yield return StartCoroutine(APIFunctions.SP.RequestAppData());

		// Callers pass currentCarNr, so the cost is read from the same car being bought.
		if(carInfo[currentCarNr].creditsCost > APIFunctions.SP.GetCredits())
		{
			MainMenuGUI.SP.SwitchMenu("notenoughcredits");
			mainCameraTransform.localEulerAngles = new Vector3(14, 20, mainCameraTransform.localEulerAngles.z);
			yield break;
		}
		
		yield return StartCoroutine(APIFunctions.SP.RemoveCredits( carInfo[currentCarNr].creditsCost ));

		
		// Started without waiting, so BuyCar ends while the save runs.
		StartCoroutine(BoughtCar(buyCarNr) );
	}
	
	public IEnumerator BoughtCar(int buyCarNr)
	{
		unlockedCarsAmount++;
		// The car is marked unlocked before saving, because SaveUnlockedCars writes the whole list
		// from this array.
		unlockedCar[buyCarNr] = true;
		yield return StartCoroutine(SaveUnlockedCars());
		

		// The event carries the new unlocked total as both label and value.
		SpilAPI.SP.instance.TrackEventDetailed("BoughtCar", "NewTotalUnlockedCars", unlockedCarsAmount.ToString(), unlockedCarsAmount);
		
		
		SetMaterialsColor(1);
		
		audio.Play();
		
		SelectCar(buyCarNr);
	}
	
	/// <summary>
	/// Refuses locked cars. A success stores the choice in PlayerPrefs, read again in Awake, and
	/// closes the menu.
	/// </summary>
	public void SelectCar(int to)
	{
		if(!unlockedCar[to])
		{
			Debug.LogError("Trying to switch to invalid car" + to);
			return;
		}
		
		PlayerPrefs.SetInt("carInt", to);
		
		
		selectedCar = to;
		
		MainMenuGUI.SP.SwitchMenu(""); //exit menu
	}
	
	
	/// <summary>
	/// Draws up to five segments 35 units apart and 34 wide, leaving a 1-unit gap at scale 1.
	/// Values of 5 or more fill all five; 0 or less draw none.
	/// </summary>
	public void ShowBars(float begX, float begY, int stars)
	{
		if(stars >= 1)
			GUI.Label(new Rect(begX,     begY,   34 * GetGUIScale(), 10 * GetGUIScale()), bar_filled, customButton);
			
			
		if(stars >= 2)
			GUI.Label(new Rect(begX + (35 * GetGUIScale()) ,     begY,   34 * GetGUIScale(), 10 * GetGUIScale()), bar_filled, customButton);
			
		if(stars >= 3)
			GUI.Label(new Rect(begX + (35 * GetGUIScale() * 2) , begY,   34 * GetGUIScale(), 10 * GetGUIScale()), bar_filled, customButton);
			
		if(stars >= 4)
			GUI.Label(new Rect(begX + (35 * GetGUIScale() * 3) , begY,   34 * GetGUIScale(), 10 * GetGUIScale()), bar_filled, customButton);
			
		if(stars >= 5)
			GUI.Label(new Rect(begX + (35 * GetGUIScale() * 4) , begY,   34 * GetGUIScale(), 10 * GetGUIScale()), bar_filled, customButton);
	}
	
	public void CarGUISlot(int carNr, float x, float y)
	{
		
		// Clicking a thumbnail only previews the car; selecting it takes the separate select
		// button.
		if(GUI.Button(new Rect(x, y, 107 * GetGUIScale(), 58 * GetGUIScale()), carTextures[carNr], customButton))
		{
			MainMenuGUI.SP.playClickSound();
			StartCoroutine(SwitchCar(carNr));
			
		}
		
		// Locked cars get the lock image and their cost drawn over the thumbnail.
		if(!unlockedCar[carNr])
		{
			GUI.Label(new Rect(x, y, 107 * GetGUIScale(), 58 * GetGUIScale()), lockImage, customButton);
			SGUI.Label(new Rect(x + 50 * GetGUIScale(), y + 30 * GetGUIScale(), 60 * GetGUIScale(), 40 * GetGUIScale()), carInfo[carNr].creditsCost + "", customButton);
		}
	}
	
	void Update()
	{
		// Polls every frame until the bundle reports the car ready. It then loads the car once
		// until SwitchCar clears the flag.
		if(!loadedCurrentCar)
		{
			if(AssetBundleLoader.IsCarReady(currentCarNr))
			{
				loadedCurrentCar = true;
				// The car is parented and its local transform reset, so it sits exactly at
				// carGarageParent's origin.
				currentCar = Instantiate( AssetBundleLoader.GetCar(currentCarNr) , carGarageParent.position, Quaternion.identity) as GameObject;
				currentCar.transform.parent = carGarageParent;
				currentCar.transform.localPosition = new Vector3(0, 0, 0);
				currentCar.transform.localEulerAngles = new Vector3(0, 0, 0);
				
				if(!unlockedCar[currentCarNr])
				{
					// Locked cars are dimmed to 0.15 grey until bought.
					SetMaterialsColor(0.15f);
				}
				
				currentCarType = GetCarType(currentCarNr);
				int fov = CarFOVList[currentCarType];
				// Large screens get 20 extra degrees; for example, a list value of 40 becomes 60.
				if(!MainMenuGUI.IsSmallScreen())
					fov += 20;
				StartCoroutine(ChangeFOV(fov));
				StartCoroutine(ChangeCameraRotation(CarRotationList[currentCarType]));
			}
		}
	}
	
	/// <summary>
	/// Sets every material on every child renderer to a grey of the given value; 1 is white, which
	/// leaves textures unchanged.
	/// </summary>
	public void SetMaterialsColor(float value)
	{
		// Before Update has placed the first car there is nothing to tint.
		if(currentCar == null) return;
		foreach(Renderer carRenderer in currentCar.GetComponentsInChildren<Renderer>())
			foreach(Material mat in carRenderer.materials)
				mat.color = new Color(value, value, value);
	}
	
	
	public IEnumerator ChangeFOV(int to)
	{
		while(!okToChangeFOV) yield return 0;
		okToChangeFOV = false;
		// Moves at 20 degrees per second toward the target and snaps once within 1 degree. For
		// example, going from 60 to 40 takes about one second.
		float diff = mainCamera.fieldOfView - to;
		int dir = 1;
		if(diff < 0) dir = -1;
		
		while(diff * dir > 1)
		{
			float change = dir * Time.deltaTime * 20;
			diff -= change;
			mainCamera.fieldOfView -= change;
			yield return 0;
		}
		
		mainCamera.fieldOfView = to;
		okToChangeFOV = true;
	}
	

	
	public IEnumerator ChangeCameraRotation(int to)
	{

		// Applied before the wait, so a call made while closed keeps the lower target even if the
		// garage opens during the wait.
		if(!garageIsOpen) to -= 4;

		while(!okToChangeRot) yield return 0;
		okToChangeRot = false;
		// localEulerAngles.x is read as 0 to 360, so the step direction comes from the raw
		// difference.
		float diff = mainCameraTransform.localEulerAngles.x - to;
		int dir = 1;
		if(diff < 0) dir = -1;
		
		// Turns at 10 degrees per second and stops within 0.5 degrees, then sets the exact angle
		// while keeping y and z.
		while(diff * dir > 0.5f)
		{
			float change = dir * Time.deltaTime * 10;
			diff -= change;
			mainCameraTransform.localEulerAngles -= new Vector3(change, 0,0);
			yield return 0;
		}
		
		mainCameraTransform.localEulerAngles = new Vector3(to, mainCameraTransform.localEulerAngles.y, mainCameraTransform.localEulerAngles.z);
		okToChangeRot = true;
	}

	public IEnumerator SwitchCar(int newInt)
	{
		// Clicks made while a car is still loading are dropped instead of queued.
		if(!loadedCurrentCar) yield break;
		currentCarNr = newInt;
		currentCarType = GetCarType(currentCarNr);
		SwitchCarType(currentCarType);
		
		Destroy(currentCar);

		// Every object tagged Bot is destroyed along with the preview car.
		foreach (GameObject carGO in GameObject.FindGameObjectsWithTag("Bot")) {
			Destroy(carGO);
		}
		yield return 0; //wait one frame so the destroyed objects are gone


	
		// Clearing the flag after the frame hands loading of the new currentCarNr to Update.
		loadedCurrentCar = false;
	}
}
