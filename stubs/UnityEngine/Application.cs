// Stands in for UnityEngine's Application, PlayerPrefs, Debug, Time, Resources, Screen,
// ScreenOrientation, SleepTimeout, SystemInfo, Handheld, AndroidActivityIndicatorStyle, Input and
// KeyCode. State that a phone keeps elsewhere is kept in memory, readable by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		internal static string level = "";
		// Recorded for the host: the URLs opened and whether Quit was called.
		public static readonly List<string> openedURLs = new List<string>();
		public static bool quitRequested { get; private set; }

		public static string loadedLevelName { get { return level; } }
		public static bool isEditor { get { return false; } }

		// The setting UNITY_PERSISTENT_DATA_PATH, else a folder under the system's temp folder.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "UnityPersistentData");
				path = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		// No scene is built: every object not kept by DontDestroyOnLoad is destroyed.
		public static void LoadLevel(string name) { EngineHost.LoadLevel(name); }
		// Loads at the end of the frame.
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation load = new AsyncOperation();
			EngineHost.pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, load));
			return load;
		}

		// Writes a blank PNG of the screen's size to persistentDataPath/filename at the end of the frame.
		public static void CaptureScreenshot(string filename) { EngineHost.pendingScreenshots.Add(filename); }

		public static void OpenURL(string url) { openedURLs.Add(url); }
		public static void Quit() { quitRequested = true; }

		internal static void Reset()
		{
			level = "";
			openedURLs.Clear();
			quitRequested = false;
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> prefs = new Dictionary<string, string>();

		public static string GetString(string key, string defaultValue = "") { return prefs.TryGetValue(key, out string v) && v != null ? v : defaultValue; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { prefs.Remove(key); }
		public static void DeleteAll() { prefs.Clear(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }
		public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }
	}

	// A simulated clock: each EngineHost.Frame() lasts 1/30 s.
	public static class Time
	{
		public static float deltaTime { get { return 1f / 30f; } }
	}

	// No assets are shipped as resources.
	public static class Resources
	{
		public static Object Load(string path) { return null; }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	// A phone screen; the host may set its size.
	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		internal static void Reset()
		{
			width = 1080;
			height = 1920;
			orientation = ScreenOrientation.Portrait;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	public static class SystemInfo
	{
		static string id;
		// Stable for this machine and user; hexadecimal, so without '_'.
		public static string deviceUniqueIdentifier
		{
			get { return id ?? (id = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).Substring(0, 32)); }
		}
	}

	public enum AndroidActivityIndicatorStyle { Small = 2 }

	public static class Handheld
	{
		// Whether the activity indicator is showing, for the host to read.
		public static bool activityIndicatorShown { get; private set; }

		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { activityIndicatorShown = true; }
		public static void StopActivityIndicator() { activityIndicatorShown = false; }

		internal static void Reset() { activityIndicatorShown = false; }
	}

	public enum KeyCode { Escape = 27, Menu = 319 }

	// Keys pressed by the host (EngineHost.PressKey): down during one frame, up in the next.
	public static class Input
	{
		internal static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		internal static void NextFrame()
		{
			up = down;
			down = new HashSet<KeyCode>(queued);
			queued.Clear();
		}
	}
}
