/*
 * Defines minimal PhotonPlayer and PhotonNetwork types that hold offline, master-client state,
 * plus a GameSetup component that builds the scene's player list and spawns the local car at a
 * random spawnpoint. Awake adds the local player and starts the car spawn coroutine. ServerStarted
 * then rebuilds the list, waits a frame, attaches the car transform and may start an event chosen
 * from the challenge number. Start waits for the API layer before starting a game and timing play.
 * StopGame posts the score and ends it. The disconnect handlers remove remote players from the
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PhotonPlayer {
    public string name;
}
public static class PhotonNetwork {
	public static PhotonPlayer player = new PhotonPlayer();
	public static bool isMasterClient = true;
	public static bool offlineMode = true;
	public static bool isMessageQueueRunning = true;
	public static bool isNonMasterClientInGame = false;
	
}

public class PlayerInfo {
	public PhotonPlayer networkPlayer;
	public string name; 
	public Transform transform;
	public int score;
	public int rank;
	public bool isLocal;
	public int tmpCounter;

	/// <summary>
	/// Copies every field except tmpCounter; the copy refers to the same PhotonPlayer and Transform
	/// objects.
	/// </summary>
	public PlayerInfo Clone(){
		PlayerInfo p = new PlayerInfo();
		p.networkPlayer=networkPlayer;
		p.name=name;
		p.transform=transform;
		p.score=score;
		p.rank=rank;
		p.isLocal=isLocal;
		return p;
	}
}

/// <summary>
/// Orders by score descending, then by name ignoring case. For example, x=30 and y=50 give
/// 50-30=20, which is above 0, so the 50 player sorts first.
/// </summary>
public class PlayerInfoListSorter : IComparer {
	public int Compare(object x, object y){
		int ret=0;
		int scorex = (x as PlayerInfo).score;
		int scorey = (y as PlayerInfo).score;
		ret = scorey - scorex;
		if (ret==0) ret = string.Compare((x as PlayerInfo).name, (y as PlayerInfo).name,true);
		return ret;
	}
}



public class GameSetup : MonoBehaviour {
	public static bool ISMULTIPLAYER = false;
	public static bool RUNEVENTS = false;

	public static GameSetup SP = null;
	
	public Transform thisLevelsWheelSlipPrefab;
	
	ArrayList PlayerList;
	public PlayerInfo localPlayerInfo;
	
	Transform myLocalCarTransform;
	private Camera mainCamera;
	
	private int currentChallenge=0;
	
	public GUIStyle customGUIStyle;
	
	void Awake(){
	
	Debug.Log(Time.realtimeSinceStartup-MainMenuGUI.levelLoadTime+" GS-A1: ");
		// Offline mode is forced on before anything reads it here.
		if(!PhotonNetwork.offlineMode) PhotonNetwork.offlineMode = true;
	
		SP = this;
		PlayerList = new ArrayList();
		mainCamera = Camera.main;
		// Defaults to 0 when no challenge was saved.
		currentChallenge = PlayerPrefs.GetInt("currentChallenge", 0);
		
		PhotonNetwork.isMessageQueueRunning = true;
		
		if(PhotonNetwork.isMasterClient){
			SpawnLocalCar();
			StartCoroutine(ServerStarted());
		} else {		
			SpawnLocalCar();
		}
		
		// Only challenge 0 schedules the periodic score report, first after 60 seconds and then
		// every 60 seconds.
		if(GetChallengeNr()==0) 
			InvokeRepeating("ReportIOSScore", 60.0f, 60.0f);
			
		
		Resources.UnloadUnusedAssets();
		

		Debug.Log(Time.realtimeSinceStartup-MainMenuGUI.levelLoadTime+" GS-A-END: ");

	}
	private void ReportIOSScore(){
		Debug.Log("Begin report score..");
		Debug.Log("report score for lvl "+Application.loadedLevel+" (desert=2)");
	}
	IEnumerator Start(){
		// Waits one frame before GUI textures are invalidated and the language is set up.
		yield return 0;
		SGUI.InvalidateTextures();
		
		if(!Language.isInitialized) {
			SGUI.Init();
			Language.Init ("EN",this);
		}
		
		while(!APIFunctions.HasLoaded()) yield return 0;
		// Reached only after the polling above finds the API loaded.
		StartCoroutine(APIFunctions.SP.StartGame());
		SpilAPI.SP.instance.TrackTimedEvent("Playing_"+Application.loadedLevelName);
	}

	public int GetChallengeNr(){
		return currentChallenge;
	}
	

	/// <summary>
	/// Quitting runs StopGame to its end as a nested coroutine.
	/// </summary>
	IEnumerator OnApplicationQuit(){
		yield return StartCoroutine(StopGame());
	}
	
	private void UpdateHighscore(){
		StartCoroutine(APIFunctions.SP.UpdateHighscore(Scoreboard.score));
	}
	
	public IEnumerator StopGame(){
		// Ends the timed event and logs the score. If the API object exists, it then waits for the
		// highscore update to finish before ending the game.
		SpilAPI.SP.instance.TrackEndTimedEvent("Playing_"+Application.loadedLevelName);
		ReportIOSScore();
		if (APIFunctions.SP!=null) { //only called if we have started a api game,otherwise its will return null

			yield return StartCoroutine(APIFunctions.SP.UpdateHighscore(Scoreboard.score));
			yield return StartCoroutine(APIFunctions.SP.EndGame());
		}
		yield return 0;
	}
	

	
	
	public ArrayList GetPlayerList(){
		return PlayerList;
	}

	public ArrayList GetPlayerListCopy(){
		// ArrayList.Clone is shallow: the list is new, but its PlayerInfo objects are shared with
		// PlayerList.
		return (ArrayList)PlayerList.Clone();
	}

	[RPC]
	public void AddPlayer(PhotonPlayer networkPlayer, string pname){
		Debug.Log("addplayer");
		// GetPlayer matches by reference, so adding the same PhotonPlayer object a second time is
		// refused and logged.
		if ( GetPlayer ( networkPlayer ) != null ) {
			Debug.LogError(
				"AddPlayer: Player already exists!"
			);
			return;
		}
		
		PlayerInfo info = new PlayerInfo();
		info.networkPlayer = networkPlayer;
		info.name = pname;
		
		PlayerList.Add ( info );
		
		if ( PhotonNetwork.player == networkPlayer || PhotonNetwork.player+"" == "-1" ){
			info.isLocal = true;
			localPlayerInfo = info;
		}
	}
	
	public void SetPlayersCarTransform(PhotonPlayer networkPlayer, Transform carTransform ){
		if(!carTransform) Debug.LogError("SetPlayersCarTransform has a NULL carTransform!");
		
		PlayerInfo info = GetPlayer(networkPlayer);
		
		if (info == null) Debug.LogError("SetPlayersCarTransform: No player found!");
		
		info.transform = carTransform;
	}
	
	[RPC]
	public void RemovePlayer(PhotonPlayer networkPlayer){
		Debug.Log("Removeplayer");
		PlayerInfo pInfo = GetPlayer(networkPlayer);
		// Destroys the player's car before dropping the entry, then frees assets no longer
		// referenced.
		if(pInfo.transform) Destroy(pInfo.transform.gameObject);
		PlayerList.Remove(pInfo);
		Resources.UnloadUnusedAssets();
	}
	
	public PlayerInfo GetPlayer(PhotonPlayer networkPlayer){
		foreach(PlayerInfo pla in PlayerList){
			if (pla.networkPlayer == networkPlayer){
				return pla;
			}
		}
		return null;
	}
	

	public IEnumerator ServerStarted(){
		PlayerList = new ArrayList();
		AddPlayer(PhotonNetwork.player, PlayerPrefs.GetString("playerName"));
		
		
		yield return 0;
	
		// If the spawn coroutine has not produced the local car after one frame, for instance
		// while car bundles load, the scene returns to level 0. ServerStarted replaced the list
		// above, so the new local entry needs the transform attached again.
		if(myLocalCarTransform == null){
			Debug.LogWarning("Aborting back to main menu");
			Time.timeScale=1;
			Application.LoadLevel(0);
			yield break;
		}
		SetPlayersCarTransform(PhotonNetwork.player, myLocalCarTransform);
		
		if (RUNEVENTS==true){
			if (SP.GetChallengeNr()<=0) {
				yield return new WaitForSeconds(15);
				StartCoroutine(Events.SP.StartEvent(-1));
				
				
			} else {
				yield return new WaitForSeconds(1);
				// Challenges form groups of three: 1–3 give 1, 4–6 give 2, and later ones give 3
				// or more. Groups 1 and 2 swap and anything later becomes event 3. For example,
				// challenge 5 gives (5-1)/3+1 = 2, which becomes event 1. Challenge 0 or below
				// instead starts event -1 after 15 seconds.
				int eventNR = ((SP.GetChallengeNr()-1)/3)+1;
					if (eventNR==1) eventNR=2;
					else if (eventNR==2) eventNR=1;
					else eventNR=3;
	
	
				StartCoroutine(Events.SP.StartEvent(eventNR));
			} 
		}
	}

	void SpawnLocalCar(){
		Vector3 spawnpoint = transform.position;
		Quaternion rot = Quaternion.identity;
		
		GameObject[] spawnpoints = GameObject.FindGameObjectsWithTag("Spawnpoint");
		GameObject spawnpointObject = spawnpoints[ Random.Range(0, spawnpoints.Length) ];
		spawnpoint = spawnpointObject.transform.position;
		rot = spawnpointObject.transform.rotation;

		AddPlayer(PhotonNetwork.player, PlayerPrefs.GetString("playerName"));
		StartCoroutine(SpawnOnNetwork(spawnpoint, rot, Garage.currentCarNr, PlayerPrefs.GetString("playerName"), true, PhotonNetwork.player));
	}

	[RPC]
	private IEnumerator SpawnOnNetwork(Vector3 pos, Quaternion rot, int carNr, string playerName, bool amOwner, PhotonPlayer np){
		// If this car is not ready, starts loading the car bundles and waits a frame at a time
		// until it is. If it is ready, the coroutine completes without yielding.
		if (!AssetBundleLoader.IsCarReady(carNr)){
			StartCoroutine(AssetBundleLoader.LoadCars(this));
			while(!AssetBundleLoader.IsCarReady(carNr))
				yield return 0;
		} 		
		GameObject carPrefab = AssetBundleLoader.GetCar(carNr);
		GameObject newCar = Instantiate(carPrefab, pos,rot) as GameObject;

		SetPlayersCarTransform(np, newCar.transform);
		
		if(amOwner){
			// Only the owner's call records the car as local, which ServerStarted checks.
			myLocalCarTransform = newCar.transform;
		}
		CarNetworkInit tmp = newCar.GetComponent<CarNetworkInit>();
		tmp.SetOwner(amOwner);
		
	}
	
	/// <summary>
	/// For a non-master client, rebuilds the list with only the local player and attaches the car
	/// one frame later.
	/// </summary>
	private IEnumerator OnJoinedRoom(){
		if(PhotonNetwork.isMasterClient) yield break;
		Debug.Log("OnJoined");
		PlayerList = new ArrayList();
		AddPlayer(PhotonNetwork.player, PlayerPrefs.GetString("playerName"));
		
		yield return 0;
		SetPlayersCarTransform(PhotonNetwork.player, myLocalCarTransform);
	}

	private void OnPhotonPlayerDisconnected(PhotonPlayer player){
		

		
	}
	
	private void OnPhotonPlayerConnected(PhotonPlayer player){

	}
	
	
	private void OnCreatedRoom(){
		StartCoroutine(ServerStarted());
	}
	
	private IEnumerator OnDisconnectedFromServer(NetworkDisconnection info) {
		if(PhotonNetwork.isMasterClient){
				MasterServer.UnregisterHost();
				yield return new WaitForSeconds(1.0f);
			// Iterates a copy because RemovePlayer changes PlayerList during the loop. The master
			// keeps its own entry and any player whose string form is "0"; a client keeps only its
			// own.
			ArrayList listCopy = (ArrayList)PlayerList.Clone();
			foreach(PlayerInfo pla in listCopy){
				if ((pla.networkPlayer != PhotonNetwork.player) && (pla.networkPlayer+"" != "0")) RemovePlayer(pla.networkPlayer);
			}
		} else {
			if (info == NetworkDisconnection.LostConnection) {
				
				Debug.LogWarning("Lost connection to the server");
			}
				
			else{
				Debug.LogWarning("Successfully disconnected from the server !?");
				
			}
			yield return new WaitForSeconds(1.0f);
			ArrayList listCopy = (ArrayList)PlayerList.Clone();
			foreach(PlayerInfo pla in listCopy){
				if (pla.networkPlayer != PhotonNetwork.player) RemovePlayer(pla.networkPlayer);
			}
		}
	}
	
	private void OnFailedToConnectToPhoton(NetworkConnectionError info) {
			Debug.LogError("Could not connect to master server: " + info);
	}
}
