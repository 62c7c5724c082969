using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key, read from the language file Resources/Languages/&lt;code&gt;.xml: a
/// "language" element holding "string" elements, each with its key attribute and its text. A key
/// the file lacks gives the key itself, so a missing text shows what is missing.
/// </summary>
public static class Language {

	public static bool isInitialized = false;
	private static Dictionary<string, string> texts = new Dictionary<string, string>();

	/// <summary>
	/// Loads the language on the caller's coroutine; isInitialized is set once its texts are in.
	/// </summary>
	public static void Init(string language, MonoBehaviour caller){
		caller.StartCoroutine(Load(language));
	}

	private static IEnumerator Load(string language){
		TextAsset file = (TextAsset)Resources.Load("Languages/" + language, typeof(TextAsset));
		if(file == null){
			Debug.LogError("Language file missing: " + language);
			yield break;
		}
		XMLNode root = new XMLParser().Parse(file.text);
		Dictionary<string, string> loaded = new Dictionary<string, string>();
		foreach(XMLNode entry in root.GetNodeList("language>0>string"))
			loaded[entry.GetValue("@key")] = entry.GetValue("_text").Replace("\\n", "\n");
		texts = loaded;
		isInitialized = true;
	}

	public static string Get(string key){
		string text;
		if(texts.TryGetValue(key, out text))
			return text;
		Debug.LogWarning("Language: no text for " + key);
		return key;
	}
}
