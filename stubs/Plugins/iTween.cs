// Stand-in for iTween 1.x (the tweening library with lowercase static methods), which no registry
// serves. Only the members the scripts call. The tweens of an object are held by one iTween component
// on it and advanced in its Update in scaled time; a finished tween lands exactly on its end value and
// then sends its onComplete message. Moves are in the parent's space (localPosition), as the scripts
// hand them.
using UnityEngine;
using System.Collections.Generic;

public class iTween : MonoBehaviour
{
	public enum EasingType { linear, easeInSine, easeInOutSine, easeInExpo, easeOutExpo }
	public enum LoopType { none, pingPong }

	// Used by scaleTo when it is given no easing.
	public static EasingType scaleDefaultTransition = EasingType.easeInOutSine;

	// A new tween replaces a running one of the same kind: moveTo and moveBy are both Move,
	// rotateTo and rotateBy both Rotate.
	enum Kind { Move, Rotate, Scale, Fade }

	class Tween
	{
		public Kind kind;
		public bool by;
		public float time, delay, elapsed;
		public Vector3 end, from, to;
		public EasingType easing;
		public LoopType loop;
		public string onComplete;
		public object onCompleteParams;
		public GameObject onCompleteTarget;
		public bool started;
		public Quaternion startRotation;
		public List<Renderer> renderers = new List<Renderer>();
		public List<float> alphas = new List<float>();
	}

	List<Tween> tweens = new List<Tween>();

	public static void stop(GameObject target)
	{
		iTween host = (iTween)target.GetComponent(typeof(iTween));
		if (host != null)
		{
			host.tweens.Clear();
		}
	}

	public static void moveTo(GameObject target, float time, float delay, Vector3 position)
	{
		moveTo(target, time, delay, position, EasingType.easeInOutSine, LoopType.none);
	}

	public static void moveTo(GameObject target, float time, float delay, Vector3 position, EasingType easing)
	{
		moveTo(target, time, delay, position, easing, LoopType.none);
	}

	public static void moveTo(GameObject target, float time, float delay, Vector3 position, EasingType easing, LoopType loop)
	{
		Run(target, Kind.Move, false, time, delay, position, easing, loop, null, null, null);
	}

	public static void moveTo(GameObject target, float time, float delay, Vector3 position, EasingType easing, string onComplete, object onCompleteParams, GameObject onCompleteTarget)
	{
		Run(target, Kind.Move, false, time, delay, position, easing, LoopType.none, onComplete, onCompleteParams, onCompleteTarget);
	}

	public static void moveBy(GameObject target, float time, float delay, Vector3 amount)
	{
		Run(target, Kind.Move, true, time, delay, amount, EasingType.easeInOutSine, LoopType.none, null, null, null);
	}

	public static void rotateTo(GameObject target, float time, float delay, Vector3 rotation, EasingType easing)
	{
		rotateTo(target, time, delay, rotation, easing, null, null, null);
	}

	public static void rotateTo(GameObject target, float time, float delay, Vector3 rotation, EasingType easing, string onComplete, object onCompleteParams, GameObject onCompleteTarget)
	{
		Run(target, Kind.Rotate, false, time, delay, rotation, easing, LoopType.none, onComplete, onCompleteParams, onCompleteTarget);
	}

	// The amount counts whole turns about each local axis.
	public static void rotateBy(GameObject target, float time, float delay, Vector3 turns, EasingType easing)
	{
		rotateBy(target, time, delay, turns, easing, null, null, null);
	}

	public static void rotateBy(GameObject target, float time, float delay, Vector3 turns, EasingType easing, string onComplete, object onCompleteParams, GameObject onCompleteTarget)
	{
		Run(target, Kind.Rotate, true, time, delay, turns * 360f, easing, LoopType.none, onComplete, onCompleteParams, onCompleteTarget);
	}

	public static void scaleTo(GameObject target, float time, float delay, Vector3 scale, EasingType? easing, string onComplete, object onCompleteParams, GameObject onCompleteTarget, LoopType loop)
	{
		Run(target, Kind.Scale, false, time, delay, scale, easing ?? scaleDefaultTransition, loop, onComplete, onCompleteParams, onCompleteTarget);
	}

	public static void fadeTo(GameObject target, float time, float delay, float alpha)
	{
		fadeTo(target, time, delay, alpha, EasingType.linear, LoopType.none);
	}

	public static void fadeTo(GameObject target, float time, float delay, float alpha, EasingType easing)
	{
		fadeTo(target, time, delay, alpha, easing, LoopType.none);
	}

	public static void fadeTo(GameObject target, float time, float delay, float alpha, EasingType easing, LoopType loop)
	{
		Run(target, Kind.Fade, false, time, delay, new Vector3(alpha, 0, 0), easing, loop, null, null, null);
	}

	// With no onCompleteTarget the message goes to the faded object.
	public static void fadeTo(GameObject target, float time, float delay, float alpha, EasingType easing, string onComplete, object onCompleteParams, LoopType loop)
	{
		Run(target, Kind.Fade, false, time, delay, new Vector3(alpha, 0, 0), easing, loop, onComplete, onCompleteParams, null);
	}

	static void Run(GameObject target, Kind kind, bool by, float time, float delay, Vector3 end, EasingType easing, LoopType loop, string onComplete, object onCompleteParams, GameObject onCompleteTarget)
	{
		iTween host = (iTween)target.GetComponent(typeof(iTween));
		if (host == null)
		{
			host = (iTween)target.AddComponent(typeof(iTween));
		}
		host.tweens.RemoveAll(t => t.kind == kind);

		Tween tween = new Tween();
		tween.kind = kind;
		tween.by = by;
		tween.time = time;
		tween.delay = delay;
		tween.end = end;
		tween.easing = easing;
		tween.loop = loop;
		tween.onComplete = onComplete;
		tween.onCompleteParams = onCompleteParams;
		tween.onCompleteTarget = onCompleteTarget;
		host.tweens.Add(tween);

		// A time of 0 with no delay sets the end value at once.
		if (time <= 0 && delay <= 0 && host.Advance(tween, 0))
		{
			host.Finish(tween);
		}
	}

	void Update()
	{
		foreach (Tween tween in tweens.ToArray())
		{
			// An onComplete of an earlier tween may have stopped or replaced this one.
			if (tweens.Contains(tween) && Advance(tween, Time.deltaTime))
			{
				Finish(tween);
			}
		}
	}

	// Returns true when the tween has reached its end.
	bool Advance(Tween tween, float deltaTime)
	{
		if (tween.delay > 0)
		{
			tween.delay -= deltaTime;
			if (tween.delay > 0)
			{
				return false;
			}
			deltaTime = -tween.delay;
		}
		if (!tween.started)
		{
			Begin(tween);
			tween.started = true;
		}
		tween.elapsed += deltaTime;
		if (tween.time <= 0 || (tween.elapsed >= tween.time && tween.loop == LoopType.none))
		{
			return true;
		}

		float part = tween.elapsed / tween.time;
		if (tween.loop == LoopType.pingPong)
		{
			int lap = Mathf.FloorToInt(part);
			part -= lap;
			if (lap % 2 == 1)
			{
				part = 1 - part;
			}
		}
		Apply(tween, Ease(tween.easing, part));
		return false;
	}

	void Finish(Tween tween)
	{
		tweens.Remove(tween);
		Apply(tween, 1);
		if (tween.onComplete != null)
		{
			GameObject receiver = (object)tween.onCompleteTarget == null ? gameObject : tween.onCompleteTarget;
			if (receiver)
			{
				receiver.SendMessage(tween.onComplete, tween.onCompleteParams, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	// The start values are taken when the delay is over.
	void Begin(Tween tween)
	{
		switch (tween.kind)
		{
		case Kind.Move:
			tween.from = transform.localPosition;
			tween.to = tween.by ? tween.from + tween.end : tween.end;
			break;
		case Kind.Rotate:
			tween.startRotation = transform.rotation;
			tween.from = transform.eulerAngles;
			// rotateTo turns the shortest way round on each axis.
			tween.to = tween.from + new Vector3(Shortest(tween.end.x - tween.from.x), Shortest(tween.end.y - tween.from.y), Shortest(tween.end.z - tween.from.z));
			break;
		case Kind.Scale:
			tween.from = transform.localScale;
			tween.to = tween.end;
			break;
		case Kind.Fade:
			CollectRenderers(transform, tween);
			break;
		}
	}

	void CollectRenderers(Transform node, Tween tween)
	{
		Renderer r = node.renderer;
		if (r != null && r.material != null)
		{
			tween.renderers.Add(r);
			tween.alphas.Add(r.material.color.a);
		}
		foreach (Transform child in node)
		{
			CollectRenderers(child, tween);
		}
	}

	static float Shortest(float angle)
	{
		return angle - 360f * Mathf.FloorToInt((angle + 180f) / 360f);
	}

	// At 1 the end value itself is set, so a finished tween lands on it exactly.
	void Apply(Tween tween, float part)
	{
		switch (tween.kind)
		{
		case Kind.Move:
			transform.localPosition = Between(tween.from, tween.to, part);
			break;
		case Kind.Rotate:
			if (tween.by)
			{
				transform.rotation = tween.startRotation * Quaternion.Euler(tween.end * part);
			}
			else
			{
				transform.eulerAngles = part >= 1 ? tween.end : Between(tween.from, tween.to, part);
			}
			break;
		case Kind.Scale:
			transform.localScale = Between(tween.from, tween.to, part);
			break;
		case Kind.Fade:
			for (int i = 0; i < tween.renderers.Count; i++)
			{
				if (tween.renderers[i] != null)
				{
					Color colour = tween.renderers[i].material.color;
					colour.a = part >= 1 ? tween.end.x : tween.alphas[i] + (tween.end.x - tween.alphas[i]) * part;
					tween.renderers[i].material.color = colour;
				}
			}
			break;
		}
	}

	static Vector3 Between(Vector3 from, Vector3 to, float part)
	{
		return part >= 1 ? to : from + (to - from) * part;
	}

	static float Ease(EasingType easing, float t)
	{
		switch (easing)
		{
		case EasingType.easeInSine:
			return 1 - Mathf.Sin((1 - t) * Mathf.PI / 2);
		case EasingType.easeInOutSine:
			return (1 - Mathf.Sin((0.5f - t) * Mathf.PI)) / 2;
		case EasingType.easeInExpo:
			return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
		case EasingType.easeOutExpo:
			return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
		}
		return t;
	}
}
