/*
 * Keeps the player's name, credits, unlocked cars, last played day and play time in PlayerPrefs,
 * behind a single persistent instance reached through SP. Awake loads the saved name, logs in with
 * a fixed ID of 1 and reads the stored data. Credit changes go through ReceiveCredits or
 * RemoveCredits, which pass to SetCredits for a tamper check before saving. A uid of "-1" makes
 * the session calls skip their work, and DropMessage takes semicolon-separated commands from the
 * hosting page.
 */
using UnityEngine;
using System.Collections;

using LitJson;



public class APIFunctions : MonoBehaviour
{
	public static int APIFunctionsRetryCount = 0;
	public static int APIFunctionsMaxRetryCount = 4;
	public static APIFunctions SP;
	private static bool initialized = false;
	
	private int crashdriveCredits;
	/// <summary>
	/// Shadow value holding twice the credit count. It changes in step with crashdriveCredits, so
	/// an edit to one of the two alone can be caught by SetCredits.
	/// </summary>
	private int crashdriveCreditsDoubled;
	private string unlockedCarsString = string.Empty;
	private int lastPlayedDayInt;
	
	//for game keeping track of play time
	public static int totalPlayTime;
	
	public static string uid;
	public static string username;
	public static Hashtable theAPIResponse;
	private float timeStarted;
	
	//sent from netlog via javascript
	private string netlogToken = string.Empty;
	private string netlogLanguage = string.Empty;
	
	void Awake()
	{
		// A later instance destroys its own object, so only one SP survives across scene loads.
		if(SP && SP != this)
		{
			Destroy(this.gameObject);
			return;
		}
		
		DontDestroyOnLoad(this);
		SP = this;
		
		string tempName = PlayerPrefs.GetString("playerName", "You");
		
		LoggedIn(tempName, tempName, 1);
		initialized = true;
		GotAppData();
	}
	
	public void ChangeName(string name)
	{
		username = name;
		if(username == "Guest")
		{
			username = "Player " + Random.Range(1,999);
		}
		
		PlayerPrefs.SetString("playerName", username);
		return;
	}
	
	public void LoggedIn(string nickname, string name, int ID)
	{
		ChangeName(name);
		uid = "" + ID;
		StartCoroutine(RequestAppData());
	}

	public IEnumerator RequestAppData()
	{
		if(uid == "-1")
		{
			yield break;
		}
		
		GotAppData();
	}

	public void GotAppData()
	{	
		// Values are stored as strings; int.Parse throws if a stored value is not a whole number.
		lastPlayedDayInt = int.Parse(PlayerPrefs.GetString("lastday", "-1"));
		
		crashdriveCredits = int.Parse(PlayerPrefs.GetString("CDcredits", "0"));
		
		crashdriveCreditsDoubled = crashdriveCredits*2;		
		
		unlockedCarsString = PlayerPrefs.GetString("unlockedcars", string.Empty);	
		
		totalPlayTime = int.Parse(PlayerPrefs.GetString("totalPlayTime", "0"));
		
		initialized = true;
		
	}

	public IEnumerator PostAppData(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		yield break;
	}
		
	public static bool HasLoaded()
	{
		return(initialized);
	}
	
	/// <summary>
	/// Waits 0.1 seconds, asks a web player page for user details if still uninitialized, then
	/// yields a frame at a time until initialized is true.
	/// </summary>
	IEnumerator Start()
	{
		yield return new WaitForSeconds(0.1f);
		
		if(!initialized && Utils.IsWebPlayer())
		{
			Application.ExternalCall("GetUserDetails", string.Empty);
		}
		
		while(!initialized)
		{
			yield return 0;
		}
	}
	
	public void PrintError(string err)
	{
		Debug.LogError("Norroro->PrintError: " + err);
	}
		
	public IEnumerator StartGame()
	{
		if(uid == "-1")
		{
			yield break;
		}
		
		timeStarted = Time.time;
	}
	
	public IEnumerator EndGame()
	{
		if(uid == "-1")
		{
			yield break;
		}
		
		// Adds the whole seconds since StartGame; the cast truncates, so 12.7 seconds adds 12.
		totalPlayTime += (int)(Time.time-timeStarted);
		yield return StartCoroutine(PostAppData("totalPlayTime", totalPlayTime+""));
	}
	
	public IEnumerator UpdateHighscore(int score)
	{
		if(uid == "-1")
		{
			yield break;
		}
		
		// Rejects scores above 500 per second since startup: at a Time.time of 10, anything over
		// 5000 is refused.
		if(score > (Time.time*500))
		{
			Debug.LogError("Impossible score:" + score + " in " + Time.time);         
			yield break;
		}
	}
	
	public int GetCredits()
	{
		return(crashdriveCredits);
	}
	
	public string GetUnlockedCars()
	{
		GotAppData();
		return(unlockedCarsString);
	}
	
	public int GetLastPlayedDay()
	{
		return(lastPlayedDayInt);
	}
	
	public void SetLastPlayedDay(int newDay)
	{
		lastPlayedDayInt = newDay;
	}
	
	public IEnumerator SetCredits()
	{
		// If the credits exceed half the shadow, the shadow wins. With 100 credits and a shadow of
		// 200, an edited value of 500 is put back to 100; only raised values are caught.
		if(crashdriveCreditsDoubled * 0.5f < crashdriveCredits)
		{
			crashdriveCredits = (int)(crashdriveCreditsDoubled * 0.5f);
			Debug.LogError("Cheater: credits");
		}
		yield return StartCoroutine(PostAppData("CDcredits", crashdriveCredits+""));
	}
	
	public IEnumerator ReceiveCredits(int much)
	{
		crashdriveCredits += much;
		crashdriveCreditsDoubled += much*2;
		yield return StartCoroutine(SetCredits());
	}
	
	public IEnumerator RemoveCredits(int much)
	{
		crashdriveCredits -= much;
		crashdriveCreditsDoubled -= much*2;
		yield return StartCoroutine(SetCredits());
	}
	
	public void DropMessage(string msg)
	{			
		Debug.Log ("DropMessage " + msg);
		
		// Messages take the form "operation;payload", split at the first semicolon; text without a
		// semicolon is ignored.
		int splitPoint = msg.IndexOf(";");
		
		if(splitPoint != -1)
		{
			string operation = msg.Substring(0, splitPoint);
			string toevoeging = msg.Substring(splitPoint+1);
			
			if(operation == "refreshMoney")
			{
				StartCoroutine( RequestAppData() );
			}
			
			if(operation == "SetUID")
			{
				uid = toevoeging + "";
			}
			else if(operation == "SetName")
			{
				if(toevoeging == "Guest")
				{
					toevoeging = "Player " + Random.Range(1,999);
				}
				
				PlayerPrefs.SetString("playerName", toevoeging);
				username = toevoeging;
			}
			else if(operation == "NetlogToken")
			{
				netlogToken = toevoeging;
			}
			else if(operation == "NetlogLanguage")
			{
				netlogLanguage = toevoeging;
			}
			else if(operation == "DoneSending")
			{
				// For a uid of "-1", this message is what marks the API as initialized.
				if(uid == "-1")
				{
					Debug.Log ("API init: success");
					initialized = true;
				}
				else if(netlogToken != string.Empty && netlogLanguage != string.Empty)
				{
				}
			}
		}
	}
	
	public static void SetPanicText(string p)
	{
		Debug.LogError("SHOULD NEVER HAPPEN! Error:" + p);
	}
}
