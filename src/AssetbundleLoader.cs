/*
 * Hands out car prefabs by number from Resources/Cars, accepting 1 to carCount. LoadCars only sets
 * carCount to 51 and waits a frame. Before LoadCars runs, carCount is 0, so GetCar falls back to
 * car 3 for any number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleLoader : MonoBehaviour
{
	public static int carCount = 0;
	public static GameObject[] allCarTransforms;
	public static bool currentlyLoading = false;
	public static float downloadProgress = 0;
	
	public static IEnumerator LoadCars(MonoBehaviour coroutine)
	{
		carCount = 51;
		yield return 0;
	}
	
	public static bool IsCarReady(int nr)
	{
		return(true);
	}
	
	public static GameObject GetCar(int nr)
	{	
		if(nr > carCount || nr <= 0)
		{
			Debug.LogError("GetCar number wrong! Namelijk:" + nr);
			nr = 3;
		}	
		
		GameObject temp = (GameObject) Resources.Load("Cars/" + nr + "", typeof(GameObject));
		
		return(temp);
	}
}
