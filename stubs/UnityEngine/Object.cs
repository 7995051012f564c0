// Stand-in for Unity: the object model (Object, Component, Behaviour, MonoBehaviour, GameObject,
// ScriptableObject), messages by reflection and coroutines. Only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model in plain C#. A game object keeps its components in a list
	/// whose first entry is the Transform added by its constructor, and destroyed objects compare
	/// equal to null. Messages are looked up by reflection and cached per type and name. Coroutines
	/// are kept as stacks of enumerators that Engine resumes.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public static implicit operator bool(Object o) { return Exists(o); }

		internal static bool Exists(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !Exists(a), bNull = !Exists(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && !Exists(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = Cloner.Clone(source, position, rotation);
			if (original is GameObject) return copy;
			return copy.GetComponent(original.GetType());
		}

		public static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			return Instantiate(original, source.transform.position, source.transform.rotation);
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (Exists(obj)) Engine.ScheduleDestroy(obj, Time.time + t); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!Exists(go) || !go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Collider collider { get { return gameObject.collider; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public Camera camera { get { return gameObject.camera; } }
		public GUITexture guiTexture { get { return gameObject.guiTexture; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName) { gameObject.BroadcastMessage(methodName); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here, so switching it calls no OnEnable or OnDisable, unlike Unity's
		/// enabled property.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Routine> routines = new List<Routine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var r = new Routine(this, routine);
			routines.Add(r);
			r.MoveNext();
			return r.handle;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		/// <summary>
		/// A name with no matching method fails here with a null reference, whereas Unity logs an
		/// error and starts nothing.
		/// </summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName);
			object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { value };
			return StartCoroutine((IEnumerator)m.Invoke(this, args));
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class ScriptableObject : Object
	{
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal bool finished;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// One running coroutine; resumed by Engine.Step after Update.
	internal class Routine
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		public readonly Coroutine handle = new Coroutine();
		float resumeAt = -1;
		WWW waitWww;
		Coroutine waitRoutine;
		int resumeFrame;

		public Routine(MonoBehaviour owner, IEnumerator body) { this.owner = owner; stack.Push(body); }

		public bool Ready
		{
			get
			{
				if (waitWww != null) return waitWww.isDone;
				if (waitRoutine != null) return waitRoutine.finished;
				if (resumeAt >= 0) return Time.time >= resumeAt;
				return Engine.frameCount > resumeFrame;
			}
		}

		public void MoveNext()
		{
			waitWww = null; waitRoutine = null; resumeAt = -1;
			while (stack.Count > 0)
			{
				if (!Object.Exists(owner)) { stack.Clear(); break; }
				IEnumerator top = stack.Peek();
				if (!top.MoveNext()) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				// Only time, a download or another coroutine is waited for; any other yielded
				// value just resumes on a later frame.
				if (y is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is WWW) waitWww = (WWW)y;
				else if (y is Coroutine) waitRoutine = (Coroutine)y;
				resumeFrame = Engine.frameCount;
				return;
			}
			handle.finished = true;
			owner.routines.Remove(this);
		}
	}

	// Finds and calls message methods by name on components, as Unity's SendMessage does.
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

		public static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				found = t.GetMethods(Flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			cache[key] = found;
			return found;
		}

		// Calls the method on the component; true when it has one.
		public static bool Call(Component c, string name, object value, bool hasValue)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? new object[0]
				: new[] { hasValue ? value : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			object result;
			try { result = m.Invoke(c, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			if (result is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
			return true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad, asset;
		bool activeSelfFlag = true;
		/// <summary>
		/// Any layer number and any tag string are accepted here, whereas Unity rejects layers
		/// outside 0 to 31 and throws for a tag that is not defined.
		/// </summary>
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			AddComponent(typeof(Transform));
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get { return activeSelfFlag && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		internal void SetActiveQuietly(bool value) { activeSelfFlag = value; }

		/// <summary>
		/// Switching off only clears the flag and calls no OnDisable, unlike Unity; switching on
		/// hands the object to Engine.WakeHierarchy.
		/// </summary>
		public void SetActive(bool value)
		{
			activeSelfFlag = value;
			if (value) Engine.WakeHierarchy(this);
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy) Engine.Wake(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && Exists(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type && Exists(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in Engine.objects)
			{
				if (!Exists(go) || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = path.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == path[i];
				}
				if (match) return go;
			}
			return null;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (Exists(c)) received |= Messages.Call(c, methodName, value, value != null);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		/// <summary>
		/// Unlike Unity, which by default logs an error when nothing receives the message, this
		/// stub never reports a missing receiver.
		/// </summary>
		public void BroadcastMessage(string methodName)
		{
			foreach (Transform t in transform.Descendants())
				if (t.gameObject.activeInHierarchy)
					foreach (Component c in t.gameObject.components.ToArray())
						if (Exists(c)) Messages.Call(c, methodName, null, false);
		}
	}
}
