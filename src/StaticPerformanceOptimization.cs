/*
 * Detects weak graphics hardware when a scene starts and, if it finds it, lowers terrain detail
 * and the quality level and turns off an assigned glow effect. Start builds two vendor-specific
 * lists of device-name fragments. It marks the card slow if the detection shader is unsupported,
 * or if the lowercased device name holds any fragment from its vendor's list, tested through
 * StringContainsAny. The same check reruns on each level load, and in the editor the quality level
 * is reset when the component is disabled.
 */
using UnityEngine;
using System.Collections;

public class StaticPerformanceOptimization : MonoBehaviour 
{
	public Shader shaderDetectFragmentPrograms;
	public MonoBehaviour glowEffectToDisable;
	
	private System.Collections.ArrayList slowNvidiaCards;
	private System.Collections.ArrayList slowIntelCards;

	private QualityLevel slowCardQualityLevel = QualityLevel.Fast;
	private QualityLevel originalQualitySettings = QualityLevel.Good;
	
	void Start()
	{
		// The lists are rebuilt from new on every Start call, so reruns after a level load never
		// pile up duplicate entries.
		slowNvidiaCards = new System.Collections.ArrayList();		
		// Entries in this second list begin with a space, so a number only matches at the start of
		// a word: " 945" is found in a name like "945gm" preceded by a space, but not inside
		// "82945", which has its own entry.
		slowIntelCards = new System.Collections.ArrayList();
		
		/*vendor: nvidia
		name: asus v9520*/
		slowNvidiaCards.Add("asus v9520");
		/*vendor: nvidia
		  name: asus v9560*/
		slowNvidiaCards.Add("asus v9560");
		/*vendor: nvidia
		  name: geforce fx 51*/
		slowNvidiaCards.Add("geforce fx 51");
		/*vendor: nvidia
		  name: geforce fx 52*/
		slowNvidiaCards.Add("geforce fx 52");
		/*vendor: nvidia
		  name: geforce fx 55*/
		slowNvidiaCards.Add("geforce fx 55");
		/*vendor: nvidia
		  name: geforce fx 56*/
		slowNvidiaCards.Add("geforce fx 56");
		/*vendor: nvidia
		  name: geforce fx 57*/
		slowNvidiaCards.Add("geforce fx 57");
		/*vendor: nvidia
		  name: geforce fx go*/
		slowNvidiaCards.Add("geforce fx go");
		/*vendor: nvidia
		  name: geforce pcx 53*/
		slowNvidiaCards.Add("geforce pcx 53");
		/*vendor: nvidia
		  name: geforce pcx 57*/
		slowNvidiaCards.Add("geforce pcx 57");
		/*vendor: nvidia
		  name: nv34map*/
		slowNvidiaCards.Add("nv34map");
		
		/*vendor: intel
		name: 915*/
		slowIntelCards.Add(" 915");
		/*vendor: intel
		name: 945*/
		slowIntelCards.Add(" 945");
		/*vendor: intel
		name: 965*/
		slowIntelCards.Add(" 965");
		/*vendor: intel
		name: broadwater*/
		slowIntelCards.Add(" broadwater");
		/*vendor: intel
		name: gma 900*/
		slowIntelCards.Add(" gma 900");
		/*vendor: intel
		name: gma 950*/
		slowIntelCards.Add(" gma 950");
		/*vendor: intel
		name: gma x3100*/
		slowIntelCards.Add(" gma x3100");
		/*vendor: intel
		name: 82915*/
		slowIntelCards.Add(" 82915");
		/*vendor: intel
		name: 82945*/
		slowIntelCards.Add(" 82945");
		/*vendor: intel
		name: 946g*/
		slowIntelCards.Add(" 946g");
		/*vendor: intel
		name: g33/*/
		slowIntelCards.Add(" g33/");
		/*vendor: intel
		name: g965*/
		slowIntelCards.Add(" g965");
		/*vendor: intel
		name: q35 */
		slowIntelCards.Add(" q35 ");
		/*vendor: intel
		name: q965/*/
		slowIntelCards.Add(" q965/");





		Terrain terrain = (Terrain) FindObjectOfType(typeof(Terrain));
		if (terrain && !shaderDetectFragmentPrograms)
		{
		}

		bool slowCard = false;

		if (shaderDetectFragmentPrograms && !shaderDetectFragmentPrograms.isSupported)
		{
			Debug.Log("Old graphics card detected");
			slowCard = true;
		}
		
		// Both strings are lowercased because every fragment is lowercase and String.Contains is
		// case-sensitive.
		string cardVendor = SystemInfo.graphicsDeviceVendor.ToLower();
		string cardName = SystemInfo.graphicsDeviceName.ToLower();

		if (cardVendor.Contains("intel") && StringContainsAny(cardName, slowIntelCards))
		{
			Debug.Log("Slow Intel card detected");
			slowCard = true;
		}

		if (cardVendor.Contains("nvidia") && StringContainsAny(cardName, slowNvidiaCards))
		{
			Debug.Log("Slow NVIDIA card detected");
			slowCard = true;
		}

		if (slowCard)
		{
			if (terrain)
			{
				// A higher pixel error draws coarser terrain, and trees and billboards switch at
				// half and 0.6 of their former distance. Multiplying by zero sets the detail
				// object distance to zero, so no detail objects are drawn.
				terrain.heightmapPixelError += 10;
				terrain.treeDistance *= 0.5f;
				terrain.treeBillboardDistance *= 0.6f;
				terrain.detailObjectDistance *= 0;
			}
			
			// The enum is cast to its integer index, which is what SetQualityLevel takes.
			QualitySettings.SetQualityLevel ((int)slowCardQualityLevel);
			
			if(glowEffectToDisable)
			{
				glowEffectToDisable.enabled = false;
			}
		}		
	}

	void OnLevelWasLoaded()
	{
		// Reruns the whole check so that the terrain in the newly loaded scene is tuned as well.
		Start();
	}

	void OnDisable()
	{
		if (Application.isEditor)
		{
			//Returning to the original quality settings	
			QualitySettings.SetQualityLevel ((int)originalQualitySettings);
		}
	}


	/// <summary>
	/// Returns true at the first list entry found anywhere in str, so order only affects speed; an
	/// empty list always gives false.
	/// </summary>
	static bool StringContainsAny(string str, System.Collections.ArrayList arr)
	{
		foreach (string queryString in arr)
		{
			if (str.Contains(queryString))
			{
				return true;
			}
		}

		return false;
	}
}
