// A stand-in for the Unity engine: value types, time, input, randomness and the log.
using System;

namespace UnityEngine {

	public record struct Vector3(float x, float y, float z) {

		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 left => new Vector3(-1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 back => new Vector3(0, 0, -1);

		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		/// <summary>
		/// A zero vector gives NaN components here, while Unity's normalized gives the zero vector.
		/// </summary>
		public Vector3 normalized => this * (1 / magnitude);
		public float this[int i] => i == 0 ? x : i == 1 ? y : z;

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;

		public override string ToString() => $"({x}, {y}, {z})";
	}

	// Kept as Euler angles.
	public record struct Quaternion(float x, float y, float z) {

		public static Quaternion Euler(float x, float y, float z) => new Quaternion(x, y, z);
	}

	public record struct Color(float r, float g, float b);

	public record struct Rect(float x, float y, float width, float height);

	public enum KeyCode { None, R }

	public class SpaceAttribute : Attribute {

		public SpaceAttribute(float height) { }
	}

	public static class Time {

		public static float time { get; internal set; }
		/// <summary>
		/// This is fixed at one sixtieth, so one second is 60 frames, while Unity measures the last
		/// frame's real time.
		/// </summary>
		public static float deltaTime => 1f / 60;
	}

	public static class Screen {

		/// <summary>
		/// The screen is fixed at 800 by 600, while Unity reports the window's size.
		/// </summary>
		public static int width => 800;
		public static int height => 600;
	}

	// Set by the host. A mouse-down and a held key last one frame.
	public static class Input {

		public static Vector3 mousePosition;
		public static int button = -1;
		public static KeyCode key;

		public static bool GetMouseButtonDown(int button) => Input.button == button;

		public static bool GetKey(KeyCode key) => Input.key == key;
	}

	// One seeded generator, so runs repeat.
	public static class Random {

		private static readonly System.Random generator = new System.Random(1);

		public static float value => (float)generator.NextDouble();

		public static float Range(float min, float max) => min + value * (max - min);

		public static int Range(int min, int max) => generator.Next(min, max);
	}

	public static class RenderSettings {

		public static float fogStartDistance;
		public static float fogEndDistance;
		public static Color fogColor;
	}

	public static class Debug {

		public static void Log(object message) => Console.WriteLine(message);
	}
}
