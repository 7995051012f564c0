using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's player loop and PlayerPrefs are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds what a scene would hold (there are no scene files) and drives the stand-in's player
/// loop: a fresh player with its own PlayerPrefs folder for each test.
/// </summary>
public class Stage : IDisposable
{
	public const float Frame = 1f / 30;
	public readonly string folder = Path.Combine(Path.GetTempPath(), "stage-" + Guid.NewGuid().ToString("N"));
	public Master master;
	public Camera camera;

	public Stage()
	{
		Directory.CreateDirectory(folder);
		Engine.dataFolder = folder;
		Engine.dataPath = null;
		// No test leaves this machine: the game's web requests go to a closed loopback port unless a test starts a server.
		Engine.proxy = "http://127.0.0.1:9";
		Engine.Reset();
		Localise.currentLanguage = Localise.Language.English;
		UnityEngine.Random.InitState(1);
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(folder, true); } catch (IOException) { }
	}

	/// <summary>The first scene: the Master with its audio source and countdown prefab, as the editor sets them.</summary>
	public Master StartMaster()
	{
		GameObject countdown = Engine.Prefab("Countdown");
		var countdownText = (TextMesh)countdown.AddComponent(typeof(TextMesh));
		var countdownScript = (Countdown)countdown.AddComponent(typeof(Countdown));
		countdownScript.countdown = countdownText;
		countdownScript.sfx = new AudioClip[3];

		var go = new GameObject("Master");
		go.AddComponent(typeof(AudioSource));
		master = (Master)go.AddComponent(typeof(Master));
		master.countdown = countdown;
		master.sfx = new AudioClip[4];
		Step();
		return master;
	}

	/// <summary>The Master, started, with profile 1 chosen in the given mode, ready for a game.</summary>
	public Master StartMaster(Master.PlayMode mode, int profile = 1)
	{
		StartMaster();
		Run(1.1f);
		master.currentPlayMode = mode;
		master.currentProfileIndex = profile - 1;
		master.gameState = master.profiles[profile - 1];
		return master;
	}

	/// <summary>What every game's scene holds: main camera, player, floor and touch controller.</summary>
	public PlayerController GameScene()
	{
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		camera = (Camera)cam.AddComponent(typeof(Camera));
		cam.transform.position = new Vector3(0, 1, -5);

		var player = new GameObject("Player");
		player.SetActive(false);
		var pivot = new GameObject("Camera pivot");
		pivot.transform.parent = player.transform;
		var pad = new GameObject("Move pad");
		var joystick = (Joystick)pad.AddComponent(typeof(Joystick));
		pad.guiTexture.pixelInset = new Rect(20, 20, 100, 100);
		var controller = (PlayerController)player.AddComponent(typeof(PlayerController));
		controller.cameraPivot = pivot.transform;
		controller.moveTouchPad = joystick;
		player.SetActive(true);

		GameObject floor = new GameObject("Floor");
		floor.AddComponent(typeof(MeshRenderer));
		floor.AddComponent(typeof(FloorController));
		new GameObject("Touch controller").AddComponent(typeof(TouchController));
		return controller;
	}

	/// <summary>A finger held on the scene's joystick, (20, 20, 100, 100), above its centre for the given time.</summary>
	public void Push(float seconds)
	{
		Touch(new Vector2(70, 110), TouchPhase.Began);
		for (float t = 0; t < seconds; t += Frame) Touch(new Vector2(70, 110), TouchPhase.Stationary);
	}

	/// <summary>Adds a game's controller to a new object, its public fields set by the caller before Awake.</summary>
	public T Game<T>(Action<T> setFields = null) where T : Game
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		var game = (T)go.AddComponent(typeof(T));
		game.sfx = new AudioClip[8];
		game.colourChangingLights = new Light[0];
		if (setFields != null) setFields(game);
		go.SetActive(true);
		return game;
	}

	/// <summary>An object with the given components, as the editor would place it.</summary>
	public static GameObject Make(string name, params Type[] components)
	{
		var go = new GameObject(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>A visible object: a renderer and the given components.</summary>
	public static GameObject Shape(string name, params Type[] components)
	{
		return Make(name, new[] { typeof(MeshRenderer) }.Concat(components).ToArray());
	}

	/// <summary>A visible object with a box collider, as the editor would place it.</summary>
	public static GameObject Box(string name, Vector3 position, Vector3 size, params Type[] components)
	{
		GameObject go = Make(name, new[] { typeof(BoxCollider), typeof(MeshRenderer) }.Concat(components).ToArray());
		go.transform.position = position;
		((BoxCollider)go.collider).size = size;
		return go;
	}

	public void Step(float seconds = Frame) { Engine.Step(seconds); }
	public void Run(float seconds) { Engine.Run(seconds, Frame); }

	/// <summary>Runs frames until the condition holds; fails after the given time.</summary>
	public void RunUntil(Func<bool> condition, float seconds = 30)
	{
		for (float t = 0; !condition(); t += Frame)
		{
			Assert.True(t < seconds, "condition not met within " + seconds + " s");
			Step();
		}
	}

	/// <summary>Lets the countdown play out (3, 2, 1 through iTween) until the game is told it is complete.</summary>
	public void Countdown() { Run(4.5f); }

	public Vector2 ScreenPoint(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

	/// <summary>One frame with a finger at the point in the given phase.</summary>
	public void Touch(Vector2 screen, TouchPhase phase, int finger = 0, Vector2 delta = default(Vector2))
	{
		Engine.touches = new[] { new UnityEngine.Touch(finger, phase, screen, delta) };
		Step();
	}

	/// <summary>A finger lands on the object and lifts, as TouchController and ObjectTouch see it.</summary>
	public void Tap(GameObject target, int finger = 0)
	{
		Vector2 p = ScreenPoint(target.transform.position);
		Touch(p, TouchPhase.Began, finger);
		Touch(p, TouchPhase.Ended, finger);
	}

	/// <summary>The score Master received at the end of the game.</summary>
	public Score Result()
	{
		RunUntil(() => master.currentScore != null, 60);
		return master.currentScore;
	}
}
