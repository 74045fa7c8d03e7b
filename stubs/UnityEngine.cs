// Stand-in for the Unity engine, not the engine: only the members the game's scripts call, in
// plain form, and the Engine class through which the host keeps the scene, runs its frames and
// gives the player's input. Nothing is drawn or heard; sounds, logs and opened addresses print.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host's side: the scene's objects, the frame loop and the input of the next frame.</summary>
	public static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static bool tap, escape, quit;
		public static Action<string> Print = Console.WriteLine;
		internal static readonly HashSet<GameObject> dead = new HashSet<GameObject>();
		static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame, float time)> routines = new();
		static HashSet<(Collider, Collider)> touching = new();

		public static void Clear()
		{
			objects.Clear(); dead.Clear(); routines.Clear(); touching.Clear();
			Time.time = 0; Time.frameCount = 0; Application.targetFrameRate = -1;
			tap = escape = quit = false;
		}

		/// <summary>Takes an object and its children out of the scene: a template, as a prefab is.</summary>
		public static void Unlist(GameObject g)
		{
			objects.Remove(g);
			g.children.ForEach(Unlist);
		}

		public static void Step()
		{
			var all = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
			foreach (var b in all.Where(b => b.gameObject.active && !b.awoken)) { b.awoken = true; Call(b, "Awake"); }
			// deltaTime is a fixed 0.02 s, or 1 / targetFrameRate when one is set, unlike Unity,
			// which measures the real time of each frame.
			Time.deltaTime = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 0.02f;
			foreach (var b in all.Where(b => Runs(b) && !b.started)) { b.started = true; Call(b, "Start"); }
			foreach (var b in all.Where(Runs)) Call(b, "Update");
			foreach (var r in routines.Where(r => r.frame < Time.frameCount && r.time <= Time.time).ToList())
			{
				routines.Remove(r);
				if (objects.Contains(r.owner.gameObject) && r.owner.gameObject.active) Resume(r.owner, r.routine);
			}
			foreach (var b in all.Where(Runs)) Call(b, "LateUpdate");
			foreach (var c in objects.Where(o => o.active).SelectMany(o => o.components).ToList()) c.Tick();
			Triggers();
			foreach (var g in dead) Unlist(g);
			dead.Clear();
			tap = escape = false;
			Time.time += Time.deltaTime;
			Time.frameCount++;
		}

		static bool Runs(MonoBehaviour b) => b.gameObject.active && b.enabled;

		/// <summary>Begins a new overlap of two enabled colliders: each object gets OnTriggerEnter.</summary>
		static void Triggers()
		{
			var cs = objects.Where(o => o.active).SelectMany(o => o.components).OfType<Collider>().Where(c => c.enabled).ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < cs.Count; i++)
				for (int j = i + 1; j < cs.Count; j++)
				{
					Vector3 a = cs[i].transform.position, b = cs[j].transform.position;
					float dx = a.x - b.x, dy = a.y - b.y, r = cs[i].radius + cs[j].radius;
					if (dx * dx + dy * dy > r * r) continue;
					if (!touching.Contains((cs[i], cs[j])))
					{
						// Only OnTriggerEnter is sent, when an overlap begins; Unity also sends
						// OnTriggerStay and OnTriggerExit, which this stub never calls.
						cs[i].gameObject.SendMessage("OnTriggerEnter", cs[j]);
						cs[j].gameObject.SendMessage("OnTriggerEnter", cs[i]);
					}
					now.Add((cs[i], cs[j]));
				}
			touching = now;
		}

		/// <summary>Calls a method, public or not, by name; an exception is logged, as the engine does.</summary>
		internal static object Call(object target, string method, object arg = null)
		{
			var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				return m?.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException);
				return null;
			}
		}

		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			try
			{
				if (!routine.MoveNext()) return;
			}
			catch (Exception e)
			{
				Debug.Log(e);
				return;
			}
			var wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
			routines.Add((owner, routine, Time.frameCount, Time.time + wait));
		}
	}

	public class Object
	{
		public string name;

		/// <summary>
		/// Only a GameObject can be copied here; a component throws an invalid cast, where Unity
		/// copies its whole object and returns the matching component.
		/// </summary>
		public static Object Instantiate(Object original) => ((GameObject)original).Copy(null);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var g = (GameObject)Instantiate(original);
			g.transform.position = position;
			g.transform.rotation = rotation;
			return g;
		}

		/// <summary>The object leaves the scene at the end of the frame.</summary>
		public static void Destroy(Object obj) => Engine.dead.Add((GameObject)obj);
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly List<GameObject> children = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public GameObject gameObject => this;
		public Transform transform => (Transform)components[0];
		public Renderer renderer => GetComponent<Renderer>();
		public Animation animation => GetComponent<Animation>();
		public Camera camera => GetComponent<Camera>();
		public Collider collider => GetComponent<Collider>();
		public bool activeSelf => active;
		/// <summary>
		/// Only the flag changes: no OnEnable or OnDisable is called, and children still run while
		/// their parent is inactive, unlike Unity.
		/// </summary>
		public void SetActive(bool value) => active = value;
		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			// Awake waits for the next Step here; Unity calls Awake at once on a component added
			// to an active object.
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		/// <summary>Calls the named method on every component of this object.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			// A method that no component has is skipped silently; Unity by default logs an error
			// when a message finds no receiver.
			foreach (var c in components.ToList()) Engine.Call(c, methodName, value);
		}

		/// <summary>Copies this object, its components and its children; the copies' references to
		/// any of those point at their copies.</summary>
		internal GameObject Copy(Dictionary<object, object> map)
		{
			var g = new GameObject(map == null ? name + "(Clone)" : name) { tag = tag, active = active };
			var top = map == null;
			map ??= new Dictionary<object, object>();
			map[this] = g;
			g.components.Clear();
			foreach (var c in components)
			{
				var k = c.Clone();
				k.gameObject = g;
				g.components.Add(k);
				map[c] = k;
			}
			foreach (var child in children) g.children.Add(child.Copy(map));
			if (top)
				foreach (var k in map.Values.OfType<Component>())
					for (var t = k.GetType(); t != typeof(object); t = t.BaseType)
						foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (f.GetValue(k) is object v && !(v is ValueType) && map.TryGetValue(v, out var to)) f.SetValue(k, to);
			return g;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public Renderer renderer => gameObject.renderer;
		public Animation animation => gameObject.animation;
		public Camera camera => gameObject.camera;
		public Collider collider => gameObject.collider;
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		internal virtual Component Clone() => (Component)MemberwiseClone();
		internal virtual void Tick() { }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		/// <summary>Runs the named method to its first yield; the frame loop resumes it.</summary>
		public void StartCoroutine(string methodName) => Engine.Resume(this, (IEnumerator)Engine.Call(this, methodName));
	}

	public class WaitForSeconds
	{
		public readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation;
	}

	public class Texture : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public void SetTexture(string propertyName, Texture texture) => mainTexture = texture;
		public void SetTextureOffset(string propertyName, Vector2 offset) => mainTextureOffset = offset;
		internal Material Copy() => (Material)MemberwiseClone();
	}

	public class Renderer : Component
	{
		public Material[] materials = { new Material() };
		public Material material => materials[0];

		internal override Component Clone()
		{
			var r = (Renderer)base.Clone();
			r.materials = Array.ConvertAll(materials, m => m.Copy());
			return r;
		}
	}

	public class AnimationState
	{
		public string name;
		public float length, speed = 1, time;
		public bool loop, playing;
		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
	}

	/// <summary>Clips by name with a length; one that does not loop stops when its length has passed at its speed.</summary>
	public class Animation : Behaviour
	{
		List<AnimationState> clips = new List<AnimationState>();

		public AnimationState this[string name] => clips.Find(s => s.name == name);
		public bool isPlaying => clips.Exists(s => s.playing);
		public bool IsPlaying(string name) => this[name]?.playing == true;
		public void AddClip(string name, float length, bool loop = false) => clips.Add(new AnimationState { name = name, length = length, loop = loop });

		/// <summary>Plays the first clip.</summary>
		public void Play() => Play(clips[0].name);

		/// <summary>Stops the other clips; a clip that is already playing goes on without rewinding.</summary>
		public void Play(string name)
		{
			foreach (var s in clips)
			{
				if (s.name != name) s.playing = false;
				else if (!s.playing) { s.playing = true; s.time = 0; }
			}
		}

		/// <summary>
		/// fadeLength is ignored and the clip switches at once, where Unity blends the clips over
		/// that time.
		/// </summary>
		public void CrossFade(string name, float fadeLength) => Play(name);

		internal override Component Clone()
		{
			var a = (Animation)base.Clone();
			a.clips = clips.ConvertAll(s => s.Copy());
			return a;
		}

		internal override void Tick()
		{
			foreach (var s in clips.Where(s => s.playing && !s.loop))
				if ((s.time += Time.deltaTime * s.speed) >= s.length) s.playing = false;
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float time = -1;
		public bool isPlaying => time >= 0 && time < clip.length;

		public void Play()
		{
			time = 0;
			Engine.Print("sound " + clip.name);
		}

		internal override void Tick()
		{
			if (time >= 0) time += Time.deltaTime;
		}
	}

	public class ParticleSystem : Component
	{
		public float emissionRate;
		public bool isPlaying;
		public void Play() => isPlaying = true;
	}

	/// <summary>A circle of the given radius in the x-y plane.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public float radius = 0.5f;
	}

	/// <summary>An orthographic camera.</summary>
	public class Camera : Behaviour
	{
		public Rect rect = new Rect { width = 1, height = 1 };
		public float orthographicSize = 5;

		public static Camera main => Engine.objects.Find(o => o.tag == "MainCamera" && o.active)?.camera;

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float unit = rect.height * Screen.height / 2 / orthographicSize;
			var c = transform.position;
			return new Vector3((rect.x + rect.width / 2) * Screen.width + (position.x - c.x) * unit,
				(rect.y + rect.height / 2) * Screen.height + (position.y - c.y) * unit, position.z - c.z);
		}
	}

	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public class ExecuteInEditMode : Attribute { }

	public static class Time
	{
		public static float time, deltaTime;
		public static int frameCount;
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		/// <summary>
		/// Only button 0 is seen; other buttons always give false, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && Engine.tap;
		public static bool GetKey(KeyCode key) => key == KeyCode.Escape && Engine.escape;
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		/// <summary>
		/// The folder comes from the GAME_DATA variable or .data under the working directory, not a
		/// per-platform folder as in Unity.
		/// </summary>
		public static string persistentDataPath => Environment.GetEnvironmentVariable("GAME_DATA") ?? ".data";
		public static void OpenURL(string url) => Engine.Print("open " + url);
		public static void Quit() => Engine.quit = true;
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Print(message?.ToString());
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed size; Unity reports the real screen or window size.
		/// </summary>
		public static int width = 960, height = 640;
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		/// <summary>The top is left out; an empty range gives the bottom.</summary>
		public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);

		/// <summary>Both ends can come.</summary>
		public static float Range(float min, float max) => min + random.Next(0x1000001) / (float)0x1000000 * (max - min);
	}

	public static class Mathf
	{
		public static float Sin(float f) => MathF.Sin(f);
		public static int FloorToInt(float f) => (int)MathF.Floor(f);
		public static float Abs(float f) => MathF.Abs(f);
		public static float Max(float a, float b) => MathF.Max(a, b);
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public override string ToString() => $"({x:0.00}, {y:0.00})";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			var d = target - current;
			return d.magnitude <= maxDistanceDelta ? target : current + d * (maxDistanceDelta / d.magnitude);
		}

		/// <summary>Turns the direction on the arc between the two and moves the length on the line.</summary>
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			t = Math.Clamp(t, 0, 1);
			float ma = a.magnitude, mb = b.magnitude;
			float angle = ma * mb == 0 ? 0 : MathF.Acos(Math.Clamp((a.x * b.x + a.y * b.y + a.z * b.z) / (ma * mb), -1, 1));
			if (MathF.Sin(angle) < 1e-5f) return a + (b - a) * t;
			float s = MathF.Sin(angle), m = ma + (mb - ma) * t;
			return (a * (MathF.Sin((1 - t) * angle) / (s * ma)) + b * (MathF.Sin(t * angle) / (s * mb))) * m;
		}

		public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
	}

	public struct Quaternion { }

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1, 1);
	}

	public struct Rect
	{
		public float x, y, width, height;
		public static bool operator ==(Rect a, Rect b) => a.Equals(b);
		public static bool operator !=(Rect a, Rect b) => !a.Equals(b);
		public override string ToString() => $"(x:{x:0.000}, y:{y:0.000}, width:{width:0.000}, height:{height:0.000})";
	}
}
