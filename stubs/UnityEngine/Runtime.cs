// Stand-in for Unity: time, input, screen, application, saved preferences, resources, the web,
// raycasts, debug output and the immediate GUI, as far as the game's scripts use them.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// Imitates the Unity runtime services the scripts use. Input is pushed in by the host through
	/// Input.Next, and preferences live in a tab-separated text file. Text resources are read from
	/// disk, web forms are posted for real on background threads, and raycasts test every active
	/// collider.
	/// </summary>
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		/// <summary>Host side: a touch of the next frame.</summary>
		public Touch(int fingerId, TouchPhase phase, Vector2 position, Vector2 deltaPosition = default(Vector2), int tapCount = 1)
		{
			this.fingerId = fingerId; this.phase = phase; this.position = position; this.deltaPosition = deltaPosition;
			this.tapCount = tapCount; deltaTime = Time.deltaTime;
		}

		public int fingerId { get; private set; }
		public TouchPhase phase { get; private set; }
		public Vector2 position { get; private set; }
		public Vector2 deltaPosition { get; private set; }
		public float deltaTime { get; private set; }
		public int tapCount { get; private set; }
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		static bool[] mouseDown = new bool[3];
		static bool escapeUp;
		public static Touch[] touches { get; private set; }
		public static Vector3 acceleration { get; private set; }
		public static Vector3 mousePosition { get; private set; }
		public static bool compensateSensors = true;

		static Input() { touches = new Touch[0]; acceleration = new Vector3(0, 0, -1); }

		internal static void Next(Touch[] t, Vector3 accel, Vector3 mouse, bool[] down, bool escape)
		{
			touches = t; acceleration = accel; mousePosition = mouse; mouseDown = down; escapeUp = escape;
		}

		public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
		/// <summary>
		/// Only Escape is known; every other key reads as not released.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Escape && escapeUp; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 480 by 320 unless the host changes them, unlike Unity, which reports the real
		/// screen.
		/// </summary>
		public static int width = 480;
		public static int height = 320;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
		public static int sleepTimeout;
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public static class Application
	{
		/// <summary>
		/// Fixed at LinuxPlayer whatever machine runs it, unlike Unity, which reports the real
		/// platform.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string loadedLevelName { get; internal set; }
		/// <summary>Host side: set by Application.Quit.</summary>
		public static bool quitRequested;
		public static string dataPath { get { return Engine.dataPath ?? Path.Combine(PlayerPrefs.Folder, "Data"); } }

		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static void Quit() { quitRequested = true; }
	}

	public static class SystemInfo
	{
		public static string deviceModel = "Stand-in";
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public enum TouchScreenKeyboardType { Default, NumberPad = 4, EmailAddress = 7 }

	public class TouchScreenKeyboard
	{
		public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
		/// <summary>Host side: the keyboard the game opened last, to type into.</summary>
		public static TouchScreenKeyboard last;
		public string text;
		/// <summary>Host side: set when the player presses done.</summary>
		public bool done;
		public TouchScreenKeyboardType type;

		/// <summary>
		/// No keyboard appears, and autocorrection, multiline and secure are ignored; the host
		/// types into last.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
		{
			last = new TouchScreenKeyboard { text = text, type = keyboardType };
			return last;
		}
	}

	public class GUISkin
	{
		public Font font;
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		/// <summary>Host side: the text of the boxes drawn so far.</summary>
		public static readonly List<string> boxes = new List<string>();
		/// <summary>
		/// Draws nothing; only the text is kept for the host.
		/// </summary>
		public static void Box(Rect position, string text) { boxes.Add(text); }
	}

	/// <summary>Saved preferences, kept in a plain file (PlayerPrefs.txt) in the host's data folder.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		internal static string Folder { get { return Engine.dataFolder ?? AppDomain.CurrentDomain.BaseDirectory; } }
		static string File { get { return Path.Combine(Folder, "PlayerPrefs.txt"); } }

		internal static void Load()
		{
			values.Clear();
			if (!System.IO.File.Exists(File)) return;
			foreach (string line in System.IO.File.ReadAllLines(File))
			{
				string[] p = line.Split('\t');
				if (p.Length < 3) continue;
				string v = Unescape(p[2]);
				values[Unescape(p[0])] = p[1] == "i" ? (object)int.Parse(v) : v;
			}
		}

		public static void Save()
		{
			Directory.CreateDirectory(Folder);
			System.IO.File.WriteAllLines(File, values.Select(kv => Escape(kv.Key) + "\t" + (kv.Value is int ? "i" : "s") + "\t" + Escape(kv.Value.ToString())));
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n"); }

		static string Unescape(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		/// <summary>
		/// Each set or delete writes the whole file at once, whereas Unity writes preferences on
		/// Save or on quit.
		/// </summary>
		public static void SetString(string key, string value) { values[key] = value ?? ""; Save(); }
		public static void SetInt(string key, int value) { values[key] = value; Save(); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); Save(); }
	}

	/// <summary>Text assets from Resources/&lt;path&gt;.txt in the host's Resources folder; art and sound are absent
	/// unless the host places them in assets.</summary>
	public static class Resources
	{
		/// <summary>Host side: art or sound the host places under a path (a texture the game shows); cleared by Engine.Reset.</summary>
		public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			Object asset;
			if (assets.TryGetValue(path, out asset)) return asset;
			string file = Path.Combine(Engine.resourcesFolder ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"), path + ".txt");
			if (!System.IO.File.Exists(file)) return null;
			return new TextAsset { text = System.IO.File.ReadAllText(file), name = Path.GetFileName(path) };
		}
	}

	public class WWWForm
	{
		internal readonly NameValueCollection fields = new NameValueCollection();
		public void AddField(string fieldName, string value) { fields.Add(fieldName, value); }
		public void AddField(string fieldName, int i) { fields.Add(fieldName, i.ToString()); }
	}

	/// <summary>A real HTTP POST of the form, on a worker thread; through Engine.proxy when one is set.</summary>
	public class WWW
	{
		volatile bool finished;
		public string text { get; private set; }
		public string error { get; private set; }
		public string url { get; private set; }
		public bool isDone { get { return finished; } }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			new Thread(() =>
			{
				try
				{
					using (var client = new WebClient())
					{
						client.Proxy = string.IsNullOrEmpty(Engine.proxy) ? null : new WebProxy(Engine.proxy);
						text = Encoding.UTF8.GetString(client.UploadValues(url, "POST", form.fields));
					}
				}
				catch (Exception e) { error = e.Message; text = ""; }
				finished = true;
			}) { IsBackground = true }.Start();
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		/// <summary>Host side: the pairs the game asked to ignore each other.</summary>
		public static readonly List<KeyValuePair<Collider, Collider>> ignored = new List<KeyValuePair<Collider, Collider>>();

		public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }

		public static void IgnoreCollision(Collider a, Collider b, bool ignore)
		{
			ignored.RemoveAll(p => p.Key == a && p.Value == b);
			if (ignore) ignored.Add(new KeyValuePair<Collider, Collider>(a, b));
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				float d;
				if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && c.Hit(ray, out d) && d <= distance)
					hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
			}
			// Hits come back nearest first, an order Unity's RaycastAll does not promise.
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, -1); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, -1); }
	}
}
