// Plain stand-in for the Unity engine (no registry serves it): the player loop, time, input as the
// host feeds it, ray casts against renderer boxes, and the few static services the scripts call.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host's side of the engine: runs frames and clears the scene.</summary>
	public static class Engine
	{
		/// <summary>
		/// One frame as the engine runs it: Awake for each behaviour not yet awoken, Start for each
		/// enabled one not yet started, Update for each enabled one; then the frame's input edges and
		/// scroll are reset and each camera's velocity is taken from its move over the frame.
		/// </summary>
		public static void RunFrame()
		{
			Time.frameCount++;
			Camera[] cameras = Object.FindAll<Camera>();
			foreach (Camera c in cameras)
				c.lastPosition ??= c.transform.position;
			foreach (MonoBehaviour b in Object.FindAll<MonoBehaviour>().Where(b => !b.awoken))
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			foreach (MonoBehaviour b in Object.FindAll<MonoBehaviour>().Where(b => b.enabled && !b.started))
			{
				b.started = true;
				Call(b, "Start");
			}
			foreach (MonoBehaviour b in Object.FindAll<MonoBehaviour>().Where(b => b.enabled))
				Call(b, "Update");
			Input.EndFrame();
			foreach (Camera c in cameras)
			{
				c.velocity = (c.transform.position - c.lastPosition.Value) / Time.deltaTime;
				c.lastPosition = c.transform.position;
			}
		}

		/// <summary>Empties the scene and sets time, input and platform back to their start.</summary>
		public static void Reset()
		{
			GameObject.all.Clear();
			Time.frameCount = -1;
			Input.Reset();
			Application.platform = RuntimePlatform.LinuxPlayer;
		}

		private static void Call(MonoBehaviour b, string method) =>
			b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, System.Type.EmptyTypes)?.Invoke(b, null);
	}

	public static class Time
	{
		internal static int frameCount = -1;
		public static float time => frameCount * deltaTime;
		public static float deltaTime => 0.02f;
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

	public static class Application
	{
		public static RuntimePlatform platform { get; set; }
	}

	public static class Debug
	{
		/// <summary>Draws nothing: there is no renderer.</summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

	public static class Resources
	{
		public static Object[] FindObjectsOfTypeAll(System.Type type) =>
			GameObject.all.SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, -1);

		/// <summary>The nearest active object on a layer in layerMask whose renderer box the ray meets within maxDistance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			float nearest = maxDistance;
			foreach (Renderer r in Object.FindAll<Renderer>().Where(r => (layerMask & (1 << r.gameObject.layer)) != 0))
			{
				float? d = Entry(ray, r.bounds);
				if (d <= nearest)
				{
					nearest = d.Value;
					hitInfo = new RaycastHit { transform = r.transform, distance = d.Value, point = ray.origin + ray.direction * d.Value };
				}
			}
			return hitInfo.transform != null;
		}

		/// <summary>Slab test: the distance along the ray to where it enters the box, or null if it misses.</summary>
		private static float? Entry(Ray ray, Bounds box)
		{
			float near = 0, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], lo = box.min[i], hi = box.max[i];
				if (System.MathF.Abs(d) < 1e-8f)
				{
					if (o < lo || o > hi)
						return null;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				near = System.MathF.Max(near, System.MathF.Min(t1, t2));
				far = System.MathF.Min(far, System.MathF.Max(t1, t2));
			}
			return near <= far ? near : null;
		}
	}

	public enum TouchPhase { Moved }

	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	/// <summary>Left mouse button (also "Fire1"), pointer, scroll wheel and touches, as the host sets them for a frame.</summary>
	public static class Input
	{
		private static bool held, heldBefore;
		private static float scroll;
		private static Touch[] touches = new Touch[0];
		private static readonly List<Vector2> lastTouches = new List<Vector2>();
		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && held && !heldBefore;
		public static bool GetButtonDown(string name) => name == "Fire1" && GetMouseButtonDown(0);
		public static bool GetButtonUp(string name) => name == "Fire1" && !held && heldBefore;
		public static float GetAxis(string name) => name == "Mouse ScrollWheel" ? scroll : 0;
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];

		/// <summary>The host's input for the coming frame.</summary>
		public static void SetMouse(Vector3 position, bool buttonHeld)
		{
			mousePosition = position;
			held = buttonHeld;
		}

		public static void SetScroll(float delta) => scroll = delta;

		/// <summary>Fingers moved to these points this frame, each delta taken from where that finger was last.</summary>
		public static void SetTouches(params Vector2[] positions)
		{
			touches = positions.Select((p, i) => new Touch
			{
				position = p,
				deltaPosition = i < lastTouches.Count ? p - lastTouches[i] : new Vector2(0, 0),
				phase = TouchPhase.Moved
			}).ToArray();
			lastTouches.Clear();
			lastTouches.AddRange(positions);
		}

		internal static void EndFrame()
		{
			heldBefore = held;
			scroll = 0;
			touches = new Touch[0];
		}

		internal static void Reset()
		{
			held = heldBefore = false;
			mousePosition = Vector3.zero;
			scroll = 0;
			touches = new Touch[0];
			lastTouches.Clear();
		}
	}
}
