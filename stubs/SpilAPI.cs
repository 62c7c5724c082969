// Stand-in for the SpilAPI analytics and ads SDK of the web portal: it records and prints what the
// game tells it, and opens no page.
using System.Collections.Generic;
using UnityEngine;

public class SpilAPI : MonoBehaviour
{
	public static SpilAPI SP;
	public SpilTracker instance = new SpilTracker();

	void Awake() { SP = this; }
}

public class SpilTracker
{
	/// <summary>Every call, in order, as text.</summary>
	public readonly List<string> Calls = new List<string>();

	void Record(string call)
	{
		Calls.Add(call);
		Engine.Output("[SpilAPI] " + call);
	}

	public void TrackEvent(string name) { Record("TrackEvent " + name); }
	public void TrackTimedEvent(string name) { Record("TrackTimedEvent " + name); }
	public void TrackEndTimedEvent(string name) { Record("TrackEndTimedEvent " + name); }
	public void TrackEventDetailed(string name, string key, string value, int number)
	{
		Record("TrackEventDetailed " + name + " " + key + "=" + value + " (" + number + ")");
	}
	public void ShowMoreGames() { Record("ShowMoreGames"); }
}
