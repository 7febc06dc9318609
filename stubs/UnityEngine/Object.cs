// A stand-in for the Unity engine: objects, components, the hierarchy and the messages that
// scripts receive by name. Plain code, no rendering.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {

		public virtual string name { get; set; }

		public override string ToString() => name;

		/// <summary>
		/// Only a GameObject can be copied here, and any other Object throws InvalidCastException,
		/// while Unity's Instantiate also copies components and other assets.
		/// </summary>
		public static Object Instantiate(Object original) => ((GameObject)original).Clone(null);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject clone = ((GameObject)original).Clone(null);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		// The object leaves the scene at the end of the frame.
		public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);
	}

	public class GameObject : Object {

		public int layer;
		public string tag = "Untagged";
		public readonly Transform transform;
		private readonly List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

		private Component Add(Component component) {
			component.gameObject = this;
			components.Add(component);
			(component as MonoBehaviour)?.Send("Awake");
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);

		// Copies the object, its components and its children into the scene.
		internal GameObject Clone(Transform parent) {
			GameObject clone = new GameObject(parent == null ? name + "(Clone)" : name) { layer = layer, tag = tag };
			clone.transform.parent = parent;
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localScale = transform.localScale;
			clone.transform.rotation = transform.rotation;
			foreach (Component component in components)
				clone.Add(component.Copy());
			foreach (Transform child in transform.children)
				child.gameObject.Clone(clone.transform);
			return clone;
		}
	}

	public class Component : Object {

		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public bool CompareTag(string tag) => gameObject.tag == tag;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		public T[] GetComponents<T>() => gameObject.GetComponents<T>();

		internal Component Copy() => (Component)MemberwiseClone();
	}

	// Rotation is kept, not applied; a position follows the parent's position.
	public class Transform : Component {

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation;
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		public Transform parent {
			get => parentTransform;
			// The local position is kept, so the world position shifts with the new parent, while
			// Unity's parent setter keeps the world position instead.
			set {
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position {
			// The parent's scale is not applied either, while Unity applies both scale and
			// rotation of the parent.
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}

		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];
	}

	public class MonoBehaviour : Component {

		internal bool started;

		public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

		public static void print(object message) => Debug.Log(message);

		internal void Send(string message, params object[] args) {
			GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}
}
