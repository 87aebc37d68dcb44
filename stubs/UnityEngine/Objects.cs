// Plain stand-in for the Unity engine (no registry serves it): game objects, their components and
// the transform hierarchy, as the scripts call them, in the engine's older form (component
// shortcuts such as camera, audio and renderer). Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
		/// <summary>
		/// Only null is false here; Unity's also treats a destroyed object as false.
		/// </summary>
		public static implicit operator bool(Object o) => o != null;

		/// <summary>Components of type T on active objects, in scene order.</summary>
		internal static T[] FindAll<T>() where T : Component =>
			GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		public readonly Transform transform;
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}

		internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new()
		{
			// Unity runs Awake inside AddComponent on an active object; here Awake waits for the
			// next Engine.RunFrame, after any fields set just after adding.
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
		public Component[] GetComponentsInChildren(System.Type type) => transform.GetComponentsInChildren(type);
		public Camera camera => GetComponent<Camera>();
		public Renderer renderer => GetComponent<Renderer>();

		public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public new string name => gameObject.name;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public Camera camera => gameObject.camera;
		public Renderer renderer => gameObject.renderer;
		public AudioSource audio => GetComponent<AudioSource>();

		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public Component GetComponent(string type) => gameObject.components.FirstOrDefault(c => c.GetType().Name == type);
		public T GetComponentInChildren<T>() where T : Component => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() where T : Component => GetComponentsInChildren(typeof(T)).Cast<T>().ToArray();

		/// <summary>This object and its active descendants, depth first, each object's components in order.</summary>
		public Component[] GetComponentsInChildren(System.Type type) =>
			transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.components).Where(type.IsInstanceOfType).ToArray();
	}

	public class Transform : Component
	{
		private Transform parentTransform;
		private readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;

		/// <summary>Setting it keeps the world pose, as in the engine.</summary>
		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
		/// <summary>
		/// Direct children by exact name only; Unity's also takes slash-separated paths.
		/// </summary>
		public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		internal IEnumerable<Transform> SelfAndDescendants() => children.SelectMany(c => c.SelfAndDescendants()).Prepend(this);
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public int cullingMask = -1;
		public float nearClipPlane = 0.3f;
		/// <summary>
		/// A fixed 4:3 screen; in Unity the size and aspect come from the display.
		/// </summary>
		internal const float ScreenWidth = 640, ScreenHeight = 480;
		public float aspect => ScreenWidth / ScreenHeight;
		public Vector3 velocity { get; internal set; }
		internal Vector3? lastPosition;

		public static Camera main => allCameras.FirstOrDefault(c => c.tag == "MainCamera");
		public static Camera[] allCameras => FindAll<Camera>().Where(c => c.enabled).ToArray();

		/// <summary>Screen pixels count from the bottom-left corner.</summary>
		public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(new Vector3(position.x / ScreenWidth, position.y / ScreenHeight, 0));

		/// <summary>Viewport coordinates run 0..1 across the screen; the ray leaves the camera through that point.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			float tanHalf = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			var local = new Vector3((position.x * 2 - 1) * tanHalf * aspect, (position.y * 2 - 1) * tanHalf, 1);
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	/// <summary>An axis-aligned box of the given size at its object's position.</summary>
	public class Renderer : Component
	{
		public Vector3 size;
		private Material sharedMaterial;
		/// <summary>
		/// Ignores rotation and scale; Unity's bounds enclose the transformed mesh.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, size);
		public Material material => sharedMaterial ??= new Material();
	}

	public class Material : Object
	{
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string property, float value) => floats[property] = value;
		public float GetFloat(string property) => floats.GetValueOrDefault(property);
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class AudioClip : Object { }

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Stays playing for good; Unity's turns false when a non-looping clip ends.
		/// </summary>
		public void Play() => isPlaying = true;
	}

	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : System.Attribute
	{
		/// <summary>
		/// Ignored here, while Unity's AddComponent also adds the required type.
		/// </summary>
		public RequireComponent(System.Type type) { }
	}

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class SerializeField : System.Attribute { }
}
