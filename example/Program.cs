/*
 * Builds the game's scene in code and then drives it frame by frame from a script of timed
 * commands. Build wires the canvas texts and images, the manager's sound clips, three players with
 * their child parts, the three spawners and the prefabs, and returns the manager so tests can
 * reach every piece. Play advances Engine.Frame until the clock reaches each line's time and then
 * feeds the command to Input, the menu or Show. Build has to run before Play, because Play's
 * "menu" command uses the MainMenuLoad that Build stores.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the scene "game" as the editor would hold it, then runs 60 frames a
/// second through a timed input file, printing sounds, log lines and, on show, the screen.
/// </summary>
public static class Program
{
	/// <summary>
	/// Set only by Build and read by Play's "menu" command, so that command throws if Build has not
	/// run.
	/// </summary>
	static MainMenuLoad mainMenu;

	static void Main(string[] args)
	{
		Build();
		// args[0] is the path of the input file, and a run with no argument throws before any
		// frame.
		Play(File.ReadAllLines(args[0]));
	}

	public static GameManager Build()
	{
		// A GameObject records the last loaded scene when it is constructed, so adding "game"
		// first puts every object built below into that scene, and unloading "game" then destroys
		// all of them.
		SceneManager.loadedScenes.Add("game");
		var canvas = new GameObject("Canvas");
		var game = new GameObject("GameManager");
		// GetComponent returns the first component of a type, so this is the AudioSource that
		// game.GetComponent<AudioSource>() finds.
		game.AddComponent<AudioSource>();
		var manager = game.AddComponent<GameManager>();
		manager.timer = Child("timer", canvas).AddComponent<Text>();
		manager.title = Child("title", canvas).AddComponent<Image>();
		manager.winText = Child("win", canvas).AddComponent<Text>();
		// Show skips inactive objects and everything under them, so the win text prints only once
		// it is switched on.
		manager.winText.gameObject.SetActive(false);
		// Each clip's name is its enum name, and AudioSource.Play logs "sound " plus that name,
		// which is how the tests count sounds.
		manager.soundWin = Clip(GameManager.Sounds.win);
		manager.soundHealthCollect = Clip(GameManager.Sounds.healthcollect);
		manager.soundPulseCollect = Clip(GameManager.Sounds.pulsecollect);
		manager.soundHitWall = Clip(GameManager.Sounds.hitwall);
		manager.soundDie = Clip(GameManager.Sounds.die);
		manager.soundStart = Clip(GameManager.Sounds.start);
		manager.soundPulseBomb = Clip(GameManager.Sounds.pulsebomb);

		string[] names = { "Foxy", "Hops", "Ping" };
		Color[] colours = { new Color(1, 0.5f, 0), new Color(0.2f, 0.8f, 0.2f), new Color(0.3f, 0.5f, 1) };
		manager.players = new Transform[names.Length];
		manager.playerTimes = new Text[names.Length];
		// The loop index chooses everything per player: the name, the colour, Controls value i and
		// the start x.
		for (int i = 0; i < names.Length; i++)
		{
			manager.playerTimes[i] = Child(names[i] + " time", canvas).AddComponent<Text>();
			manager.playerTimes[i].gameObject.SetActive(false);
			var body = new GameObject(names[i]) { tag = "Player" };
			body.AddComponent<Rigidbody>();
			body.AddComponent<SphereCollider>();
			body.AddComponent<Renderer>().material.color = colours[i];
			var player = body.AddComponent<Player>();
			player.playerControls = (Player.Controls)i;
			player.hitPointsBar = Child(names[i] + " HP", canvas).AddComponent<Image>();
			player.sprite = Child("sprite", body).AddComponent<SpriteRenderer>().transform;
			player.flame = Child("flame", body).transform;
			player.flame.gameObject.SetActive(false);
			// The ring's alpha starts at 0, and Show reads a SpriteRenderer's own color rather
			// than its material.
			var ring = Child("ring", body).AddComponent<SpriteRenderer>();
			ring.color = new Color(1, 1, 1, 0);
			player.ring = ring.transform;
			var shield = Child("shield", body);
			// The shield starts hidden, and its trigger collider starts off, because Touch only
			// tests enabled colliders.
			shield.AddComponent<Renderer>().enabled = false;
			var reach = shield.AddComponent<SphereCollider>();
			reach.isTrigger = true;
			reach.enabled = false;
			player.pulseShield = shield.AddComponent<PulseShield>();
			// The curve runs straight from (0,0) to (1,1), so Evaluate(0.4) gives 0.4.
			player.pulseShield.anim = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
			// The players start at x = -2, 0 and 2 for i = 0, 1 and 2.
			body.transform.position = new Vector3(2 * i - 2, 0, 0);
			manager.players[i] = body.transform;
		}

		manager.path = Spawner("path").AddComponent<path>();
		manager.genhealth = Spawner("genhealth").AddComponent<GenerateHealth>();
		manager.genbomb = Spawner("genbomb").AddComponent<GeneratePulseBomb>();
		// A Road piece is solid, so touching a player sends OnCollisionEnter; Health and PulseBomb
		// are triggers, so they send OnTriggerEnter instead.
		Prefab("Road", false);
		Prefab("Health", true).AddComponent<HealthFound>();
		Prefab("PulseBomb", true).AddComponent<PulseBombFound>();
		mainMenu = new GameObject("MainMenu").AddComponent<MainMenuLoad>();
		return manager;
	}

	/// <summary>
	/// Each line is "seconds command [args]": frames run until then, then the command; a line with
	/// only a time just waits. The run ends a frame after the last line.
	/// </summary>
	public static void Play(params string[] lines)
	{
		foreach (var line in lines)
		{
			// Runs of spaces split cleanly, and a blank line gives no words and is skipped.
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			float at = float.Parse(words[0]);
			// The clock is frame/60, so for "0.11" frames run until the counter reaches 7 (0.1167
			// s). A time already passed runs no frames, and the command applies at once.
			while (Time.realtimeSinceStartup < at)
			{
				Engine.Frame();
			}
			// A line with only a time gives "" here, and any unknown command falls through with no
			// effect.
			switch (words.Length > 1 ? words[1] : "")
			{
			// Presses and releases land between frames, so GetKeyDown sees them during the next
			// frame only, because EndFrame clears them.
			case "press": Input.Press(words[2]); break;
			case "release": Input.Release(words[2]); break;
			case "axis": Input.SetAxis(words[2], float.Parse(words[3])); break;
			case "menu": mainMenu.loadMainMenu(); break;
			case "show": Show(); break;
			}
		}
		// This last frame lets the final command reach Update.
		Engine.Frame();
	}

	/// <summary>Degrees about z, anticlockwise.</summary>
	public static double Tilt(Transform transform) => Math.Atan2(transform.rotation.z, transform.rotation.w) * 360 / Math.PI;

	static void Show()
	{
		Console.WriteLine($"-- {Time.realtimeSinceStartup:0.00} s, scenes: {string.Join(", ", SceneManager.loadedScenes)}");
		// Only roots are listed here, and the recursion prints children. Prefabs are not in
		// Engine.objects, so they never print.
		foreach (var each in Engine.objects.FindAll(o => o.transform.parent == null))
		{
			Show(each.transform, "");
		}
	}

	/// <summary>An active object, what it shows, and its active children under it.</summary>
	static void Show(Transform shown, string indent)
	{
		if (!shown.gameObject.activeSelf)
		{
			return;
		}
		var line = $"{indent}{shown.gameObject.name} ({shown.position.x:0.00}, {shown.position.y:0.00}) tilt {Tilt(shown):0} scale {shown.localScale.x:0.00}";
		var text = shown.GetComponent<Text>();
		var image = shown.GetComponent<Image>();
		var renderer = shown.GetComponent<Renderer>();
		if (text != null)
		{
			line += $" text \"{text.text}\"";
		}
		if (image != null)
		{
			line += $" fill {image.fillAmount:0.00}" + (image.enabled ? "" : " hidden");
		}
		if (renderer != null)
		{
			var colour = renderer is SpriteRenderer sprite ? sprite.color : renderer.material.color;
			line += (renderer.enabled ? " shown" : " hidden") + $" alpha {colour.a:0.00}";
		}
		Console.WriteLine(line);
		// Enumerating a Transform walks a copy of its children list.
		foreach (Transform child in shown)
		{
			Show(child, indent + "  ");
		}
	}

	static AudioClip Clip(GameManager.Sounds sound) => new AudioClip { name = sound.ToString() };

	static GameObject Child(string name, GameObject parent)
	{
		var child = new GameObject(name);
		// Setting the parent keeps the world position, and the canvas sits at the origin, so the
		// child stays at (0,0,0).
		child.transform.parent = parent.transform;
		return child;
	}

	static GameObject Spawner(string name)
	{
		var spawner = new GameObject(name);
		// Every spawner sits at x = 8, and the pieces it makes start from there.
		spawner.transform.position = new Vector3(8, 0, 0);
		return spawner;
	}

	/// <summary>A piece that a generator spawns: tagged "Road", so that removeWave clears it on reset.</summary>
	static GameObject Prefab(string name, bool trigger)
	{
		var piece = new GameObject(name) { tag = "Road" };
		piece.AddComponent<SphereCollider>().isTrigger = trigger;
		// The prefab's step never runs: Resources.Add takes the prefab out of Engine.objects, and
		// Frame starts only behaviours still in that list. Each Instantiate copy starts its own
		// step.
		piece.AddComponent<step>();
		Resources.Add(name, piece);
		return piece;
	}
}
