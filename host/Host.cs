// Does the Unity host's part: builds the scenes in code, with blank placeholders for the art, and
// turns typed commands into input, one frame a command.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host {

	public static void Main(string[] args) {
		Register();
		Engine.Load(args.Length > 0 ? args[0] : "Main");
		// Steps the loaded scene once before any command is read, so the first command acts on a
		// scene that has already run a frame.
		Engine.Frame();
		for (string line; (line = Console.ReadLine()) != null; )
			Run(line);
	}

	public static void Register() {
		Engine.scenes["Main"] = () => Floor(false);
		Engine.scenes["Story"] = () => Floor(true);
		Engine.scenes["ConnectFour"] = () => {
			GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			camera.AddComponent<ConnectFour.CameraSize>();
			new GameObject("GameController").AddComponent<ConnectFour.GameController>();
		};
	}

	// move, click and rclick X Y (screen pixels from the bottom left), key R, wait SECONDS, show.
	public static void Run(string line) {
		// Empty entries are dropped, so repeated spaces between words are ignored and a blank or
		// all-space line does nothing.
		string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (word.Length == 0)
			return;
		// wait runs frames at 60 per second: "wait 0.5" runs 30 frames.
		if (word[0] == "show")
			Show();
		else if (word[0] == "wait")
			for (int i = 0; i < float.Parse(word[1]) * 60; i++)
				Engine.Frame();
		else if (word[0] == "key") {
			// The word must be a KeyCode member name such as R, or Enum.Parse throws.
			Input.key = Enum.Parse<KeyCode>(word[1]);
			Engine.Frame();
		} else {
			// Any other first word is read as a pointer command and needs X and Y. The button is 0
			// for click, 1 for rclick and -1 for move, or for any other word.
			Input.mousePosition = new Vector3(float.Parse(word[1]), float.Parse(word[2]), 0);
			Input.button = word[0] == "click" ? 0 : word[0] == "rclick" ? 1 : -1;
			Engine.Frame();
		}
	}

	static void Show() {
		// Prints the GUI log, then every renderer, the fog settings and every camera. GUI.drawn is
		// not cleared here.
		GUI.drawn.ForEach(Console.WriteLine);
		// Reading r.material goes through Renderer's getter, which replaces a shared material with
		// this renderer's own copy on the first read.
		foreach (Renderer r in Engine.objects.Select(o => o.GetComponent<Renderer>()).Where(r => r != null))
			Console.WriteLine($"{r.name} layer {r.gameObject.layer} material {r.material} shader {r.material?.shader} position {r.transform.position} scale {r.transform.localScale}");
		Console.WriteLine($"fog {RenderSettings.fogStartDistance} to {RenderSettings.fogEndDistance} {RenderSettings.fogColor}");
		foreach (Camera c in Engine.objects.Select(o => o.GetComponent<Camera>()).Where(c => c != null))
			Console.WriteLine($"{c.name} size {c.orthographicSize}");
	}

	// Scene Main, or Story with storyMode on. Chambers span x 3, 6, 9 and 12, the goal x 0.
	static void Floor(bool storyMode) {
		GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.transform.position = new Vector3(6, 10, 0);
		camera.transform.rotation = Quaternion.Euler(90, 0, 0);
		Camera view = camera.AddComponent<Camera>();
		view.orthographic = true;
		// The camera is centred on x 6 and looks straight down with a half-height of 6 world
		// units, so screen clicks map onto the chamber row.
		view.orthographicSize = 6;

		GameObject g = new GameObject("Game");
		for (int i = 0; i < 3; i++)
			g.AddComponent<AudioSource>();
		Sound sound = g.AddComponent<Sound>();
		Game game = g.AddComponent<Game>();
		g.AddComponent<LevelNum>();
		game.storyMode = storyMode;
		// Texture2D is not among the types Fill creates, so metahotelTex must be set here or it
		// stays null.
		game.metahotelTex = new Texture2D(256, 64) { name = "metahotelTex" };
		Fill(sound);
		// Game's public fields must be filled before person's renderer reads game.personNormal
		// below, or that renderer would get null.
		Fill(game);

		GameObject person = new GameObject("Person") { tag = "Person" };
		person.AddComponent<Person>();
		person.AddComponent<Rigidbody>();
		person.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
		person.AddComponent<Renderer>().material = game.personNormal;
		GameObject trigger = new GameObject("Trigger") { layer = 11 };
		trigger.transform.parent = person.transform;
		trigger.AddComponent<BoxCollider>().size = Vector3.one * 1.5f;
		Engine.Asset(person);
		game.personPrefab = person;

		GameObject level = new GameObject("chambers");
		// Layers 8, 9 and 10 are the chamber types. Goal and the P markers sit on layer 0.
		Child(level, "Goal", 0, 0);
		Child(level, "S3", 3, 9);
		Child(level, "S6", 6, 8);
		Child(level, "P", 6, 0);
		Child(level, "S9", 9, 9);
		Child(level, "S12", 12, 10);
		Child(level, "P", 12, 0);
		// The level is registered under the 60 names Level/chambers_0 to Level/chambers_59.
		Engine.Asset(level, Enumerable.Range(0, 60).Select(i => "Level/chambers_" + i).ToArray());
	}

	// Tiles are 3 wide at z 4.5, so Game's 10-deep boxes centre on z 0; P markers stand at z 0.
	static void Child(GameObject level, string name, float x, int layer) {
		GameObject child = new GameObject(name) { layer = layer };
		child.transform.parent = level.transform;
		// Names starting with P become bare markers. Every other child, Goal included, becomes a
		// scaled tile with a Renderer.
		if (name[0] == 'P')
			child.transform.position = new Vector3(x, 0, 0);
		else {
			child.transform.position = new Vector3(x, 0, 4.5f);
			child.transform.localScale = new Vector3(3, 1, 1);
			child.AddComponent<Renderer>();
		}
	}

	// Named blank materials, shaders, clips, font and skin for the public fields left empty.
	static void Fill(Component component) {
		// GetFields returns only public instance fields. Fields that already hold a value are left
		// alone.
		foreach (FieldInfo field in component.GetType().GetFields().Where(f => f.GetValue(component) == null))
			if (field.FieldType == typeof(AudioClip[]))
				field.SetValue(component, Enumerable.Range(1, 3).Select(i => new AudioClip { name = field.Name + i }).ToArray());
			else if (new[] { typeof(Material), typeof(Shader), typeof(AudioClip), typeof(Font), typeof(GUISkin) }.Contains(field.FieldType)) {
				// Each of the listed types has a parameterless constructor, which Activator needs.
				UnityEngine.Object blank = (UnityEngine.Object)Activator.CreateInstance(field.FieldType);
				blank.name = field.Name;
				field.SetValue(component, blank);
			}
	}
}
