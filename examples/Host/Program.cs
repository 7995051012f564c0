// The shortest host: does what the engine does when it loads the game's first scene - a
// GameObject holding an AudioSource and the Master, its countdown prefab set as in the editor -
// then runs the player loop until the Master asks for the main menu ("Play").
// PlayerPrefs are kept in the folder given as the first argument (default: ./player-data).
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		Engine.dataFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "player-data");
		Engine.Reset();
		string asked = null;
		Engine.loader = level => asked = level;

		GameObject countdown = Engine.Prefab("Countdown");
		var countdownScript = (Countdown)countdown.AddComponent(typeof(Countdown));
		countdownScript.countdown = (TextMesh)countdown.AddComponent(typeof(TextMesh));
		countdownScript.sfx = new AudioClip[3];

		var scene = new GameObject("Master");
		scene.AddComponent(typeof(AudioSource));
		var master = (Master)scene.AddComponent(typeof(Master));
		master.countdown = countdown;
		master.sfx = new AudioClip[4];

		for (int frame = 0; asked == null && frame < 600; frame++) Engine.Step(1f / 30);

		Console.WriteLine("PlayerPrefs in " + Engine.dataFolder);
		foreach (GameState profile in master.profiles)
			Console.WriteLine("Profile " + profile.profileNumber + ": " + profile.ToString().TrimEnd());
		Console.WriteLine("Game statistics loaded: " + master.gameStats.stats.Count);
		Console.WriteLine("Sound: " + (master.soundOn ? "on" : "off"));
		Console.Write("Active games:");
		foreach (GameInfo.GameId id in GameInfo.GetGamesInAlphaOrder())
			if (GameInfo.GetIsActive(id)) Console.Write(" " + GameInfo.GetNameString(id));
		Console.WriteLine();
		Console.WriteLine("Level asked for: " + asked);
		return asked == "Play" ? 0 : 1;
	}
}
