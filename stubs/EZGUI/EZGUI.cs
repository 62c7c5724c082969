// Stand-in for the EZ GUI controls the scripts use (a commercial Unity GUI package): sprite
// buttons with input delegates, a progress bar, sprite text with inline colour tags and a scroll
// list. Nothing is drawn; the host presses buttons by object name and prints the texts.
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public struct POINTER_INFO
{
	public Vector3 devicePos;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public class AutoSpriteControlBase : MonoBehaviour
{
	public float width, height;
}

public class UIButton : AutoSpriteControlBase
{
	readonly List<EZInputDelegate> inputDelegates = new List<EZInputDelegate>();
	bool held, pressedOnce;

	public void AddInputDelegate(EZInputDelegate del) { inputDelegates.Add(del); }

	/// <summary>The host's finger: a press lasts one frame, a hold until Release.</summary>
	public void Press() { pressedOnce = true; }
	public void Hold(bool down) { held = down; }

	void LateUpdate()
	{
		if (!held && !pressedOnce) return;
		pressedOnce = false;
		var ptr = new POINTER_INFO();
		foreach (var del in inputDelegates.ToArray()) del(ref ptr);
	}
}

public class UIProgressBar : AutoSpriteControlBase
{
	public float Value;
}

public class SpriteText : MonoBehaviour
{
	// Inline colour tags: a Color written as text, "RGBA(r, g, b, a)", or "[#RRGGBB]" / "[#RRGGBBAA]".
	static readonly Regex colourTag = new Regex(@"RGBA\(([\d.]+), ([\d.]+), ([\d.]+), ([\d.]+)\)|\[#([0-9A-Fa-f]{6}(?:[0-9A-Fa-f]{2})?)\]");

	public string Text = string.Empty;
	public float characterSize = 1f;

	public void SetCharacterSize(float size) { characterSize = size; }

	/// <summary>What is drawn: the text between the tags, each run in the colour of the tag before it.</summary>
	public List<KeyValuePair<Color, string>> Runs()
	{
		var runs = new List<KeyValuePair<Color, string>>();
		Color colour = Color.white;
		int at = 0;
		foreach (Match tag in colourTag.Matches(Text))
		{
			if (tag.Index > at) runs.Add(new KeyValuePair<Color, string>(colour, Text.Substring(at, tag.Index - at)));
			colour = tag.Groups[5].Success ? Hex(tag.Groups[5].Value) : new Color(F(tag.Groups[1]), F(tag.Groups[2]), F(tag.Groups[3]), F(tag.Groups[4]));
			at = tag.Index + tag.Length;
		}
		if (at < Text.Length) runs.Add(new KeyValuePair<Color, string>(colour, Text.Substring(at)));
		return runs;
	}

	static float F(Group g) { return float.Parse(g.Value, CultureInfo.InvariantCulture); }

	static Color Hex(string hex)
	{
		System.Func<int, float> part = i => int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f;
		return new Color(part(0), part(2), part(4), hex.Length == 8 ? part(6) : 1f);
	}
}

public class UIListItem : AutoSpriteControlBase { }

public class UIScrollList : MonoBehaviour
{
	readonly List<UIListItem> items = new List<UIListItem>();

	public UIListItem CreateItem(GameObject prefab)
	{
		var go = (GameObject)Instantiate(prefab);
		go.transform.parent = transform;
		var item = go.GetComponent<UIListItem>();
		items.Add(item);
		return item;
	}

	public void RemoveItem(UIListItem item, bool destroy)
	{
		items.Remove(item);
		if (destroy) Destroy(item.gameObject);
	}
}
