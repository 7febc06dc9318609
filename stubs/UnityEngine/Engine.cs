// A stand-in for the Unity engine: the frame loop, scene loading, Resources and PlayerPrefs. The
// host registers its scene builders and prefabs in Engine and runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

	public static class Engine {

		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> doomed = new List<GameObject>();
		internal static readonly List<(MonoBehaviour behaviour, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static string scene;
		internal static string nextScene;

		// Takes the object and its children out of the scene: a prefab, served under the paths.
		public static void Asset(GameObject prefab, params string[] paths) {
			foreach (GameObject o in Tree(prefab))
				objects.Remove(o);
			foreach (string path in paths)
				Resources.assets[path] = prefab;
		}

		public static void Load(string name) {
			objects.Clear();
			invokes.Clear();
			scene = name;
			scenes[name]();
		}

		public static void Frame() {
			List<MonoBehaviour> starting;
			while ((starting = Behaviours().Where(b => !b.started).ToList()).Count > 0)
				foreach (MonoBehaviour b in starting) {
					b.started = true;
					b.Send("Start");
				}
			Physics.Step();
			Send("Update");
			foreach (var due in invokes.Where(i => i.time <= Time.time).ToList()) {
				invokes.Remove(due);
				due.behaviour.Send(due.method);
			}
			Send("LateUpdate");
			GUI.drawn.Clear();
			// OnGUI is sent once per frame here, while Unity calls it at least twice a frame, once
			// for layout and once for repaint, and again for each input event.
			Send("OnGUI");
			foreach (GameObject o in doomed.SelectMany(Tree).ToList())
				objects.Remove(o);
			doomed.ForEach(o => o.transform.parent = null);
			doomed.Clear();
			if (nextScene != null) {
				Load(nextScene);
				nextScene = null;
			}
			Time.time += Time.deltaTime;
			Input.button = -1;
			Input.key = KeyCode.None;
		}

		private static List<MonoBehaviour> Behaviours() => objects.ToList().SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();

		private static void Send(string message) {
			foreach (MonoBehaviour b in Behaviours().Where(b => b.started))
				b.Send(message);
		}

		private static IEnumerable<GameObject> Tree(GameObject o) => new[] { o }.Concat(o.transform.children.SelectMany(c => Tree(c.gameObject)));
	}

	public static class Application {

		public static string loadedLevelName => Engine.scene;

		// Done at the end of the frame.
		public static void LoadLevel(string name) => Engine.nextScene = name;
	}

	public static class Resources {

		internal static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();

		public static Object Load(string path) => assets.GetValueOrDefault(path);
	}

	// Kept as key=value lines in PlayerPrefs.txt in the working directory.
	public static class PlayerPrefs {

		private const string file = "PlayerPrefs.txt";
		private static Dictionary<string, string> prefs;

		private static Dictionary<string, string> Prefs() => prefs ??= File.Exists(file)
			? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
			: new Dictionary<string, string>();

		public static int GetInt(string key) {
			int.TryParse(Prefs().GetValueOrDefault(key), out int value);
			return value;
		}

		public static string GetString(string key) => Prefs().GetValueOrDefault(key, "");

		public static void SetInt(string key, int value) => SetString(key, value.ToString());

		/// <summary>
		/// Every set rewrites PlayerPrefs.txt at once, while Unity keeps changes in memory and
		/// writes them to disk on quit or on PlayerPrefs.Save.
		/// </summary>
		public static void SetString(string key, string value) {
			Prefs()[key] = value;
			Save();
		}

		public static void DeleteAll() {
			Prefs().Clear();
			Save();
		}

		private static void Save() => File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
	}
}
