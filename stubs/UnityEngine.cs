// A plain stand-in for the Unity engine (its 4.x API), so that the scripts in src/ can build and run
// here: it is not the engine. It keeps the members the scripts call, what the engine's part needs
// to build objects and feed input, and, in Engine, the engine's calls to the scripts. Its only
// physics is AddForce changing velocity over a step: no gravity, drag or collisions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3 (); } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }
		// A zero vector stays zero.
		public Vector3 normalized { get { return magnitude > 1e-5f ? this * (1 / magnitude) : zero; } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return a + -b; }
		public static Vector3 operator - (Vector3 a) { return a * -1; }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }

		public override string ToString ()
		{
			return string.Format (CultureInfo.InvariantCulture, "({0:F3}, {1:F3}, {2:F3})", x, y, z);
		}
	}

	public enum KeyCode { A, D, F, S, W }
	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }
	public enum RenderingPath { VertexLit, Forward }

	public static class Time
	{
		public static float deltaTime;
	}

	public static class Application
	{
		public static RuntimePlatform platform;
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode> ();
		static HashSet<KeyCode> before = held;
		public static Vector3 acceleration;

		public static bool GetKey (KeyCode key) { return held.Contains (key); }
		public static bool GetKeyDown (KeyCode key) { return held.Contains (key) && !before.Contains (key); }

		// The keys held in the coming frame.
		public static void SetKeys (IEnumerable<KeyCode> keys)
		{
			before = held;
			held = new HashSet<KeyCode> (keys);
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> store = new Dictionary<string, string> ();

		public static bool HasKey (string key) { return store.ContainsKey (key); }
		public static string GetString (string key) { return HasKey (key) ? store [key] : ""; }
		public static void SetString (string key, string value) { store [key] = value; }
		public static void DeleteAll () { store.Clear (); }

		public static float GetFloat (string key)
		{
			float value;
			float.TryParse (GetString (key), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			return value;
		}

		public static int GetInt (string key)
		{
			int value;
			int.TryParse (GetString (key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
			return value;
		}
	}

	public class GameObject
	{
		readonly List<Component> components = new List<Component> ();
		public string name;
		public bool active = true;

		public GameObject (string name)
		{
			this.name = name;
			AddComponent<Transform> ();
			Engine.objects.Add (this);
		}

		public Transform transform { get { return GetComponents<Transform> () [0]; } }
		public Rigidbody rigidbody { get { return GetComponents<Rigidbody> ().FirstOrDefault (); } }
		public Renderer renderer { get { return GetComponents<Renderer> ().FirstOrDefault (); } }

		public T AddComponent<T> () where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add (component);
			return component;
		}

		// In the order they were added.
		public T[] GetComponents<T> () { return components.OfType<T> ().ToArray (); }

		public static GameObject Find (string name) { return Engine.objects.Find (o => o.name == name); }

		public void SendMessage (string methodName, object value = null)
		{
			foreach (MonoBehaviour script in GetComponents<MonoBehaviour> ()) {
				script.Call (methodName, value);
			}
		}
	}

	public class Component
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Renderer renderer { get { return gameObject.renderer; } }

		public T[] GetComponents<T> () { return gameObject.GetComponents<T> (); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		// As the engine does: a method of that name, private ones included, if the script has it.
		internal void Call (string methodName, object value = null)
		{
			MethodInfo method = GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null) {
				method.Invoke (this, method.GetParameters ().Length == 0 ? null : new [] { value });
			}
		}
	}

	// Faces the world axes: forward is +z and right is +x.
	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public Vector3 right { get { return new Vector3 (1, 0, 0); } }

		public Vector3 TransformDirection (Vector3 direction) { return direction; }

		public void Translate (float x, float y, float z, Transform relativeTo)
		{
			position = position + relativeTo.TransformDirection (new Vector3 (x, y, z));
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		public float drag;
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
		Vector3 force;

		public void AddForce (Vector3 force)
		{
			if (!isKinematic) {
				this.force = this.force + force;
			}
		}

		// The forces of one physics step change the velocity at its end.
		internal void Simulate ()
		{
			velocity = velocity + force * (Time.deltaTime / mass);
			force = Vector3.zero;
		}
	}

	public class Camera : Behaviour
	{
		public float farClipPlane = 1000;
		public RenderingPath renderingPath;
	}

	public class AudioSource : Behaviour
	{
		public bool mute;
		public float volume = 1;
		public float pitch = 1;
		public bool isPlaying { get; private set; }
		public float delay { get; private set; }

		public void Play () { isPlaying = true; }

		public void PlayDelayed (float delay)
		{
			this.delay = delay;
			Play ();
		}
	}

	public class Material { }
	public class Renderer : Component { public Material material; }
	public class Collider : Component { }
	public class Collision { }

	// The engine's part: the scene's objects and the calls to their scripts.
	public static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject> ();

		public static void Start () { Call ("Start"); }

		// One physics step, with the collisions and triggers it delivers, then one frame.
		public static void Step (Action physics)
		{
			Call ("FixedUpdate");
			foreach (GameObject o in objects) {
				if (o.rigidbody != null) {
					o.rigidbody.Simulate ();
				}
			}
			physics ();
			Call ("Update");
		}

		static void Call (string methodName)
		{
			foreach (MonoBehaviour script in objects.ToArray ().SelectMany (o => o.GetComponents<MonoBehaviour> ())) {
				if (script.enabled) {
					script.Call (methodName);
				}
			}
		}
	}
}
