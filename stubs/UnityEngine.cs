// Stand-in for the Unity engine, which can't run here: the members that the menus and the game's
// own classes call, and the player loop (Awake, Start, Update, coroutines, keys and pointer) that
// a host drives one frame at a time. Positions ignore rotation and scale; audio, particles, the
// web browser, Game Center and the log print what they are given into PlayerLoop.Log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return a + (b - a) * t;
		}

		public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }
		public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }

		public override string ToString()
		{
			return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}
	}

	public static class Mathf
	{
		public static float Clamp01(float value) { return value < 0 ? 0 : (value > 1 ? 1 : value); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Max(params int[] values) { return values.Max(); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public enum KeyCode
	{
		LeftArrow,
		RightArrow,
		Escape
	}

	/// <summary>
	/// Keys and the pointer as the host set them for the current frame.
	/// </summary>
	public static class Input
	{
		internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
		internal static bool PointerDown;
		internal static bool PointerUp;

		public static Vector3 mousePosition { get; internal set; }

		public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return PointerDown; }
		public static bool GetMouseButtonUp(int button) { return PointerUp; }
	}

	public static class Debug
	{
		public static void Log(object message) { PlayerLoop.Log.Add(message.ToString()); }
		public static void LogWarning(object message) { Log("warning: " + message); }
		public static void LogError(object message) { Log("error: " + message); }
	}

	/// <summary>
	/// Ints kept in a plain text file of key=value lines: PLAYERPREFS_FILE, else
	/// MenuHost/PlayerPrefs.txt in the user's application data folder (~/.config on Linux).
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, int> s_Values;

		static string FilePath
		{
			get
			{
				return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
					?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MenuHost", "PlayerPrefs.txt");
			}
		}

		static Dictionary<string, int> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, int>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] pair = line.Split('=');
							if (pair.Length == 2)
								s_Values[pair[0].Trim()] = int.Parse(pair[1]);
						}
					}
				}
				return s_Values;
			}
		}

		public static int GetInt(string key)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : 0;
		}

		public static void SetInt(string key, int value) { Values[key] = value; }

		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllLines(FilePath, Values.Select(pair => pair.Key + "=" + pair.Value));
		}
	}

	public static class Application
	{
		public static void OpenURL(string url) { Debug.Log("open URL " + url); }
	}

	/// <summary>
	/// Game Center: no player is signed in here, so every report is printed and answered false.
	/// </summary>
	public static class Social
	{
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Game Center: " + achievementID + " " + progress + "%");
			if (callback != null)
				callback(false);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float Seconds;

		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	public class WaitForEndOfFrame
	{
	}

	public class GameObject
	{
		public string name;

		internal readonly List<Component> Components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			PlayerLoop.Objects.Add(this);
		}

		public bool activeSelf { get; private set; } = true;

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public Transform transform { get { return (Transform)Components[0]; } }

		public void SetActive(bool value) { activeSelf = value; }

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			Components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return Components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Calls the named method, public or not, on every behaviour of this object that has it.
		/// </summary>
		public void SendMessage(string methodName)
		{
			foreach (Component component in Components.ToArray())
			{
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (method != null)
					method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}
	}

	public class Component
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

		/// <summary>
		/// The components of type T on this object and its children, active ones only.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			if (gameObject.activeSelf)
			{
				found.AddRange(gameObject.Components.OfType<T>());
				foreach (Transform child in transform)
					found.AddRange(child.GetComponentsInChildren<T>());
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return PlayerLoop.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components.OfType<T>()).ToArray();
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform m_Parent;
		readonly List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
			set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (m_Parent != null)
					m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if (value != null)
					value.m_Children.Add(this);
			}
		}

		public Transform FindChild(string name)
		{
			return m_Children.Find(child => child.gameObject.name == name);
		}

		public IEnumerator GetEnumerator() { return m_Children.GetEnumerator(); }
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine) { PlayerLoop.StartCoroutine(routine); }
	}

	public class AudioClip
	{
		public string name;
	}

	public class AudioSource : Component
	{
		public void PlayOneShot(AudioClip clip) { Debug.Log("sound " + clip.name); }
	}

	public class ParticleSystem : Component
	{
		public void Play() { Debug.Log("particles at " + transform.position); }
	}

	/// <summary>
	/// The loop that Unity runs for a scene, driven here by a host: Load runs Awake and then Start
	/// on every behaviour of the objects built so far; each Frame runs Update on the active ones,
	/// then resumes the coroutines whose wait is over, with the keys and pointer the host set for it.
	/// </summary>
	public static class PlayerLoop
	{
		public const float FrameTime = 1f / 60f;

		/// <summary>
		/// What the stand-ins printed since the host last cleared it.
		/// </summary>
		public static readonly List<string> Log = new List<string>();

		internal static readonly List<GameObject> Objects = new List<GameObject>();

		static readonly List<(IEnumerator Routine, float ResumeAt)> s_Coroutines = new List<(IEnumerator Routine, float ResumeAt)>();

		public static bool Busy { get { return s_Coroutines.Count > 0; } }

		public static void Unload()
		{
			Objects.Clear();
			s_Coroutines.Clear();
			Log.Clear();
			Time.time = 0;
		}

		public static void Load()
		{
			GameObject[] scene = Objects.ToArray();
			foreach (GameObject gameObject in scene)
				gameObject.SendMessage("Awake");
			foreach (GameObject gameObject in scene)
				gameObject.SendMessage("Start");
		}

		public static void PressKey(KeyCode key) { Input.KeysDown.Add(key); }

		/// <summary>
		/// Puts the pointer down, or lifts it, at a screen position for the next frame.
		/// </summary>
		public static void Pointer(bool down, Vector3 position)
		{
			Input.mousePosition = position;
			Input.PointerDown = down;
			Input.PointerUp = !down;
		}

		public static void Frame()
		{
			Time.deltaTime = FrameTime;
			Time.time += FrameTime;
			// Coroutines started during this frame's Updates wait for the next frame.
			(IEnumerator Routine, float ResumeAt)[] waiting = s_Coroutines.ToArray();

			foreach (GameObject gameObject in Objects.Where(o => o.activeInHierarchy).ToArray())
				gameObject.SendMessage("Update");

			foreach ((IEnumerator Routine, float ResumeAt) coroutine in waiting)
			{
				if (Time.time >= coroutine.ResumeAt)
				{
					s_Coroutines.Remove(coroutine);
					StartCoroutine(coroutine.Routine);
				}
			}

			Input.KeysDown.Clear();
			Input.PointerDown = false;
			Input.PointerUp = false;
		}

		/// <summary>
		/// Runs the routine up to its next yield; it resumes when a WaitForSeconds is over, or in the
		/// next frame.
		/// </summary>
		public static void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				s_Coroutines.Add((routine, Time.time + (wait == null ? 0 : wait.Seconds)));
			}
		}
	}
}
