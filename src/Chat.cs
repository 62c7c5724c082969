/*
 * Chat keeps at most six chat lines and draws them in an IMGUI window. When Enter is pressed with
 * text typed, the text is prefixed with the colour-coded player name and passed to
 * ApplyGlobalChatText. That method is also an RPC target, so other peers can add lines through it.
 * Long messages are cut to 140 characters and split into 71-character lines. The static SP and
 * usingChat are shared with other scripts; Car checks usingChat before resetting or boosting.
 */
using UnityEngine;
using System.Collections;

public class ChatEntry{
	public string sender = string.Empty;
	public string text = string.Empty;
	public bool mine = true;
}

public class Chat : MonoBehaviour {
	public GUISkin skin;

	public bool showChat = false;	//used for chat activation

	private string inputField = string.Empty;
	private System.Collections.ArrayList entries = new System.Collections.ArrayList();

	private Vector2 scrollPosition;

	private string playerName;

	private float lastUnfocus = 0;

	public static string newRecordMessage = string.Empty;

	public static bool usingChat = false;

	public static Chat SP;

	void Awake(){
		SP = this;
		playerName = PlayerPrefs.GetString("playerName");
		// A stored name shorter than two characters is replaced with "You" and saved back, so
		// later sessions start with that name.
		if(playerName == null || playerName.Length <= 1){
			playerName = "You";
			PlayerPrefs.SetString("playerName", playerName);
		}
	}

	void OnGUI(){
		if(!showChat) return;
		GUI.skin = skin;
		SGUI.Window(1, new Rect(Screen.width/2 - 210, 10, 420, 160), GlobalChatWindow, string.Empty, skin.window);
		// Enter focuses the input field, though not in the moment the field was just left.
		if(!usingChat && lastUnfocus < Time.time && Event.current.type == EventType.KeyDown && Event.current.character == '\n'){
			usingChat = true;
			GUI.FocusControl("Chat input field");
		}
	}

	public void CloseChatWindow(){
		showChat = false;
		inputField = string.Empty;
		entries = new System.Collections.ArrayList();
	}

	//This window implements the actual chat window
	void GlobalChatWindow(int id){
		GUILayout.BeginVertical();
		GUILayout.Space(10);
		GUILayout.EndVertical();
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		// Lines are pushed down when there are fewer than six, so text sits at the bottom. For
		// example, two entries start at 64 and 80, and six entries start at 0.
		int pos = (6-entries.Count)*16;
		foreach (ChatEntry entry in entries){
			SGUI.Label(new Rect(0f, pos, 395f, 15f), entry.text, skin.label);
			pos += 16;
		}
		GUILayout.EndScrollView();
		if(Event.current.type == EventType.KeyDown && Event.current.character == '\n'){
			if(inputField.Length > 0){
				string str = "\\cE6E6E6FF"+playerName+":\\cffffffff "+inputField.Replace("\n", string.Empty); 
				ApplyGlobalChatText(str, 1);
				inputField = string.Empty;
				GUI.UnfocusWindow();
				lastUnfocus = Time.time;
				usingChat = false;
			}	
		}
		// Naming the control lets IMGUI focus it by name.
		GUI.SetNextControlName("Chat input field");
		inputField = GUILayout.TextField(inputField);
		// A left click while chatting drops focus and clears usingChat, so the car's keyboard
		// controls work again.
		if(Input.GetKeyDown("mouse 0")){
			if(usingChat){
				usingChat = false;	
				GUI.UnfocusWindow();
				lastUnfocus = Time.time;
			}
		}
	}

	public void postRecord(string str){
		addGameChatMessage(playerName+str);	
	}

	public void addGameChatMessage(string str){

		ApplyGlobalChatText(str, 0);
	}
	
	[RPC]
	public void ApplyGlobalChatText(string str, int mine){
		// Messages longer than 140 characters are truncated to 140.
		if(str.Length >= 140)
			str = str.Substring(0, 140);
		// A 100-character message adds its first 71 characters through recursion first, then "   "
		// plus the last 29, so the lines appear in reading order.
		if(str.Length > 71){
			string firstPart = str.Substring(0, 71);
			str = "   "+str.Substring(71);
			ApplyGlobalChatText(firstPart, mine);
		}
		ChatEntry entry = new ChatEntry();
		entry.sender = string.Empty;
		entry.text = str;
		if(mine==1)
			entry.mine = true;
		else
			entry.mine = false;
		entries.Add(entry);
		// Only the newest six lines are kept, which matches the six 16-pixel rows laid out in the
		// window.
		if(entries.Count > 6)
			entries.RemoveAt(0);
		
		// A very large offset scrolls the view to the bottom.
		scrollPosition.y = 1000000;
	}
}
