// Stands in for the Unity engine: Application (platform, paths, levels, log callback), Debug,
// Screen and SystemInfo. Device values are plain statics that the host and tests can set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11, LinuxPlayer = 13, FlashPlayer = 15, MetroPlayerX86 = 18, WP8Player = 20, BB10Player = 22, TizenPlayer = 23 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown, Hungarian = Hugarian }
	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
	public enum NPOTSupport { None = 0, Restricted = 1, Full = 2 }

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		static LogCallback s_logCallback;
		static readonly List<string> s_levelNames = new List<string>();

		/// <summary>
		/// Settable here, like genuine, internetReachability and systemLanguage, which Unity only
		/// reports for the device; ResetState puts these defaults back.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool genuine { get; set; } = true;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		/// <summary>The folder named by GAME_DATA_PATH (read each time), else one under the user's home; created if missing.</summary>
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>The URLs that OpenURL was asked to open (nothing is opened here).</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		/// <summary>Set when Quit was called.</summary>
		public static bool QuitRequested { get; private set; }

		public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL: " + url); }
		public static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			// Unity ends the player here, but this only sends OnApplicationQuit and saves
			// PlayerPrefs on the first call; the process keeps running and later calls do nothing.
			EngineLoop.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}
		/// <summary>
		/// Does nothing here; Unity writes a PNG file of the screen.
		/// </summary>
		public static void CaptureScreenshot(string filename) { }
		public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }
		internal static LogCallback logCallback { get { return s_logCallback; } }

		// levels: scenes are not written, so a level is a name; its index is its place in the order first loaded
		public static string loadedLevelName { get; private set; } = "";
		public static int loadedLevel { get; private set; }
		public static bool isLoadingLevel { get { return EngineLoop.IsLoading; } }
		/// <summary>The names of the levels loaded so far, in order (additive ones too).</summary>
		public static readonly List<string> LoadedScenes = new List<string>();
		/// <summary>
		/// An index with no loaded name yet becomes a made-up name here, while Unity logs an error
		/// for an index missing from the build settings.
		/// </summary>
		static string LevelName(int index) { return index >= 0 && index < s_levelNames.Count ? s_levelNames[index] : "Level" + index; }
		public static void LoadLevel(string name) { EngineLoop.LoadLevel(name, false, false); }
		public static void LoadLevel(int index) { LoadLevel(LevelName(index)); }
		public static void LoadLevelAdditive(string name) { EngineLoop.LoadLevel(name, true, false); }
		public static void LoadLevelAdditive(int index) { LoadLevelAdditive(LevelName(index)); }
		public static AsyncOperation LoadLevelAsync(string name) { return EngineLoop.LoadLevel(name, false, true); }
		public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(LevelName(index)); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return EngineLoop.LoadLevel(name, true, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(int index) { return LoadLevelAdditiveAsync(LevelName(index)); }
		/// <summary>
		/// The index is the name's place in first-load order, not Unity's build-settings index; a
		/// level loaded again keeps its first index.
		/// </summary>
		internal static int RecordLoaded(string name, bool additive)
		{
			int i = s_levelNames.IndexOf(name);
			if (i < 0) { s_levelNames.Add(name); i = s_levelNames.Count - 1; }
			LoadedScenes.Add(name);
			if (!additive) { loadedLevelName = name; loadedLevel = i; }
			return i;
		}

		internal static void ResetState()
		{
			s_logCallback = null; s_levelNames.Clear(); LoadedScenes.Clear(); OpenedURLs.Clear();
			loadedLevelName = ""; loadedLevel = 0; QuitRequested = false;
			platform = RuntimePlatform.Android; genuine = true; internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			systemLanguage = SystemLanguage.English; targetFrameRate = -1;
		}
	}

	public static class Debug
	{
		static readonly object s_lock = new object();
		[ThreadStatic] static bool s_inCallback;

		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context object is ignored here; Unity uses it to highlight the object in the Editor.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}
		/// <summary>
		/// Does nothing here; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

		static void Write(LogType type, object message) { Write(type, message == null ? "Null" : message.ToString(), null); }
		static void Write(LogType type, string text, string stack)
		{
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
			lock (s_lock) Console.Out.WriteLine(type == LogType.Exception && !string.IsNullOrEmpty(stack) ? prefix + text + "\n" + stack : prefix + text);
			Application.LogCallback cb = Application.logCallback;
			if (cb == null || s_inCallback) return;
			s_inCallback = true;
			try { cb(text, stack ?? new System.Diagnostics.StackTrace(2, false).ToString(), type); }
			catch (Exception e) { lock (s_lock) Console.Out.WriteLine("Exception: in log callback: " + e.Message); }
			finally { s_inCallback = false; }
		}
	}

	public sealed class Screen
	{
		/// <summary>
		/// Settable here with a fixed default; Unity reports the real screen.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320f;
		internal static void ResetState() { width = 1280; height = 720; dpi = 320f; }
	}

	public sealed class SystemInfo
	{
		public static string deviceModel { get; set; }
		public static DeviceType deviceType { get; set; }
		public static string deviceUniqueIdentifier { get; set; }
		public static int graphicsDeviceID { get; set; }
		public static string graphicsDeviceName { get; set; }
		public static string graphicsDeviceVendor { get; set; }
		public static int graphicsDeviceVendorID { get; set; }
		public static string graphicsDeviceVersion { get; set; }
		public static int graphicsMemorySize { get; set; }
		public static int graphicsPixelFillrate { get; set; }
		public static int graphicsShaderLevel { get; set; }
		public static int maxTextureSize { get; set; }
		public static NPOTSupport npotSupport { get; set; }
		public static string operatingSystem { get; set; }
		public static int processorCount { get; set; }
		public static string processorType { get; set; }
		public static int systemMemorySize { get; set; }
		static SystemInfo() { ResetState(); }
		internal static void ResetState()
		{
			// Fixed values here instead of the device's; the identifier is hashed from the machine
			// and user names, so it changes only with them.
			deviceModel = "Stand-in device"; deviceType = DeviceType.Handheld;
			byte[] h = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
			deviceUniqueIdentifier = Convert.ToHexString(h).ToLowerInvariant();
			graphicsDeviceID = 0; graphicsDeviceName = "Stand-in GPU"; graphicsDeviceVendor = "Stand-in"; graphicsDeviceVendorID = 0;
			graphicsDeviceVersion = "OpenGL ES 2.0"; graphicsMemorySize = 256; graphicsPixelFillrate = -1; graphicsShaderLevel = 30;
			maxTextureSize = 4096; npotSupport = NPOTSupport.Full; operatingSystem = "Android OS (stand-in)";
			processorCount = Environment.ProcessorCount; processorType = "ARMv7"; systemMemorySize = 1024;
		}
	}

	public sealed class PlayerPrefs
	{
		// kept in a file under Application.persistentDataPath; each line: type, key, value (escaped)
		const string FileName = "playerprefs.txt";
		static readonly Dictionary<string, KeyValuePair<char, string>> s_values = new Dictionary<string, KeyValuePair<char, string>>();
		static string s_loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }
		static void Ensure()
		{
			string path = FilePath;
			if (path == s_loadedFrom) return;
			s_values.Clear(); s_loadedFrom = path;
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] p = line.Split('\t');
				if (p.Length == 3 && p[0].Length == 1) s_values[Uri.UnescapeDataString(p[1])] = new KeyValuePair<char, string>(p[0][0], Uri.UnescapeDataString(p[2]));
			}
		}
		/// <summary>
		/// Each set rewrites the whole file at once, while Unity keeps changes in memory until Save
		/// or quit.
		/// </summary>
		static void Set(string key, char type, string value) { Ensure(); s_values[key] = new KeyValuePair<char, string>(type, value); Save(); }
		static string Get(string key, char type) { Ensure(); KeyValuePair<char, string> v; return s_values.TryGetValue(key, out v) && v.Key == type ? v.Value : null; }

		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static bool HasKey(string key) { Ensure(); return s_values.ContainsKey(key); }
		public static void DeleteKey(string key) { Ensure(); if (s_values.Remove(key)) Save(); }
		public static void DeleteAll() { Ensure(); s_values.Clear(); Save(); }
		public static void Save()
		{
			Ensure();
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, KeyValuePair<char, string>> kv in s_values)
				sb.Append(kv.Value.Key).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(kv.Value.Value)).Append('\n');
			File.WriteAllText(s_loadedFrom, sb.ToString());
		}
		internal static void ResetState() { s_values.Clear(); s_loadedFrom = null; }
	}
}
