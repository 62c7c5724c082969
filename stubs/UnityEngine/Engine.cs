// Stand-in for the Unity player loop. The host (example/) registers its scenes and assets here and
// runs frames; each frame calls Start, FixedUpdate with physics, Update, coroutines and Invoke,
// LateUpdate and OnGUI, then destroys what was destroyed and loads a requested level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int resumeFrame;
		internal float resumeTime;
		internal Coroutine waitFor;
	}

	public static class Engine
	{
		// ---- set by the host ----
		/// <summary>Scene names by build index; a null entry is a scene that is not in the build.</summary>
		public static string[] SceneNames = new string[0];
		/// <summary>Builds the objects of a scene: called with the build index while the level loads.</summary>
		public static Action<int> BuildScene;
		/// <summary>Receives every line the engine prints (Debug.Log, errors, recorded calls).</summary>
		public static Action<string> Output = Console.WriteLine;
		/// <summary>Simulated seconds per frame.</summary>
		public static float FrameStep = 0.02f;

		/// <summary>Exceptions thrown by scripts; the engine logs them and goes on, as Unity does.</summary>
		public static readonly List<string> Exceptions = new List<string>();

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static int buildingAsset, deferAwake;
		static List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<InvokeCall> invokes = new List<InvokeCall>();
		static int levelToLoad = -1;
		static float fixedAccumulator;

		internal static int loadedLevel = -1, frameCount;
		internal static string loadedLevelName = string.Empty;
		internal static float time, deltaTime, realtime, levelLoadTime, timeScale = 1f;
		internal const float fixedDeltaTime = 0.02f;

		class InvokeCall { public MonoBehaviour owner; public string method; public float due, repeat; }

		/// <summary>Forgets every object, coroutine and pending call, and sets the clock to zero.</summary>
		public static void Reset()
		{
			foreach (var go in objects) MarkDestroyed(go);
			objects.Clear(); destroyQueue.Clear(); pendingAwake.Clear(); coroutines.Clear(); invokes.Clear();
			Exceptions.Clear();
			levelToLoad = loadedLevel = -1; frameCount = 0; buildingAsset = deferAwake = 0;
			time = deltaTime = realtime = levelLoadTime = fixedAccumulator = 0f; timeScale = 1f;
			Input.Clear(); GUI.Clear(); Resources.Clear(); AudioSource.Played.Clear(); Physics.Clear();
		}

		/// <summary>Builds an asset (a prefab) that lives outside the scene and gets no Awake.</summary>
		public static GameObject Asset(Func<GameObject> build)
		{
			buildingAsset++;
			try { return build(); } finally { buildingAsset--; }
		}

		/// <summary>Loads a level at once, as the player does with its first scene.</summary>
		public static void LoadLevelNow(int level)
		{
			levelToLoad = level;
			DoLoadLevel();
		}

		internal static void RequestLevel(int level) { levelToLoad = level; }

		public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }

		public static void Frame()
		{
			frameCount++;
			deltaTime = FrameStep * timeScale;
			time += deltaTime;
			realtime += FrameStep;
			RunStarts();
			if (timeScale > 0f)
			{
				fixedAccumulator += deltaTime;
				// Fixed steps are not capped: a FrameStep of 0.1 runs five FixedUpdates and
				// physics steps in one frame, and a larger step runs more, whereas Unity limits
				// this catch-up by its maximum allowed timestep.
				while (fixedAccumulator >= fixedDeltaTime - 1e-6f)
				{
					fixedAccumulator -= fixedDeltaTime;
					Broadcast("FixedUpdate");
					Physics.Step(fixedDeltaTime);
				}
			}
			RunStarts();
			Broadcast("Update");
			RunInvokes();
			RunCoroutines();
			Broadcast("LateUpdate");
			GUI.BeginFrame();
			// OnGUI runs once per frame here, under the single Event.current built in
			// GUI.BeginFrame; Unity calls it several times a frame, at least once for layout and
			// once for repaint, plus once for each input event.
			foreach (var b in Running()) { GUI.BeforeBehaviour(); Call(b, "OnGUI", new object[0]); }
			GUI.EndFrame();
			Input.EndFrame();
			ProcessDestroy();
			if (levelToLoad >= 0) DoLoadLevel();
		}

		// ---- objects and lifecycle ----

		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => !g.destroyed).ToList(); }

		static IEnumerable<MonoBehaviour> AllBehaviours()
		{
			return LiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return AllBehaviours().Where(b => !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy).ToList();
		}

		internal static List<MonoBehaviour> ActiveBehaviours(GameObject go)
		{
			return go.GetComponentsInChildren<MonoBehaviour>().ToList();
		}

		internal static void ActivationChanged(List<MonoBehaviour> before, GameObject go)
		{
			if (go.isAsset) return;
			var after = ActiveBehaviours(go);
			foreach (var b in before.Except(after)) Disable(b);
			foreach (var b in after.Except(before)) Awaken(b);
		}

		internal static void Added(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null || c.gameObject.isAsset) return;
			if (deferAwake > 0) pendingAwake.Add(b);
			else if (c.gameObject.activeInHierarchy) Awaken(b);
		}

		static void Awaken(MonoBehaviour b)
		{
			if (b.destroyed || !b.gameObject.activeInHierarchy) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake", new object[0]);
			}
			if (b.enabled && !b.enableSent && !b.destroyed)
			{
				b.enableSent = true;
				Call(b, "OnEnable", new object[0]);
			}
		}

		static void Disable(MonoBehaviour b)
		{
			if (!b.enableSent) return;
			b.enableSent = false;
			Call(b, "OnDisable", new object[0]);
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (!b.awoken || b.gameObject.isAsset || !b.gameObject.activeInHierarchy) return;
			if (b.enabled) Awaken(b); else Disable(b);
		}

		static void AwakePending()
		{
			var list = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (var b in list) Awaken(b);
		}

		static void RunStarts()
		{
			foreach (var b in Running())
			{
				if (b.started || b.destroyed) continue;
				b.started = true;
				Call(b, "Start", new object[0]);
			}
		}

		static void Broadcast(string message)
		{
			foreach (var b in Running()) if (!b.destroyed && b.enabled && b.started) Call(b, message, new object[0]);
		}

		/// <summary>Sends a message to every active behaviour, as the engine does with OnLevelWasLoaded.</summary>
		internal static void BroadcastAll(string message, object[] args)
		{
			foreach (var b in Running()) Call(b, message, args);
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			deferAwake++;
			GameObject copy;
			try
			{
				copy = CloneTree(source, null, map);
				foreach (var pair in map.ToList()) if (pair.Key is Component) Remap((Component)pair.Key, (Component)pair.Value, map);
				copy.name = source.name + "(Clone)";
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			}
			finally { deferAwake--; }
			if (deferAwake == 0) AwakePending();
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			go.tag = source.tag; go.layer = source.layer; go.selfActive = source.selfActive;
			map[source] = go;
			go.components.Clear();
			foreach (var c in source.Live())
			{
				Component copy;
				if (c is MonoBehaviour) copy = (Component)Activator.CreateInstance(c.GetType());
				else copy = c.CloneFor(go);
				copy.owner = go;
				copy.destroyed = false;
				go.components.Add(copy);
				map[c] = copy;
			}
			go.ownTransform = (Transform)map[source.transform];
			go.transform.DetachForClone();
			if (parent != null) go.transform.AttachForClone(parent);
			foreach (Transform child in source.transform) CloneTree(child.gameObject, go.transform, map);
			foreach (var b in go.components.OfType<MonoBehaviour>()) Added(b);
			return go;
		}

		static void Remap(Component source, Component copy, Dictionary<Object, Object> map)
		{
			// Scripts get their public fields (what Unity serializes) and their enabled flag; engine
			// components were cloned whole and only need their references pointed into the copy.
			for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour) || t == typeof(Transform)) continue;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Non-public script fields keep the values the new instance's constructor gave
					// them, even when marked [SerializeField], whereas Unity copies such fields
					// into the clone.
					if (f.IsNotSerialized || source is MonoBehaviour && !f.IsPublic && t != typeof(Behaviour)) continue;
					f.SetValue(copy, CopyValue(f.GetValue(source), map));
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			var obj = value as Object;
			if (obj != null) { Object mapped; return map.TryGetValue(obj, out mapped) ? mapped : obj; }
			var array = value as Array;
			if (array != null)
			{
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			var list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			Type type = value.GetType();
			if (type.IsClass && type.IsSerializable && type != typeof(string) && !(value is Delegate))
			{
				// A serializable class value is rebuilt from its public fields only, so its
				// [SerializeField] private fields fall back to what the constructor sets; Unity's
				// serializer would carry them over.
				var copy = Activator.CreateInstance(type);
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
					f.SetValue(copy, CopyValue(f.GetValue(value), map));
				return copy;
			}
			return value;
		}

		static void ProcessDestroy()
		{
			while (destroyQueue.Count > 0)
			{
				var list = destroyQueue.ToList();
				destroyQueue.Clear();
				foreach (var o in list)
				{
					if (o.destroyed) continue;
					var go = o as GameObject;
					if (go != null)
					{
						MarkDestroyed(go);
						if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
					}
					else
					{
						var c = (Component)o;
						var b = c as MonoBehaviour;
						// A destroyed script component gets only OnDisable here; Unity also sends
						// it OnDestroy.
						if (b != null && b.gameObject.activeInHierarchy) Disable(b);
						c.destroyed = true;
						c.gameObject.components.Remove(c);
					}
				}
			}
			objects.RemoveAll(g => g.destroyed);
		}

		static void MarkDestroyed(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToList()) MarkDestroyed(child.gameObject);
			// Destroyed scripts get OnDisable only; Unity also sends OnDestroy to every script on
			// a destroyed object that was awoken, and this stub never does.
			foreach (var b in go.components.OfType<MonoBehaviour>()) if (b.enableSent && !go.isAsset) { Disable(b); }
			foreach (var c in go.components) c.destroyed = true;
			go.destroyed = true;
		}

		static void DoLoadLevel()
		{
			int level = levelToLoad;
			levelToLoad = -1;
			if (level >= SceneNames.Length || SceneNames[level] == null)
			{
				Debug.LogError("Level " + level + " couldn't be loaded because it is not in the build settings");
				return;
			}
			foreach (var go in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) MarkDestroyed(go);
			objects.RemoveAll(g => g.destroyed);
			coroutines.RemoveAll(c => c.owner.destroyed);
			invokes.RemoveAll(i => i.owner.destroyed);
			loadedLevel = level;
			loadedLevelName = SceneNames[level];
			levelLoadTime = time;
			deferAwake++;
			try { BuildScene(level); } finally { deferAwake--; }
			AwakePending();
			BroadcastAll("OnLevelWasLoaded", new object[] { level });
		}

		// ---- messages ----

		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

		static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name + ":" + argCount;
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
			methodCache[key] = found;
			return found;
		}

		/// <summary>Calls a method by name with the arguments, or without them when it takes none.</summary>
		internal static bool Call(MonoBehaviour b, string name, object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name, args.Length);
			object[] used = args;
			if (m == null && args.Length > 0) { m = FindMethod(b.GetType(), name, 0); used = new object[0]; }
			if (m == null) return false;
			// Text from the host, as a page sends it, becomes the type the method takes.
			var types = m.GetParameters();
			for (int i = 0; i < used.Length; i++)
				if (used[i] is string && types[i].ParameterType != typeof(string) && types[i].ParameterType != typeof(object))
					used[i] = types[i].ParameterType.IsEnum ? Enum.Parse(types[i].ParameterType, (string)used[i])
						: Convert.ChangeType(used[i], types[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
			try
			{
				object result = m.Invoke(m.IsStatic ? null : b, used);
				if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result);
			}
			catch (TargetInvocationException e) { Exception(e.InnerException); }
			return true;
		}

		internal static void Exception(Exception e)
		{
			string line = e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
			Exceptions.Add(line);
			Output(line);
		}

		internal static void Send(GameObject go, string name, object[] args, bool requireReceiver)
		{
			bool received = false;
			foreach (var b in go.Live().OfType<MonoBehaviour>().ToList()) received |= Call(b, name, args);
			if (!received && requireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		/// <summary>Sends a message to the named object, as the hosting page or a plug-in would.</summary>
		public static bool SendMessageTo(string objectName, string method, params object[] args)
		{
			var go = LiveObjects().FirstOrDefault(g => g.name == objectName);
			if (go == null) return false;
			Send(go, method, args, true);
			return true;
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (var c in coroutines.Where(c => c.owner == (object)owner)) c.done = true;
		}

		/// <summary>
		/// Runs a coroutine to its next wait. Like Unity, yielding a coroutine that has already ended
		/// goes on at once, and one that ends resumes those that waited for it.
		/// </summary>
		static void Step(Coroutine c)
		{
			object y;
			do
			{
				try
				{
					if (!c.routine.MoveNext()) { End(c); return; }
				}
				catch (Exception e) { End(c); Exception(e); return; }
				y = c.routine.Current;
			} while (y is Coroutine && ((Coroutine)y).done);
			c.waitFor = y as Coroutine;
			c.resumeTime = y is WaitForSeconds ? time + ((WaitForSeconds)y).seconds : 0f;
			c.resumeFrame = frameCount + 1;
		}

		static void End(Coroutine c)
		{
			c.done = true;
			foreach (var waiting in coroutines.Where(w => w.waitFor == c && !w.done).ToList())
			{
				waiting.waitFor = null;
				if (!waiting.owner.destroyed) Step(waiting);
			}
		}

		static void RunCoroutines()
		{
			foreach (var c in coroutines.ToList())
			{
				if (c.done) continue;
				if (c.owner.destroyed) { c.done = true; continue; }
				// A coroutine whose object is inactive is only paused here and resumes once the
				// object is active again; Unity stops every coroutine of a script when its game
				// object is deactivated.
				if (!c.owner.gameObject.activeInHierarchy) continue;
				if (c.waitFor != null || frameCount < c.resumeFrame || time < c.resumeTime) continue;
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invokes.Add(new InvokeCall { owner = owner, method = method, due = time + delay, repeat = repeat });
		}

		static void RunInvokes()
		{
			foreach (var call in invokes.OrderBy(i => i.due).ToList())
			{
				if (call.owner.destroyed || time < call.due) continue;
				if (call.repeat > 0) call.due += call.repeat; else invokes.Remove(call);
				Call(call.owner, call.method, new object[0]);
			}
			invokes.RemoveAll(i => i.owner.destroyed);
		}
	}
}
