// Stand-in for Unity: rendering, audio, physics bodies and colliders, cameras and GUI elements.
// They hold state only (nothing is drawn, heard or simulated), except the camera's projection,
// colliders' world shapes for raycasts, AddForce and CharacterController.Move.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Font : Object { }
	public class AudioClip : Object { }

	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public override string ToString() { return text; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colours = new Dictionary<string, Color>();
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1, 1);

		public Material() { }
		/// <summary>
		/// Only color, mainTexture, its offset and scale, and name are copied, so colours set by
		/// SetColor under other property names are lost. Unity's copy constructor carries over
		/// every property.
		/// </summary>
		public Material(Material source) { color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale; name = source.name; }

		public void SetColor(string propertyName, Color value)
		{
			colours[propertyName] = value;
			if (propertyName == "_Color") color = value;
		}

		internal Material Copy() { return new Material(this); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		/// <summary>
		/// Here the bounds are a box centred on the transform, with lossyScale as its size,
		/// ignoring rotation and any mesh. In Unity, renderer bounds enclose the drawn mesh in
		/// world space.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		internal readonly List<Vector3> positions = new List<Vector3>();
		/// <summary>
		/// The body is empty, so widths are not kept, unlike Unity, which stores them.
		/// </summary>
		public void SetWidth(float start, float end) { }
		public void SetVertexCount(int count)
		{
			while (positions.Count < count) positions.Add(Vector3.zero);
			if (positions.Count > count) positions.RemoveRange(count, positions.Count - count);
		}
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1;
		public Font font;
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public class Projector : Behaviour
	{
		public int ignoreLayers;
	}

	public class GUIElement : Behaviour { }

	public class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
		public Rect pixelInset;

		internal Rect ScreenRect()
		{
			Vector3 p = transform.position;
			// The transform's scale is ignored here, so only pixelInset gives the size. Unity also
			// adds localScale times the screen size.
			return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
		}
	}

	public class GUILayer : Behaviour
	{
		public GUIElement HitTest(Vector3 screenPosition)
		{
			// The element nearest the viewer (highest z) wins, as in Unity.
			GUITexture hit = null;
			// Only GUITextures are tested, whereas Unity's HitTest also finds GUIText elements.
			foreach (GUITexture t in FindObjectsOfType(typeof(GUITexture)))
				if (t.enabled && t.ScreenRect().Contains(screenPosition) && (hit == null || t.transform.position.z > hit.transform.position.z)) hit = t;
			return hit;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType(typeof(Camera)))
					if (c.enabled && (c.tag == "MainCamera" || c.name == "Main Camera")) return c;
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		/// <summary>
		/// Setting is ignored and the rectangle is always the whole screen, unlike Unity, where
		/// setting it changes the camera's viewport.
		/// </summary>
		public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } set { } }
		public float pixelHeight { get { return Screen.height; } }

		// The direction, in the camera's space, of the ray through a screen point, at depth 1.
		Vector3 LocalDirection(Vector3 screen)
		{
			float tan = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			return new Vector3((screen.x / Screen.width * 2 - 1) * tan * aspect, (screen.y / Screen.height * 2 - 1) * tan, 1);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 local = LocalDirection(position);
			Vector3 origin = transform.position + transform.rotation * (local * nearClipPlane);
			return new Ray(origin, transform.rotation * local);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return transform.position + transform.rotation * (LocalDirection(position) * position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float tan = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			return new Vector3((local.x / (local.z * tan * aspect) + 1) / 2 * Screen.width, (local.y / (local.z * tan) + 1) / 2 * Screen.height, local.z);
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop, since nothing plays. In Unity it turns false when a
		/// non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
	}

	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }
	public enum PhysicMaterialCombine { Average, Multiply, Minimum, Maximum }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public bool useGravity = true;
		public bool freezeRotation;
		public RigidbodyConstraints constraints;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force) { velocity += force * (Time.fixedDeltaTime / mass); }

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 away = transform.position - explosionPosition;
			if (away.magnitude <= explosionRadius && away.magnitude > 0)
				AddForce(away.normalized * explosionForce * (1 - away.magnitude / explosionRadius));
		}
	}

	public class PhysicMaterial : Object
	{
		public float bounciness;
		public PhysicMaterialCombine bounceCombine;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material = new PhysicMaterial();
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.rigidbody != null) return t.rigidbody;
				return null;
			}
		}
		internal virtual bool Hit(Ray ray, out float distance) { distance = 0; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		internal override bool Hit(Ray ray, out float distance)
		{
			// Slab test in the box's own space, where it is axis-aligned; distance back in world units.
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			distance = 0;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float ci = i == 0 ? center.x : i == 1 ? center.y : center.z, hi = (i == 0 ? size.x : i == 1 ? size.y : size.z) / 2;
				if (Mathf.Abs(di) < 1e-9f) { if (oi < ci - hi || oi > ci + hi) return false; continue; }
				float t1 = (ci - hi - oi) / di, t2 = (ci + hi - oi) / di;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				near = Mathf.Max(near, t1); far = Mathf.Min(far, t2);
				if (near > far) return false;
			}
			// As in Unity, a ray that starts inside the collider does not hit it.
			distance = near;
			return near >= 0;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override bool Hit(Ray ray, out float distance)
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			Vector3 oc = ray.origin - transform.TransformPoint(center);
			float b = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - r * r;
			float disc = b * b - c;
			distance = 0;
			if (disc < 0) return false;
			distance = -b - Mathf.Sqrt(disc);
			return distance >= 0;
		}
	}

	public class CharacterController : Collider
	{
		public bool isGrounded { get; internal set; }
		public Vector3 velocity { get; private set; }

		float? floorY;

		// No level geometry exists: the floor is taken to lie where the controller first moved from.
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 p = transform.position;
			if (floorY == null) floorY = p.y;
			p += motion;
			isGrounded = p.y <= floorY.Value;
			if (isGrounded) p.y = floorY.Value;
			velocity = Time.deltaTime > 0 ? (p - transform.position) / Time.deltaTime : Vector3.zero;
			transform.position = p;
			// Only Below or None come back, never Sides or Above, unlike Unity, which reports what
			// the capsule touched.
			return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
		}
	}

	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class FixedJoint : Component
	{
		public Rigidbody connectedBody;
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	/// <summary>What the physics engine hands to OnCollisionEnter; the host builds it.</summary>
	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts = new ContactPoint[0];
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.rigidbody; } }
	}
}
