// Stand-in for Unity: the engine's own side, which is not Unity API. A host (a test or examples/Host)
// drives the player loop with Engine.Step, sets the next frame's input, and loads "scenes" through
// Engine.loader, since no scene files exist. Kept small on purpose.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static string levelToLoad;
		static float fixedTime;
		internal static int frameCount;

		/// <summary>Called at the end of the frame in which Application.LoadLevel(name) was asked for.</summary>
		public static Action<string> loader;
		/// <summary>Input of the next frame: touches, mouse button presses and key releases last one frame.</summary>
		public static Touch[] touches = new Touch[0];
		public static Vector3 acceleration = new Vector3(0, 0, -1);
		public static Vector3 mousePosition;
		public static bool[] mouseButtonDown = new bool[3];
		public static bool escapeUp;
		/// <summary>Where PlayerPrefs.txt is kept; Resources/ read from; Application.dataPath; WWW's proxy (e.g. http://127.0.0.1:port).</summary>
		public static string dataFolder, resourcesFolder, dataPath, proxy = Environment.GetEnvironmentVariable("http_proxy");

		/// <summary>Forgets every object, the time, the loaded level and the input: a fresh player.</summary>
		public static void Reset()
		{
			objects.Clear();
			doomed.Clear();
			levelToLoad = null;
			loader = null;
			fixedTime = 0;
			frameCount = 0;
			Time.time = 0; Time.deltaTime = 0; Time.timeScale = 1; Time.fixedDeltaTime = 0.02f;
			touches = new Touch[0];
			acceleration = new Vector3(0, 0, -1);
			mousePosition = Vector3.zero;
			mouseButtonDown = new bool[3];
			escapeUp = false;
			Input.Next(new Touch[0], acceleration, mousePosition, new bool[3], false);
			Application.loadedLevelName = "";
			Application.platform = RuntimePlatform.LinuxPlayer;
			Application.quitRequested = false;
			Screen.width = 480; Screen.height = 320;
			Physics.ignored.Clear();
			TouchScreenKeyboard.last = null;
			GUI.boxes.Clear();
			Resources.assets.Clear();
			PlayerPrefs.Load();
		}

		/// <summary>A prefab: an object outside the scene, which Object.Instantiate copies into it.</summary>
		public static GameObject Prefab(string name)
		{
			var go = new GameObject(name);
			objects.Remove(go);
			go.asset = true;
			return go;
		}

		/// <summary>Runs one frame of the given length (in unscaled seconds).</summary>
		public static void Step(float seconds)
		{
			frameCount++;
			Input.Next(touches, acceleration, mousePosition, mouseButtonDown, escapeUp);
			touches = new Touch[0];
			mouseButtonDown = new bool[3];
			escapeUp = false;

			float delta = seconds * Time.timeScale;
			Time.time += delta;
			foreach (MonoBehaviour b in Behaviours()) if (!b.started && Runs(b)) { b.started = true; Messages.Call(b, "Start", null, false); }
			while (fixedTime + Time.fixedDeltaTime <= Time.time && Time.fixedDeltaTime > 0)
			{
				fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Call("FixedUpdate");
			}
			Time.deltaTime = delta;
			Call("Update");
			foreach (MonoBehaviour b in Behaviours())
				foreach (Routine r in b.routines.ToArray())
					if (Object.Exists(b) && r.Ready) r.MoveNext();
			Call("OnGUI");
			EndFrame();
		}

		/// <summary>Runs frames of the given length until the given time has passed.</summary>
		public static void Run(float seconds, float frame = 1f / 30)
		{
			for (float t = 0; t < seconds - 1e-4f; t += frame) Step(frame);
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && Object.Exists(c)) yield return (MonoBehaviour)c;
		}

		static bool Runs(MonoBehaviour b) { return Object.Exists(b) && b.enabled && b.awoken && b.gameObject.activeInHierarchy; }

		static void Call(string message)
		{
			foreach (MonoBehaviour b in Behaviours())
				if (Runs(b))
				{
					if (!b.started) { b.started = true; Messages.Call(b, "Start", null, false); }
					Messages.Call(b, message, null, false);
				}
		}

		internal static void Wake(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null || b.awoken) return;
			b.awoken = true;
			Messages.Call(b, "Awake", null, false);
		}

		internal static void WakeHierarchy(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Transform t in go.transform.Descendants())
				if (t.gameObject.activeInHierarchy)
					foreach (Component c in t.gameObject.components.ToArray()) Wake(c);
		}

		internal static void ScheduleDestroy(Object obj, float when) { doomed.Add(new KeyValuePair<Object, float>(obj, when)); }

		static void EndFrame()
		{
			foreach (var d in doomed.Where(d => d.Value <= Time.time).ToArray())
			{
				doomed.Remove(d);
				Kill(d.Key);
			}
			if (levelToLoad != null)
			{
				string level = levelToLoad;
				levelToLoad = null;
				// Children die with their root; once dead, their parent compares equal to null.
				foreach (GameObject go in objects.ToArray())
					if (Object.Exists(go) && go.transform.parent == null && !go.keepOnLoad) Kill(go);
				Application.loadedLevelName = level;
				if (loader != null) loader(level);
			}
		}

		internal static void RequestLevel(string name) { levelToLoad = name; }

		static void Kill(Object obj)
		{
			var go = obj as GameObject;
			// Not ==, which is true for an object already destroyed (a child whose parent went first).
			if (ReferenceEquals(go, null))
			{
				obj.destroyed = true;
				var c = (Component)obj;
				c.gameObject.components.Remove(c);
				return;
			}
			foreach (Transform child in go.transform.Descendants().ToArray()) Die(child.gameObject);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
		}

		static void Die(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			objects.Remove(go);
		}
	}

	// Instantiate: copies a hierarchy with its components' fields; references into the original
	// hierarchy are pointed at the copy's parts.
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static GameObject Clone(GameObject source, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(source, null, map);
			root.name = source.name + "(Clone)";
			root.transform.position = position;
			root.transform.rotation = rotation;
			foreach (var pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			Engine.WakeHierarchy(root);
			return root;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			go.SetActiveQuietly(source.activeSelf);
			go.keepOnLoad = false;
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.parent = parent;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components.Skip(1))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
					if (f.Name == "awoken" || f.Name == "started") continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			if (to is Renderer && ((Renderer)from).material != null) ((Renderer)to).material = ((Renderer)from).material.Copy();
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			var o = value as Object;
			Object mapped;
			if (o != null && map.TryGetValue(o, out mapped)) return mapped;
			var array = value as Array;
			if (array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
			{
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			return value;
		}
	}
}
