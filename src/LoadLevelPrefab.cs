/*
 * After waiting two frames, loads the green or desert level prefab from Resources, places it at
 * this object's position and rotation, and sets the static loadedLevel flag, which Awake clears.
 */
using UnityEngine;
using System.Collections;

public class LoadLevelPrefab : MonoBehaviour {
	public bool isGreenLevel;
	public static bool loadedLevel = false;
	void Awake(){
		loadedLevel = false;
	}
	IEnumerator Start(){
		yield return 0;
		yield return 0;
		
		Transform levelPrefab = null;
		if (isGreenLevel==true){
			levelPrefab = (Transform)Resources.Load("GreenLevel",typeof(Transform));
		} else {
			levelPrefab = (Transform)Resources.Load("DesertLevel",typeof(Transform));
		}

		Instantiate(levelPrefab,transform.position, transform.rotation);
		loadedLevel = true;
	}
}
