using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Draws GUI text that may hold colour codes: "\cRRGGBBAA" colours the text after it, up to the
/// next code, and is never shown itself. Text without a code goes straight to GUI. The runs cut
/// from each coloured text are kept until InvalidateTextures drops them.
/// </summary>
public static class SGUI {

	private const float charWidth = 8f;
	private const float lineHeight = 18f;
	private static readonly Regex colourCode = new Regex(@"\\c([0-9A-Fa-f]{8})");

	private class Run {
		public Color color;
		public string text;
		public int line, column;
	}

	private static Dictionary<string, List<Run>> runCache;

	public static void Init(){
		runCache = new Dictionary<string, List<Run>>();
	}

	public static void InvalidateTextures(){
		if(runCache != null) runCache.Clear();
	}

	private static List<Run> Runs(string text){
		List<Run> runs;
		if(runCache != null && runCache.TryGetValue(text, out runs)) return runs;
		runs = new List<Run>();
		Color color = Color.white;
		int line = 0, column = 0, at = 0;
		foreach(Match code in colourCode.Matches(text)){
			AddRuns(runs, text.Substring(at, code.Index - at), color, ref line, ref column);
			at = code.Index + code.Length;
			uint rgba = uint.Parse(code.Groups[1].Value, NumberStyles.HexNumber);
			color = new Color((rgba >> 24) / 255f, (rgba >> 16 & 0xFF) / 255f, (rgba >> 8 & 0xFF) / 255f, (rgba & 0xFF) / 255f);
		}
		AddRuns(runs, text.Substring(at), color, ref line, ref column);
		if(runCache != null) runCache[text] = runs;
		return runs;
	}

	/// <summary>
	/// One run for each line of the part; a new line starts again at the left.
	/// </summary>
	private static void AddRuns(List<Run> runs, string part, Color color, ref int line, ref int column){
		string[] lines = part.Split('\n');
		for(int i = 0; i < lines.Length; i++){
			if(i > 0){ line++; column = 0; }
			if(lines[i].Length == 0) continue;
			runs.Add(new Run { color = color, text = lines[i], line = line, column = column });
			column += lines[i].Length;
		}
	}

	public static void Label(Rect position, string text, GUIStyle style){
		if(!colourCode.IsMatch(text)){
			GUI.Label(position, text, style);
			return;
		}
		Color before = GUI.contentColor;
		foreach(Run run in Runs(text)){
			GUI.contentColor = run.color;
			GUI.Label(new Rect(position.x + run.column * charWidth, position.y + run.line * lineHeight,
				position.width - run.column * charWidth, position.height - run.line * lineHeight), run.text, style);
		}
		GUI.contentColor = before;
	}

	public static bool Button(Rect position, string text, GUIStyle style){
		if(!colourCode.IsMatch(text)) return GUI.Button(position, text, style);
		bool clicked = GUI.Button(position, string.Empty, style);
		Label(position, text, style);
		return clicked;
	}

	public static void Box(Rect position, string text, GUIStyle style){
		if(!colourCode.IsMatch(text)){
			GUI.Box(position, text, style);
			return;
		}
		GUI.Box(position, string.Empty, style);
		Label(position, text, style);
	}

	public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text, GUIStyle style){
		return GUI.Window(id, clientRect, func, colourCode.Replace(text, string.Empty), style);
	}
}
