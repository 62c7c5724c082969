// Stand-in for the Unity runtime services the scripts call: Time, Application, Screen, SystemInfo,
// QualitySettings, PlayerPrefs (kept in a file), Resources, Debug and the legacy networking names.
// Values a device would report are set by the host, with desktop defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Time, Application, Screen, SystemInfo and Debug forward to the host Engine or to plain
	/// static fields, so Application.OpenURL, ExternalCall and ExternalEval only write a line of
	/// output, unlike Unity, which opens the page or calls into the hosting browser page.
	/// </summary>
	public static class Time
	{
		public static float time { get { return Engine.time; } }
		public static float deltaTime { get { return Engine.deltaTime; } }
		public static float fixedDeltaTime { get { return Engine.fixedDeltaTime; } }
		public static float realtimeSinceStartup { get { return Engine.realtime; } }
		public static float timeSinceLevelLoad { get { return Engine.time - Engine.levelLoadTime; } }
		public static int frameCount { get { return Engine.frameCount; } }
		public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; } }
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }
		public static void LoadLevel(int index) { Engine.RequestLevel(index); }
		public static bool CanStreamedLevelBeLoaded(int levelIndex)
		{
			return levelIndex >= 0 && levelIndex < Engine.SceneNames.Length && Engine.SceneNames[levelIndex] != null;
		}
		/// <summary>
		/// This stub gives only 1 or 0 for any level, unlike Unity, where a streamed web player can
		/// report a fraction while the level downloads.
		/// </summary>
		public static float GetStreamProgressForLevel(int levelIndex) { return CanStreamedLevelBeLoaded(levelIndex) ? 1f : 0f; }
		public static void OpenURL(string url) { Engine.Output("[Application] OpenURL " + url); }
		public static void ExternalCall(string functionName, params object[] args)
		{
			Engine.Output("[Application] ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
		}
		public static void ExternalEval(string script) { Engine.Output("[Application] ExternalEval " + script); }
	}

	public enum ScreenOrientation { LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Screen
	{
		/// <summary>
		/// These are plain fields that the host writes, unlike Unity, where width and height are
		/// read-only and report the real window.
		/// </summary>
		public static int width = 1280, height = 840;
		public static bool fullScreen;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public static class SystemInfo
	{
		public static string graphicsDeviceVendor = "Generic";
		public static string graphicsDeviceName = "Generic Renderer";
		public static string deviceModel = "PC";
		public static string deviceUniqueIdentifier = "0";
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public static class QualitySettings
	{
		static QualityLevel level = QualityLevel.Good;
		/// <summary>Only the six levels, Fastest to Fantastic, exist; a step past either end stays there.</summary>
		public static QualityLevel currentLevel { get { return level; } set { level = (QualityLevel)Mathf.Clamp((int)value, 0, 5); } }
		public static void SetQualityLevel(int index) { currentLevel = (QualityLevel)index; }
	}

	/// <summary>Saved in a text file, one "key\ttype\tvalue" a line, rewritten on each change.</summary>
	public static class PlayerPrefs
	{
		static string path;
		static Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>The host names the file; what it holds is read at once.</summary>
		public static string FilePath
		{
			get { return path; }
			set
			{
				path = value;
				values = new Dictionary<string, object>();
				if (path == null || !File.Exists(path)) return;
				foreach (var line in File.ReadAllLines(path))
				{
					var part = line.Split(new[] { '\t' }, 3);
					if (part.Length < 3) continue;
					string text = Uri.UnescapeDataString(part[2]);
					if (part[1] == "int") values[part[0]] = int.Parse(text, CultureInfo.InvariantCulture);
					else if (part[1] == "float") values[part[0]] = float.Parse(text, CultureInfo.InvariantCulture);
					else values[part[0]] = text;
				}
			}
		}

		public static IEnumerable<KeyValuePair<string, object>> All { get { return values.OrderBy(v => v.Key); } }

		static void Set(string key, object value)
		{
			values[key] = value;
			if (path == null) return;
			File.WriteAllLines(path, values.Select(v => v.Key + "\t" + (v.Value is int ? "int" : v.Value is float ? "float" : "string")
				+ "\t" + Uri.EscapeDataString(Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static string GetString(string key) { return Get(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		/// <summary>Folder of the text files that ship with the game (its Resources folder).</summary>
		public static string TextFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>The host registers the assets that the editor would have put in Resources.</summary>
		public static void Register(string path, Object asset) { assets[path] = asset; }
		internal static void Clear() { assets.Clear(); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object found;
			if (assets.TryGetValue(path, out found))
			{
				var go = found as GameObject;
				if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
				return systemTypeInstance.IsInstanceOfType(found) ? found : null;
			}
			if (systemTypeInstance == typeof(TextAsset))
			{
				var file = Directory.Exists(TextFolder) ? Directory.GetFiles(TextFolder, "*", SearchOption.AllDirectories)
					.FirstOrDefault(f => Path.ChangeExtension(Path.GetRelativePath(TextFolder, f), null).Replace('\\', '/') == path) : null;
				if (file != null) return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
			}
			return null;
		}

		/// <summary>
		/// This stub only runs a garbage collection, unlike Unity, which also unloads assets that
		/// nothing references any more.
		/// </summary>
		public static void UnloadUnusedAssets() { GC.Collect(); }
	}

	public static class Debug
	{
		public static bool isDebugBuild = true;
		public static void Log(object message) { Engine.Output(Convert.ToString(message, CultureInfo.InvariantCulture)); }
		public static void LogWarning(object message) { Engine.Output("Warning: " + message); }
		public static void LogError(object message)
		{
			Engine.Output("Error: " + message);
		}
	}

	public enum NetworkDisconnection { LostConnection, Disconnected }
	public enum NetworkConnectionError { ConnectionFailed }

	/// <summary>The master server list: this single player build registers with none.</summary>
	public static class MasterServer
	{
		public static void UnregisterHost() { Engine.Output("[MasterServer] UnregisterHost"); }
	}

	/// <summary>A web request; the host has no network, so it ends at once with no text.</summary>
	public class WWW : YieldInstruction
	{
		public readonly string url;
		public WWW(string url) { this.url = url; }
		public string text { get { return string.Empty; } }
	}
}
