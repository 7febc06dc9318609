// A stand-in for the Unity engine: camera, materials, GUI and audio. Nothing is drawn or heard:
// GUI keeps what it drew this frame and AudioSource prints the clips it plays.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Camera : Component {

		public bool orthographic;
		public float orthographicSize = 5;

		public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

		// An orthographic camera looking straight down: screen x gives world x, screen y world z.
		public Ray ScreenPointToRay(Vector3 position) {
			float scale = orthographicSize / (Screen.height * 0.5f);
			Vector3 p = transform.position;
			return new Ray(new Vector3(p.x + (position.x - Screen.width * 0.5f) * scale, p.y,
			                           p.z + (position.y - Screen.height * 0.5f) * scale), Vector3.down);
		}
	}

	public class Renderer : Component {

		private Material shared;
		private bool own;

		// As in Unity, reading the material gives this renderer its own copy.
		public Material material {
			get {
				if (!own && shared != null) {
					shared = new Material(shared);
					own = true;
				}
				return shared;
			}
			set {
				shared = value;
				own = false;
			}
		}
	}

	public class Material : Object {

		public Shader shader;

		public Material() { }

		public Material(Material source) {
			name = source.name;
			shader = source.shader;
		}
	}

	public class Shader : Object { }

	public class Font : Object { }

	public class GUISkin : Object {

		public Font font;
	}

	public class Texture : Object {

		public int width;
		public int height;
	}

	public class Texture2D : Texture {

		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}
	}

	public static class GUI {

		public static GUISkin skin;
		public static readonly List<string> drawn = new List<string>();

		public static void Label(Rect position, string text) => drawn.Add("Label " + text + " " + position);

		public static void DrawTexture(Rect position, Texture image) => drawn.Add("Texture " + image + " " + position);

		// GUI y runs from the top of the screen.
		public static bool Button(Rect position, string text) {
			drawn.Add("Button " + text + " " + position);
			float x = Input.mousePosition.x, y = Screen.height - Input.mousePosition.y;
			return Input.GetMouseButtonDown(0) && x >= position.x && x <= position.x + position.width
				&& y >= position.y && y <= position.y + position.height;
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Component {

		public AudioClip clip;

		public void Play() => Debug.Log("Play " + clip);

		public void PlayOneShot(AudioClip clip) => Debug.Log("PlayOneShot " + clip);
	}
}
