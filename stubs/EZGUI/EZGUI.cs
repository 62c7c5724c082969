// Stand-in for the EZ GUI controls the scripts use (a commercial Unity GUI package): sprite
// buttons with input delegates, a progress bar, sprite text and a scroll list. Nothing is drawn;
// the host presses buttons by object name and prints the texts.
using System.Collections.Generic;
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
	public string Text = string.Empty;
	public float characterSize = 1f;

	public void SetCharacterSize(float size) { characterSize = size; }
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
