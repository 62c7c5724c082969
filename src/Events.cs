/*
 * Runs a cycle of timed in-game events (purple gap, checkpoint race, score gain, coin pickup) and
 * shows the active one on two sprite texts. StartEvent picks an event, calls its Start method to
 * set the description, flags and spawned objects, then starts the timer. Update counts down,
 * redraws the text and, on the master client, ends gap, checkpoint and pickup events through their
 * failed or finished method when time runs out. The score event ends through its own coroutine.
 * Every ending goes through FinishedEvent, which pays out a local win and then either closes a
 * challenge run or waits ten seconds and starts a new random event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Events : MonoBehaviour
{
	/// <summary>
	/// Static handle to the instance, assigned in Awake so other scripts can reach it without a
	/// lookup.
	/// </summary>
	public static Events SP;
	
	/// <summary>
	/// True from an event's start until FinishedEvent clears it; the finish methods return early
	/// while it is false, so an event is only finished once.
	/// </summary>
	bool runningEvent = false;
	/// <summary>
	/// True while FinishedEvent waits before the next event, so StartEvent refuses to begin an
	/// event during that pause.
	/// </summary>
	bool eventLoopRunning = false;
	
	GameEvent currentEvent;
	string eventDescription = string.Empty;
	
	Scoreboard scoreboard;
	GameSetup gameSetup;

	/// <summary>
	/// Absolute end time in game seconds, truncated to int; Update derives timeLeft from it each
	/// frame.
	/// </summary>
	int eventTimeout = 0;
	public SpriteText spriteTextTime;
	public SpriteText spriteTextEvent;
	
	/// <summary>
	/// Read in Start only when a challenge is active, and zero means use the default. The
	/// checkpoint race reads it as minutes, the score and pickup events as their goal.
	/// </summary>
	int challengeParameter = 0;
	/// <summary>
	/// Coin goal of the current pickup event, compared with the total coins collected in
	/// FinishedPickupEvent.
	/// </summary>
	int thisEventParameter = 0;
	
	string eventStatusText = string.Empty;
	int eventStatusInt = 0;
	
	public AudioClip endGameSound;
	
	/// <summary>
	/// Index of the last randomly chosen event, used for a single reroll on a repeat; -1 means no
	/// random event yet.
	/// </summary>
	int lastEvent = -1;
	
	/// <summary>
	/// End time of StartScoreEvent's wait loop; Update moves it into the past to end a score
	/// challenge early.
	/// </summary>
	float scoreWaitTime;
	
	void Awake()
	{
		SP = this;
		
		spriteTextTime.Text = string.Empty;
		spriteTextEvent.Text = string.Empty;
	}
	
	public int GetEventParameter()
	{
		return thisEventParameter;
	}

	/// <summary>
	/// Scoreboard and GameSetup are cached here, so the score and finish methods depend on Start
	/// having run first.
	/// </summary>
	void Start()
	{
		challengeParameter = 0;
		if(GameSetup.SP.GetChallengeNr() != 0)
		{
			audio.Play();
			challengeParameter = PlayerPrefs.GetInt ("challengeParameter", 0); 
		}
		
		scoreboard = Scoreboard.SP;
		gameSetup = GameSetup.SP;
	}
	
	public void SetStatusInt(int newI)
	{
		this.eventStatusInt = newI;
	}

	[RPC]
	public void SetTimeLeft(int timeLeft)
	{
		// Converts a relative duration into the absolute end time, e.g. Time.time 12.7 plus 60
		// gives 72.
		eventTimeout = (int)(Time.time + timeLeft);
	}
	
	int timeLeft = 0;
	
	/// <summary>
	/// Uses the timeLeft that Update computed on the previous frame, since Update calls this before
	/// recomputing it. Example: timeLeft 125 gives sec "5", padded to "05", and min 125/60 = 2 by
	/// integer division, so the text reads "2:05". Once the timeout passes, the time text keeps its
	/// last value.
	/// </summary>
	void EventGUI()
	{
		if(runningEvent)
		{
			if(eventTimeout > Time.time)
			{
				string sec = (timeLeft % 60) + string.Empty;
				string min = Mathf.Ceil((timeLeft / 60)) + string.Empty;
				if(sec.Length <= 1)
					sec = "0" + sec;
		
				spriteTextTime.Text = min + ":" +	sec;
			}
			
			string text = Color.red + Language.Get("EVENT_CURRENTEVENT") + " " + Color.yellow + eventDescription;
			// The status line only appears for events that set eventStatusText, which the pickup
			// and checkpoint starts do on the master client.
			if(eventStatusText != string.Empty)
			{
				text += "\n" + eventStatusText + " " + Color.red + eventStatusInt;
			}
			
			spriteTextEvent.Text = text;
		}
	}
	
	void Update()
	{
		if(!runningEvent)
			return;
			
		EventGUI();
		
		// Truncated toward zero, so the event ends on the first frame less than one second before
		// eventTimeout.
		timeLeft = (int)(eventTimeout - Time.time);
		// FinishedEvent clears runningEvent before its first yield, so this branch runs on a
		// single frame and the early return above stops it on the next.
		if(timeLeft <= 0)
		{
			if(PhotonNetwork.isMasterClient)
			{
				// The score event is left alone here because StartScoreEvent ends it after its own
				// wait.
				if(currentEvent == GameEvent.purplegap)
					GapEventFailed();
				else if(currentEvent == GameEvent.checkpointrace)
					CheckpointEventFailed();
				else if(currentEvent == GameEvent.scoregain)
				{
				}
				else if(currentEvent == GameEvent.pickupevent)
					FinishedPickupEvent();
				else
					Debug.LogError("Unknown event!");
			}
		}
		else {

			// In a score challenge, reaching the goal pulls scoreWaitTime into the past so
			// StartScoreEvent's loop exits within a second.
			if(GameSetup.SP.GetChallengeNr() != 0 && currentEvent == GameEvent.scoregain)
			{
				if(GameSetup.SP.localPlayerInfo.score >= challengeParameter)
				{
					scoreWaitTime = Time.time - 1;
				}
			}
		}
	}
	
	/// <summary>
	/// Runs only on the master client and only when no event is running and no pause is pending. A
	/// non-negative argument picks that GameEvent directly. A negative one draws from indices 0 to
	/// 2, since Random.Range with ints excludes the upper bound. A repeat of the last draw gets one
	/// reroll, so a repeat is still possible.
	/// </summary>
	public IEnumerator StartEvent(int startEvent)
	{
		if(eventLoopRunning || runningEvent || !PhotonNetwork.isMasterClient)
			yield break;
		
		if(PhotonNetwork.isMasterClient)
		{
			StopAllEvents();
		}
		else
			StopAllEvents();
			
		// Short pause between clearing leftover objects and starting the new event.
		yield return new WaitForSeconds(0.2f);
		
		if(startEvent >= 0)
		{
			currentEvent = (GameEvent)startEvent;
		}
		else
		{
			currentEvent = (GameEvent)Random.Range(0, 3);
			if(lastEvent != -1 && lastEvent == (int)currentEvent)
			{
				currentEvent = (GameEvent)Random.Range(0, 3);
			}
			
			lastEvent = (int)currentEvent;
		}
			
		runningEvent = true;
		
		// The 10-second default is only kept when the event value is unknown.
		int timeoutSeconds = 10;
		
		if(currentEvent == GameEvent.purplegap)
		{
			StartPurpleGapEvent();
			timeoutSeconds = 240;
		}
		else if(currentEvent == GameEvent.checkpointrace)
		{
			StartCheckpointRace();
			//if challenge
			if(challengeParameter != 0)
			{
				// Challenge value counts minutes here, e.g. 4 gives 240 seconds.
				timeoutSeconds = challengeParameter * 60;
			}
			else
				timeoutSeconds = 300;
		}
		else if(currentEvent == GameEvent.scoregain)
		{
			int score = 2000;
			//if challenge
			if(challengeParameter != 0)
				score = challengeParameter;
			
			timeoutSeconds = 180;
			// Started as a coroutine because the score event waits out its own duration before
			// deciding a winner.
			StartCoroutine(StartScoreEvent(score));
		}
		else if(currentEvent == GameEvent.pickupevent)
		{
			int goal = 15;
			//if challenge
			if(challengeParameter != 0)
				goal = challengeParameter;
			timeoutSeconds = 240;
			thisEventParameter = goal;
			StartPickupEvent(goal);
		}
		else
		{
			Debug.LogError("Unknown event!");
		}
		
		if(PhotonNetwork.isMasterClient)
		{
			StartTimer(timeoutSeconds);
		}
		else
		{
			StartTimer(timeoutSeconds);
		}
	}

	[RPC]
	void StartTimer(int seconds)
	{
		// Truncates Time.time before adding, e.g. 12.7 plus 300 gives 312.
		eventTimeout = (int)Time.time + seconds;
	}

	[RPC]
	void StartPickupEvent(int pickupGoal)
	{
		// Every client sets the message, description and flags; only the master client spawns
		// coins and starts the status counter.
		StartCoroutine(Scoreboard.SP.NewScoreMessage(Language.Get("EVENT_STARTED_PICKUP").Replace("${X}", pickupGoal+""), 5.0f));
		eventDescription = Language.Get("EVENT_DESCR_PICKUP").Replace("${X}", pickupGoal+"");
		runningEvent = true;
		currentEvent = GameEvent.pickupevent;
		
		if(!PhotonNetwork.isMasterClient)
			return;
		
		EventSpawner.SP.StartCoins();
		
		eventStatusText = "Collected coins:";
		eventStatusInt = 0;
	}
	
	[RPC]
	IEnumerator StartScoreEvent(int scoreGoal)
	{
		StartCoroutine(scoreboard.NewScoreMessage(Language.Get("EVENT_STARTED_SCORE").Replace("${X}", "" + scoreGoal), 5.0f));
		eventDescription = Language.Get("EVENT_DESCR_SCORE").Replace("${X}", "" + scoreGoal);
		runningEvent = true;
		currentEvent = GameEvent.scoregain;
		
		if(!PhotonNetwork.isMasterClient)
			yield break;
		
		// FinishedScoreEvent subtracts each stored clone's score from the live player's score to
		// get what each player gained during the event.
		ArrayList tmp = gameSetup.GetPlayerListCopy();
		ArrayList scoreListCopy = new ArrayList();
		foreach(PlayerInfo playerI in tmp)
		{
			scoreListCopy.Add(playerI.Clone());
		}
		
		// Waits up to 180 seconds, checking once per second, and Update can shorten this in a
		// challenge.
		scoreWaitTime = Time.time + 180;
		while(scoreWaitTime > Time.time)
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		FinishedScoreEvent(scoreListCopy, scoreGoal);
	}
	
	[RPC]
	void StartCheckpointRace()
	{
		Debug.Log ("StartCheckpointRace 1");
		StartCoroutine(Scoreboard.SP.NewScoreMessage(Language.Get("EVENT_STARTED_CHECKPOINTS"), 5.0f));
		eventDescription = Language.Get("EVENT_DESCR_CHECKPOINTS");
		runningEvent = true;
		currentEvent = GameEvent.checkpointrace;
		EventSpawner.SP.StartCheckpoints();
		
		if(!PhotonNetwork.isMasterClient)
			return;
		
		Debug.Log ("StartCheckpointRace3");
		
		eventStatusText = "Checkpoints:";
		eventStatusInt = 0;
	}
	
	[RPC]
	void StartPurpleGapEvent()
	{
		StartCoroutine(Scoreboard.SP.NewScoreMessage(Language.Get("EVENT_STARTED_PURPLEGAP"), 5.0f));
		eventDescription = Language.Get("EVENT_DESCR_PURPLEGAP");
		runningEvent = true;
		currentEvent = GameEvent.purplegap;
		
		if(!PhotonNetwork.isMasterClient)
			return;
		
		// Picks one random object tagged Gaps; at least one must exist, because indexing an empty
		// array throws.
		GameObject[] gaps = GameObject.FindGameObjectsWithTag("Gaps");
		GameObject theGap = gaps[Random.Range(0, gaps.Length)];
		ScoreColliderScript gapScript = 
			theGap.GetComponent<ScoreColliderScript>();
		
		if(PhotonNetwork.isMasterClient)
		{
			gapScript.StartGAPEvent();
		}
		else
		{
			gapScript.StartGAPEvent();
		}
	}
	
	/// <summary>
	/// Resets every player's tmpCounter, counts picked-up coins per picker, then removes the coins.
	/// totalCoins is counted before removal, so it is the number that were spawned.
	/// </summary>
	public void FinishedPickupEvent()
	{
		Debug.Log ("FinishedPickupEvent (coins) ");
		if(!runningEvent)
			return;
		
		ArrayList l = gameSetup.GetPlayerList();
		foreach(PlayerInfo p in l)
		{
			p.tmpCounter = 0;
		}
				
		PhotonPlayer theWinner = PhotonNetwork.player;
		GameObject[] coins = GameObject.FindGameObjectsWithTag("PickupEvent");
		int totalCoins = coins.Length;
		foreach(GameObject c in coins)
		{
			PickupEvent pickE = c.GetComponent<PickupEvent>();
			if(pickE.WasPickedUp())
			{
				PlayerInfo pickedP = gameSetup.GetPlayer(pickE.GetPicker());
				if(pickedP != null)
				{
					pickedP.tmpCounter++;
				}
			}
		}
		
		EventSpawner.SP.RemoveCoins();
		
		int maxCounter = 0;
		//Yippie - no races. Just need to find one player with the highest amount of items.
		int totalAmount = 0;
		foreach(PlayerInfo p in l)
		{
			totalAmount += p.tmpCounter;
			// With >=, a tie goes to the later player in the list, and when nobody collected
			// anything the last player becomes theWinner.
			if(p.tmpCounter >= maxCounter)
			{
				theWinner = p.networkPlayer;
				maxCounter = p.tmpCounter;
			}
		}
		
		bool didWin = false;
		string winMsg = Language.Get("EVENT_COINS_FAILED");
		string winnerName = gameSetup.GetPlayer(theWinner).name;
		// Success compares the combined total with the goal, not the winner's count. With goal 15
		// and players holding 8 and 7, the total is 15, the event succeeds, and the message names
		// the player with 8.
		if(totalAmount >= thisEventParameter)
		{
			scoreboard.AddScore(1000);
			winMsg = Language.Get("EVENT_PICKUP_FINISHED").Replace("${PLAYER}", 
								winnerName).Replace("${COINS}", ""+maxCounter)
								.Replace("${TOTAL}", ""+totalCoins);
			didWin = true;
		}
		StartCoroutine(FinishedEvent(didWin, theWinner, winMsg));
	}
	
	public void GapEventFailed()
	{		
		if(!runningEvent)
			return;
		
		GameObject[] gaps = GameObject.FindGameObjectsWithTag("Gaps");
		foreach(GameObject gap in gaps)
		{
			if(PhotonNetwork.isMasterClient)
			{
				gap.SendMessage("ClearEvent");
			}
			else
				gap.SendMessage("ClearEvent");
		}
		
		string scoreMsg = Language.Get("EVENT_GAP_FAILED");
				
		StartCoroutine(FinishedEvent(false, PhotonNetwork.player, scoreMsg));
	}
		
	public void FinishedPurpleGapEvent(PhotonPlayer theWinner)
	{		
		if(!runningEvent)
			return;
		
		scoreboard.AddScore(1000);
		
		// The message names the local player from PlayerPrefs; theWinner is only passed on to
		// FinishedEvent.
		string winMsg = Language.Get("EVENT_GAP_FINISHED").Replace("${PLAYER}", PlayerPrefs.GetString("playerName"));

		StartCoroutine(FinishedEvent(true, theWinner, winMsg));
	}
	
	/// <summary>
	/// Gain per player is the live score minus the snapshot score. For example, a snapshot of 500
	/// and a current 2700 give 2200, which meets the default goal of 2000. maxScore starts at 0, so
	/// a player with a negative gain is never chosen, and ties go to the later player.
	/// </summary>
	public void FinishedScoreEvent(ArrayList scoreListCopy, int scoreGoal)
	{
		if(!runningEvent)
			return;
		
		PlayerInfo theWinner = null;
		int maxScore = 0;
		foreach(PlayerInfo p in scoreListCopy)
		{
			int score = gameSetup.GetPlayer(p.networkPlayer).score;
			int dif = score - p.score;
			if(dif >= maxScore)
			{
				maxScore = dif;
				theWinner = p;
			}
		}
		
		string winMsg;
		bool didWin = false;
		if(maxScore >= scoreGoal)
		{
			didWin = true;
			Scoreboard.SP.AddScore(1000);
			
			winMsg = Language.Get("EVENT_SCORE_WINNER").Replace("${PLAYER}", theWinner.name).Replace("${X}", maxScore+"");
		}
		else
		{
			winMsg = Language.Get("EVENT_SCORE_NOONE").Replace( "${X}", maxScore+"").Replace("${Y}", scoreGoal+"");
		}
		
		StartCoroutine(FinishedEvent(didWin,  theWinner.networkPlayer, winMsg));
	}
	
	public void CheckpointEventFailed()
	{
		if(!runningEvent)
			return;
		
		EventSpawner.SP.RemoveCheckpoints();
				
		string scoreMsg = Language.Get("EVENT_CP_FAILED");

		StartCoroutine(FinishedEvent(false, PhotonNetwork.player, scoreMsg));
	}
	
	public void FinishedCPEvent(PhotonPlayer theWinner)
	{		
		if(!runningEvent)
			return;
		
		EventSpawner.SP.RemoveCheckpoints();
		
		Scoreboard.SP.AddScore(1000);
		
		string winMsg = Language.Get("EVENT_CP_FINISHED").Replace("${PLAYER}", PlayerPrefs.GetString("playerName"));
		
		StartCoroutine(FinishedEvent(true, theWinner, winMsg));
	}

	[RPC]
	public IEnumerator FinishedEvent(bool didWin, PhotonPlayer winner, string scoreBoardMessage)
	{
		// Clearing the status and flags happens before the first yield, so Update and StartEvent
		// see the change on the same frame.
		if(!runningEvent)
			yield break;
		
		StartCoroutine(scoreboard.NewScoreMessage(scoreBoardMessage, 4.0f));
		
		eventStatusText = string.Empty;
		eventStatusInt = 0;
		

		eventLoopRunning = true;
		runningEvent = false;
				
		if(didWin) {  
			// Credits are granted when the winner is the local player or when either player's
			// string form equals "-1".
			if(winner == PhotonNetwork.player || winner + string.Empty == "-1" || PhotonNetwork.player + string.Empty == "-1") {
				StartCoroutine(scoreboard.NewScoreMessage("You won 25 crashdrive credits!", 6.0f));
				StartCoroutine(APIFunctions.SP.ReceiveCredits(25));

			}	
		}
		
		if(!PhotonNetwork.isMasterClient)
			yield break;
		
		// A challenge run ends here instead of looping. A win is recorded under a key built from
		// the loaded level index and the challenge number.
		if(GameSetup.SP.GetChallengeNr() != 0)
		{
			if(didWin)
			{
				PlayerPrefs.SetInt("challenge_"+
					Application.loadedLevel+"_"+GameSetup.SP.GetChallengeNr(), 1);
				StartCoroutine(scoreboard.NewScoreMessage("You completed the challenge!", 6.0f));
			}
			else
				StartCoroutine(scoreboard.NewScoreMessage("You failed the challenge!", 6.0f));
			
			GameSetup.SP.localPlayerInfo.transform.audio.volume = 0.0f;
			audio.Stop ();
			audio.PlayOneShot(endGameSound);
			
			// This wait uses scaled time, so it must come before timeScale is set to 0.
			yield return new WaitForSeconds(0.1f);
			Time.timeScale = 0;
			float begin = Time.realtimeSinceStartup;
			// With time frozen, WaitForSeconds would not advance, so the four-second pause is
			// measured in real time.
			while(begin + 4.0f > Time.realtimeSinceStartup)
			{
				yield return 0;
			}
			PlayerPrefs.SetInt("justPlayedChallenge", 1);
			yield return StartCoroutine(GameSetup.SP.StopGame());
			
			Application.LoadLevel(1);
			
			yield break;
		}
		
		// Clearing eventLoopRunning must come before StartEvent, which refuses to run while it is
		// set.
		int waitSecs = 10;
		if(GameSetup.SP.GetChallengeNr() <= 0 )
		{
			yield return new WaitForSeconds(waitSecs);
			eventLoopRunning = false;
			StartCoroutine(StartEvent(-1));
		}	
	}
	
	[RPC]
	public void StopAllEvents () {
		if(PhotonNetwork.isMasterClient)
		{
			Debug.LogError("TODO: Multiplayer not implemented");
		}
        Debug.Log("StopAllEvents");
		EventSpawner.SP.RemoveCheckpoints();
		EventSpawner.SP.RemoveCoins();
		
		if(currentEvent == GameEvent.purplegap)
		{
			GameObject[] gaps = GameObject.FindGameObjectsWithTag("Gaps");
			foreach(GameObject gap in gaps)
			{
				ScoreColliderScript scoreScript = 
					gap.GetComponent<ScoreColliderScript>();
				scoreScript.ClearEvent();
			}
		}
	}
}
