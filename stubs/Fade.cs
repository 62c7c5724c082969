// Stand-in for the community Fade script: Fade.use.Alpha eases a GUITexture's alpha from one value
// to another over the given seconds.
using System.Collections;
using UnityEngine;

public enum EaseType { None, In, Out, InOut }

public class Fade : MonoBehaviour
{
	static Fade current;

	public static Fade use
	{
		get
		{
			if (!current) current = new GameObject("Fade").AddComponent<Fade>();
			return current;
		}
	}

	public void Alpha(GUITexture target, float start, float end, float seconds, EaseType easeType)
	{
		StartCoroutine(AlphaOverTime(target, start, end, seconds, easeType));
	}

	IEnumerator AlphaOverTime(GUITexture target, float start, float end, float seconds, EaseType easeType)
	{
		for (float t = 0f; t < 1f; t += Time.deltaTime / seconds)
		{
			SetAlpha(target, start + (end - start) * Ease(t, easeType));
			yield return null;
		}
		SetAlpha(target, end);
	}

	static void SetAlpha(GUITexture target, float alpha)
	{
		if (!target) return;
		Color c = target.color;
		c.a = alpha;
		target.color = c;
	}

	static float Ease(float t, EaseType type)
	{
		if (type == EaseType.In) return t * t;
		if (type == EaseType.Out) return 1f - (1f - t) * (1f - t);
		if (type == EaseType.InOut) return t * t * (3f - 2f * t);
		return t;
	}
}
