/*
 * Shows frame-rate statistics when the 0 key toggles the display on. Unless automatic optimizing
 * is turned off in player prefs, it also steps the quality level up or down at set times, based on
 * the average frame rate since the last check. Update and adjustPerformance share lastFrameCount
 * and lastTime. Each check measures from the previous one and then resets both, so the displayed
 * average also restarts after every check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FPSCounter : MonoBehaviour {
	
		public static bool MANUALLYCHANGEDQ = false;
		private bool show = false;
		private ArrayList FPSlist = new ArrayList();
		private float lastUpdate = 0;
		
		private int lowest = 500;
		private float lastLowestTime = 0;
		private int last = 99;
		private int highest = 0;
		
		private int lastFrameCount;
		private float lastTime;

		public Texture FPSPixel;

		void Awake(){
				// Set when autoOptimize is 0; the default 1 lets the automatic quality changes run.
				MANUALLYCHANGEDQ = PlayerPrefs.GetInt("autoOptimize",1)==0;
				lastFrameCount = Time.frameCount;
				lastTime = Time.time;
		}
	
		IEnumerator Start(){
			
			if(!MANUALLYCHANGEDQ) {
				// Checks run at 5, 10, 20 and 45 seconds after start, then every 120 seconds from
				// 60 seconds on.
				Invoke("adjustPerformance", 5);
				Invoke("adjustPerformance", 10);
				Invoke("adjustPerformance", 20);
				Invoke("adjustPerformance", 45);
				InvokeRepeating("adjustPerformance", 60.0f, 120.0f);
			}
			
			yield break;
		}
		
		void Update(){
			if ( Input.GetKeyDown("0") && !Chat.usingChat) {
					show = !show;
					guiText.text = string.Empty;
			}
			if (!show) return;
			
			if(lastUpdate+0.5f < Time.time){
				lastUpdate = Time.time;
				// This is the instantaneous rate from the last frame's duration, sampled every
				// half second. For example, a 0.02 s frame gives 50.
				int FPS = (int)(1.0f / Time.deltaTime);
		            
		            if (FPS > 0){
			            // The lowest reading is replaced by any lower one, or by the current one
			            // once 3 seconds have passed, so it tracks a recent minimum rather than
			            // the all-time minimum.
			            if (FPS < lowest || lastLowestTime+3.0f < Time.time){
			            	lowest = FPS;
			            	lastLowestTime=Time.time;
			            }
			            if (FPS > highest) {
			            	highest = FPS;
			            }
			            last = FPS;
			            int avg = (int)((Time.frameCount-lastFrameCount)/(Time.time-lastTime));
		            
		            	guiText.text = "Press 0 to hide\nLowest:"+lowest+" Highest:"+highest+"\nLast:"+last+" Avg:"+avg;
		        }
			}
            
			float timeSinceLastFrame = Time.timeScale / Time.deltaTime ;
			FPSlist.Add(timeSinceLastFrame);
			if (FPSlist.Count >= 50) FPSlist.RemoveAt(0);
			   
		}
		
		private void adjustPerformance(){
			if (MANUALLYCHANGEDQ) return;
			
			
			float FPS = (Time.frameCount-lastFrameCount)/(Time.time-lastTime);
			
			// Below 10 fps the level drops two steps; from 10 up to 20 fps it drops one step.
			if (FPS < 10){
				QualitySettings.currentLevel --; 
				QualitySettings.currentLevel --; 
				
				Debug.Log("Quality Adjuster: lower settings, now:"+QualitySettings.currentLevel+"/6 "+FPS+" fps");
			} else if (FPS <= 20){
				QualitySettings.currentLevel --; 
				Debug.Log("Quality Adjuster: lower settings, now:"+QualitySettings.currentLevel+"/6 "+FPS+" fps");
			} else if (FPS >= 45 && lowest >= 25 && (int)QualitySettings.currentLevel<6) {
				QualitySettings.currentLevel ++; 
				Debug.Log("Quality Adjuster: higher settings, now:"+QualitySettings.currentLevel+"/6 "+FPS+" fps");
			} else {
				Debug.Log("Quality Adjuster: No Change:"+FPS+" fps");
			}
			lastFrameCount = Time.frameCount;
			lastTime = Time.time;
			
		}

}
