/*
 * Paces full-screen ads by time. PollChartBoost compares the current time in seconds with a
 * timestamp saved in PlayerPrefs and allows an ad only when that timestamp is more than five
 * minutes old. The very first opportunity is refused and pushed about two minutes ahead. The
 * dismiss, close and click handlers store the current time, so the wait restarts only after those
 * events, never when polling returns true.
 */
using UnityEngine;
using System;

public class MINEVELChartboost : MonoBehaviour
{
    /// <summary>
    /// Holds the instance whose Awake ran last; a later instance replaces it.
    /// </summary>
    public static MINEVELChartboost SP;

   void Awake()
    {
        SP = this;
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public bool PollChartBoost()
    {
		#pragma warning disable 0162 
		
	    int minutesBetweenDisplay =5;  //can't display more often than
        int maxincrementMinutes = 2; //minutes until the next opportunity after a skipped one

        DateTime dateTimeNow = DateTime.Now;
        // Ticks are 100-nanosecond units, so dividing by ten million gives whole seconds.
        long iNow = dateTimeNow.Ticks / 10000000;

        // Zero means no time has been stored yet; a non-numeric stored value makes long.Parse
        // throw.
        long iOpportunityToPoll = long.Parse(PlayerPrefs.GetString("lastChartBoost", "0"));
        
        Debug.Log("MINEVEL: PollChartBoost called now=" + iNow + "  before=" + iOpportunityToPoll);

        // Example: with now at 1000 and nothing stored, the call stores 1000 - 180 = 820 and
        // returns false; a call at 1121 compares 820 < 821 and returns true.
        if (iOpportunityToPoll < iNow - minutesBetweenDisplay * 60)
        {
            //an ad was shown before or the first one was already skipped, so show now
            if ((iOpportunityToPoll != 0) || (PlayerPrefs.GetString("HasIgnoredChartBoost", "0") == "1"))
                return true;

            //first opportunity: skip it and allow the next one a little later
            PlayerPrefs.SetString("lastChartBoost", (iNow - (minutesBetweenDisplay - maxincrementMinutes) * 60).ToString());
            PlayerPrefs.SetString("HasIgnoredChartBoost", "1");
        }
        return false;
		#pragma warning restore 0162 
    }



    private void DidShowChartBoost()
    {
        DateTime dateTimeNow = DateTime.Now;
        // Uses the same seconds scale as PollChartBoost, so the next allowed ad is five minutes
        // after this moment.
        long imoment = dateTimeNow.Ticks / 10000000;

        PlayerPrefs.SetString("lastChartBoost", imoment.ToString());
    }

  

    // called when an interstitial fails to load
    private void didFailToLoadInterstitialEvent(String location) 
    {
        Debug.Log("didFailToLoadInterstitialEvent: "+location);
    }
                                                        
    // called when an interstitial is dismissed
    private void didDismissInterstitialEvent(String location) {
        Debug.Log("didDismissInterstitialEvent: "+location);
        DidShowChartBoost();
    }

    private void didCloseInterstitialEvent(String location) {
        Debug.Log("didCloseInterstitialEvent: "+location);
        DidShowChartBoost();
    }

    private void didClickInterstitialEvent(String location) {
        Debug.Log("didClickInterstitialEvent: "+location);
        DidShowChartBoost();
    }
    
    // called when an interstitial is cached
    private void didCacheInterstitialEvent(String location) {
        Debug.Log("didCacheInterstitialEvent: "+location);
    }

    // called when more apps fails to load
    private void didFailToLoadMoreAppsEvent() {
        Debug.Log("didFailToLoadMoreAppsEvent");
    }
    
    // called when more apps is dismissed
    private void didFinishMoreAppsEvent(String param) {
        Debug.Log("didFinishMoreAppsEvent: "+param);
    }
    
    // called when more apps is cached
    private void didCacheMoreAppsEvent() {
        Debug.Log("didCacheMoreAppsEvent");
    }
}
