// Stands in for the Unity engine: input, time, logging, prefs, the device and the native plug-in bridge.
// What a phone would do (plug-in calls, vibration, movies, links, sound) is printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode { L, M, R, S, T }

	public static class Input
	{
		static readonly HashSet<string> _down = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static readonly HashSet<string> _up = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static bool _mouse, _mouseDown, _mouseUp;

		public static int touchCount;
		public static Vector3 mousePosition { get; private set; }

		public static bool GetKeyDown(KeyCode key) => _down.Contains(key.ToString());
		public static bool GetKeyUp(KeyCode key) => _up.Contains(key.ToString());
		public static bool GetKeyUp(string name) => _up.Contains(name);
		/// <summary>
		/// Only button 0 is tracked here and other buttons always read false, while Unity also
		/// reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && _mouse;
		public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && _mouseUp;

		/// <summary>The host: a key goes down (up = false) or up (up = true) this frame.</summary>
		public static void Key(string name, bool up)
		{
			(up ? _up : _down).Add(name);
		}

		/// <summary>The host: mouse button 0 held or not, at a screen point, this frame.</summary>
		public static void Mouse(bool held, Vector3 position)
		{
			_mouseDown = held && !_mouse;
			_mouseUp = !held && _mouse;
			_mouse = held;
			mousePosition = position;
		}

		internal static void EndFrame()
		{
			_down.Clear();
			_up.Clear();
			_mouseDown = _mouseUp = false;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Prefs live only in this process's memory and are lost on exit, while Unity's PlayerPrefs
		/// persist on the device.
		/// </summary>
		static readonly Dictionary<string, object> _prefs = new Dictionary<string, object>();

		public static bool HasKey(string key) => _prefs.ContainsKey(key);
		public static int GetInt(string key) => _prefs.TryGetValue(key, out var v) ? (int)v : 0;
		public static void SetInt(string key, int value) => _prefs[key] = value;
		public static string GetString(string key, string defaultValue) => _prefs.TryGetValue(key, out var v) ? (string)v : defaultValue;
		public static void SetString(string key, string value) => _prefs[key] = value;
		public static void DeleteAll() => _prefs.Clear();
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int sleepTimeout = -2;
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum RuntimePlatform { Android, IPhonePlayer }

	public static class Application
	{
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Always Android here, unlike Unity, which reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);
	}

	public enum FullScreenMovieControlMode { Full }

	public enum FullScreenMovieScalingMode { AspectFit }

	public static class Handheld
	{
		public static void Vibrate() => Console.WriteLine("Handheld.Vibrate");

		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) =>
			Console.WriteLine("Handheld.PlayFullScreenMovie: " + path);
	}

	// The Java side of a native plug-in is not here: each call is printed, and a typed call returns the type's default.
	public class AndroidJavaClass : IDisposable
	{
		readonly string _className;

		public AndroidJavaClass(string className) { _className = className; }

		public void CallStatic(string methodName, params object[] args) =>
			Console.WriteLine($"AndroidJavaClass {_className}.{methodName}({string.Join(", ", args)})");

		public T CallStatic<T>(string methodName, params object[] args)
		{
			CallStatic(methodName, args);
			return default(T);
		}

		public void Dispose() { }
	}

	public class TextAsset : Object
	{
		public readonly string text;
		public TextAsset(string name, string text) { this.name = name; this.text = text; }
	}

	// No renderer: a screen point is the world point.
	public class Camera : Behaviour
	{
		public static Camera main => FindObjectOfType<Camera>();
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public class CanvasGroup : Component
	{
		float _alpha = 1;

		public float alpha {
			get { return _alpha; }
			set { _alpha = Math.Clamp(value, 0, 1); }
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

		public IEnumerable<KeyValuePair<string, object>> parameters => _parameters.OrderBy(p => p.Key);

		/// <summary>
		/// Any name is stored without being declared here, while Unity's Animator warns about a
		/// parameter its controller does not have.
		/// </summary>
		void Set(string name, object value)
		{
			if (!_parameters.TryGetValue(name, out var old) || !old.Equals(value)) {
				Console.WriteLine($"Animator {name} = {value}");
			}
			_parameters[name] = value;
		}

		public bool GetBool(string name) => _parameters.TryGetValue(name, out var v) && (bool)v;
		public void SetBool(string name, bool value) => Set(name, value);
		public int GetInteger(string name) => _parameters.TryGetValue(name, out var v) ? (int)v : 0;
		public void SetInteger(string name, int value) => Set(name, value);

		public void SetTrigger(string name)
		{
			_parameters.Remove(name);
			Set(name, true);
		}
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		public void Play() => Console.WriteLine("AudioSource.Play on " + name);
	}

	public class ParticleSystem : Component
	{
		public void Emit(int count) => Console.WriteLine($"ParticleSystem {name} emits {count} toward {transform.forward}");
	}
}
