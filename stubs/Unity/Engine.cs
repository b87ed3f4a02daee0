// Stand-in for Unity's engine services (Time, PlayerPrefs, Application, Debug, Input, Screen, SystemInfo, Gizmos, WWW, Android bridge): values only, no device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>The host's clock: advanced only by <see cref="UnityHost.RunFrame"/>.</summary>
	public static class Time
	{
		internal static double timeNow;
		internal static double realtimeNow;

		public static float time { get { return (float)timeNow; } }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>The frames' time added up (the host has no other clock).</summary>
		public static float realtimeSinceStartup { get { return (float)realtimeNow; } }
		public static int frameCount { get; internal set; }
	}

	/// <summary>Held in memory; kept in a file only when the host sets <see cref="FilePath"/> (a non-empty file is read then) and calls Save.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string filePath;

		/// <summary>The host's choice of file (no Unity counterpart); null keeps the values in memory only.</summary>
		public static string FilePath
		{
			get { return filePath; }
			set {
				filePath = value;
				string json = value != null && File.Exists(value) ? File.ReadAllText(value) : "";
				if (json.Trim().Length == 0) return;
				values.Clear();
				foreach (KeyValuePair<string, string> pair in JsonSerializer.Deserialize<Dictionary<string, string>>(json)) {
					string v = pair.Value.Substring(2);
					values[pair.Key] = pair.Value[0] == 'i' ? int.Parse(v) : pair.Value[0] == 'f' ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
				}
			}
		}

		public static void Save()
		{
			if (filePath == null) return;
			var stored = new Dictionary<string, string>();
			foreach (KeyValuePair<string, object> pair in values)
				stored[pair.Key] = (pair.Value is int ? "i:" : pair.Value is float ? "f:" : "s:") + Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
			File.WriteAllText(filePath, JsonSerializer.Serialize(stored));
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }

		public static void SetInt(string key, int value) { values[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }

		public static void SetString(string key, string value) { values[key] = value; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
	}

	public enum RuntimePlatform { LinuxPlayer = 13, Android = 11, IPhonePlayer = 8 }

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>LinuxPlayer unless the host sets another (no Unity counterpart to the setter).</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate { get; set; } = -1;
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		/// <summary>Nothing is opened.</summary>
		public static void OpenURL(string url) { }

		/// <summary>Does nothing, as in the editor: the host decides when to stop.</summary>
		public static void Quit() { }

		internal static void Log(string condition, string stackTrace, LogType type)
		{
			Console.Error.WriteLine(type + ": " + condition);
			LogCallback handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}
	}

	public static class Debug
	{
		public static void LogError(object message) { Application.Log(Convert.ToString(message), Environment.StackTrace, LogType.Error); }
		public static void LogError(object message, Object context) { LogError(message); }

		public static void LogException(Exception exception)
		{
			Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}
	}

	public enum KeyCode
	{
		None = 0, Escape = 27, Space = 32, Alpha0 = 48,
		A = 97, C = 99, D = 100, H = 104, J = 106, K = 107, L = 108, P = 112, S = 115, W = 119, X = 120,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, RightShift = 303, LeftShift = 304,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>No keyboard or touches; the mouse's left button is pressed only by the host (PressMouseButton).</summary>
	public static class Input
	{
		internal static int pressedFrame = -1;

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return button == 0 && Time.frameCount == pressedFrame; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == pressedFrame; }

		/// <summary>Host only (no Unity counterpart): a click at the screen position, down and up within the next frame.</summary>
		public static void PressMouseButton(Vector3 position)
		{
			mousePosition = position;
			pressedFrame = Time.frameCount + 1;
		}
	}

	/// <summary>A phone-sized screen; the host may set other values (Unity's are read-only).</summary>
	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
		public static float dpi { get; set; } = 320f;
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		public static string deviceModel { get { return "host"; } }
		public static string deviceName { get { return "host"; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.Null; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
	}

	/// <summary>Draws nothing.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	/// <summary>A download that fails at once: the host has no network.</summary>
	public class WWW : IEnumerator
	{
		public WWW(string url) { }

		public string error { get { return "no network"; } }
		public Texture2D texture { get { return null; } }

		public void Dispose() { }

		bool IEnumerator.MoveNext() { return false; }
		object IEnumerator.Current { get { return null; } }
		void IEnumerator.Reset() { }
	}

	/// <summary>No Java runtime: calls answer with default values.</summary>
	public class AndroidJavaObject
	{
		public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType { Null = 4 }
}
