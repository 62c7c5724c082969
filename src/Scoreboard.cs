/*
 * Keeps the running score and the best score for each level, and feeds the on-screen score text
 * and timed messages. AddScore adds to the static score and to the local player's entry in
 * GameSetup's list, saving any new best. Start carries over an "oldScore" saved in prefs and then
 * zeroes it. RebuildScoreList runs every 0.6 seconds, sorting GameSetup's player list by score and
 * building text for the local player.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;

public class ScoreInfo {
	public int score = 0;
	public PhotonPlayer player = null;
	public int lastUpdate = 0;
	public string playerName = string.Empty;
	public int rank = 0;
}



/// <summary>
/// Score state is static, so it lasts across scenes; Awake resets score and Start the gap and looping finds.
/// </summary>
public class Scoreboard : MonoBehaviour {
	public GUISkin skin;
	
	public static Scoreboard SP;
	
	public static float lastAirTime;
	public static float bestAirTime;
	public static float lastJump;
	public static float bestJump;
	public static float bestAngles;
	public static float lastAngles;
	public static int loopingCount;
	public static int gapCount;
	public static int score;
	public static int totalLoopings;
	public static int totalGaps;
	
	public float lastScoreShare = 0;
	public int onlineScoreID = 0;
	public int lastRanksScore = 0;
	
	public static string newRecordMessage = string.Empty;
	public bool hidestats = true;
	public float newRankTextTimeout = 0;
	public string WEBSITEURL = "http://www.games-portal.example/games/";
	public int nextRanksScore = 1000;
	public int nextRanksRank = -1;
	public int currentRank = 100;
	public string nextRankPlayer = "Loading..";
	public float lastHighscorePosting = -10;
	
	public bool currentlyPosting = false;
	public GUIStyle statBoxStyle;
	private GameSetup gameSetup;
	private int bestScore = 0;
	private ArrayList messagesList;

	public UIScrollList guiMessageList;
	public GameObject guiMessagePrefab;
	public SpriteText spriteTextScore;

	public string playerName =string.Empty;
	private string scoreText = "Loading scores";
	private int scoreTextLines = 1;
	
	
	void Awake(){
		// The best score is stored per scene index; for example, level 2 uses "bestscore2".
		bestScore = PlayerPrefs.GetInt("bestscore"+Application.loadedLevel,0);
		SP = this;
		score = 0;
	}
	
	void Start () {
		gameSetup = GameSetup.SP;
		
		// Reading and then zeroing oldScore means a carried-over score is added only once.
		int oldscore = PlayerPrefs.GetInt("oldScore",0);
		PlayerPrefs.SetInt("oldScore",0);
		AddScore(oldscore);
		
		nextRanksScore = 1000;
		nextRankPlayer="Loading..";
		messagesList = new ArrayList();
		// Both totals are the tagged objects found, and each level counts its finds from 0.
		totalLoopings = GameObject.FindGameObjectsWithTag("Loopings").Length;
		totalGaps = GameObject.FindGameObjectsWithTag("Gaps").Length;
		loopingCount = gapCount = 0;
		playerName = PlayerPrefs.GetString("playerName");
		// Starting 10 seconds back lets the first normal post pass the 5-second check at once.
		// Update-only posts still wait another 20 seconds.
		lastHighscorePosting = Time.time-10.0f;

		InvokeRepeating("RebuildScoreList",0.0f,0.6f);
	}
	
	public IEnumerator NewScoreMessage(string message, float seconds){
		// Adds one list item showing the message and removes it after the given seconds; several
		// can be on screen at once.
		UIListItem listItem = (UIListItem)guiMessageList.CreateItem(guiMessagePrefab) ;
		SpriteText st = listItem.GetComponentInChildren<SpriteText>();
		st.Text = message;
		yield return new WaitForSeconds(seconds);
		guiMessageList.RemoveItem(listItem, true);
		yield return 0;
	}

	void DISABLED_OnGUI(){
		GUI.skin = skin;
		string all = string.Empty;
		int extraHeight = 0;
		foreach(string s in messagesList){
			all += s+"\n";
			extraHeight+=45;
		}
		if (extraHeight != 0) SGUI.Label(new Rect(Screen.width/2-250,Screen.height/2-extraHeight*0.5f,500,extraHeight), all, "labelCentered");
		
		
	}
	public void ResetStats(){
		
	}

	public void RebuildScoreList(){
		// GetPlayerList returns GameSetup's list itself, so this sorts that list in place.
		ArrayList listCopy = gameSetup.GetPlayerList();
		listCopy.Sort(new PlayerInfoListSorter());
		scoreTextLines = 1;
		scoreText = string.Empty;
		foreach(PlayerInfo inf in listCopy){
			scoreTextLines++;
			
			if(inf.isLocal){
				scoreText+="Score: \\cFF0000FF"+inf.score+"\\cFFFFFFFF\n";
			}
		}
	}
	[RPC]
	public void AddScore(int points){
		score += points;
		gameSetup.localPlayerInfo.score+=points;
		spriteTextScore.Text="Score: "+score;
		if (score>bestScore){
			bestScore =score;
			PlayerPrefs.SetInt("bestscore"+Application.loadedLevel,score);
		}
	}
	
	public void postScore(string name, int score, int onlyUpdate){
		// Returns while a post runs, within 5 seconds of the last post, or, for update-only calls
		// (onlyUpdate 1), within 30 seconds. For example, with the last post at 100 s, a call at
		// 104 returns, an update-only call at 120 returns, and a normal call at 106 goes through.
		if (currentlyPosting || lastHighscorePosting+5.0f >= Time.time || (onlyUpdate==1 && lastHighscorePosting+30.0f >= Time.time)) return;
		lastHighscorePosting = Time.time;
	}
}
