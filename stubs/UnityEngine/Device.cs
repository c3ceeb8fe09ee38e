// Stand-in for Unity's device and app services: time, input the host injects, the application,
// screen, system info, prefs kept in a file under the data folder, logging and randomness.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return Engine.inFixedUpdate ? Engine.fixedTime : Engine.time; } }
		public static float deltaTime { get { return Engine.inFixedUpdate ? Engine.FixedStep : Engine.FrameTime; } }
		public static float smoothDeltaTime { get { return Engine.FrameTime; } }
		/// <summary>
		/// Game time, which advances 1/60 s per Step; Unity reports wall-clock seconds since
		/// startup.
		/// </summary>
		public static float realtimeSinceStartup { get { return Engine.time; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public enum KeyCode { Escape }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	/// <summary>One finger and named keys, set by the host before a frame.</summary>
	public static class Input
	{
		private static Touch? touch;
		private static readonly HashSet<string> held = new HashSet<string>();
		private static readonly HashSet<string> down = new HashSet<string>();
		private static readonly HashSet<string> up = new HashSet<string>();

		public static int touchCount { get { return touch.HasValue ? 1 : 0; } }
		/// <summary>
		/// The index is ignored and the single touch is returned, where Unity returns the touch at
		/// that index.
		/// </summary>
		public static Touch GetTouch(int index) { return touch.Value; }
		public static bool GetKeyDown(string name) { return down.Contains(name.ToLowerInvariant()); }
		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key.ToString()); }
		public static bool GetKeyUp(string name) { return up.Contains(name.ToLowerInvariant()); }

		public static void SetKey(string name, bool pressed)
		{
			name = name.ToLowerInvariant();
			if (pressed && held.Add(name)) down.Add(name);
			if (!pressed && held.Remove(name)) up.Add(name);
		}

		/// <summary>The finger's phase this frame; it stays Stationary after until it ends.</summary>
		public static void SetTouch(Vector2 position, TouchPhase phase)
		{
			Vector2 last = touch.HasValue ? touch.Value.position : position;
			touch = new Touch { position = position, deltaPosition = position - last, phase = phase };
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			if (!touch.HasValue) return;
			Touch t = touch.Value;
			if (t.phase == TouchPhase.Ended) { touch = null; return; }
			t.phase = TouchPhase.Stationary;
			t.deltaPosition = new Vector2(0, 0);
			touch = t;
		}

		internal static void Clear()
		{
			touch = null;
			held.Clear();
			down.Clear();
			up.Clear();
		}
	}

	public enum RuntimePlatform { WindowsEditor, Android }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English, Portuguese, Spanish, Unknown }
	public enum ScreenOrientation { Portrait, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = string.Empty;
		/// <summary>
		/// Always Android here, whatever machine runs it; Unity reports the real platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string persistentDataPath { get { return Engine.DataPath(); } }
		public static SystemLanguage systemLanguage = FromCulture(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

		/// <summary>Reachable only when the setting UNITY_WEB names the server's folder.</summary>
		public static NetworkReachability internetReachability
		{
			get { return string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_WEB")) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		/// <summary>
		/// Only logs the address; Unity opens it in the device's browser.
		/// </summary>
		public static void OpenURL(string url) { Engine.Output("[url] " + url); }

		public static void Quit()
		{
			Engine.Output("[quit]");
			PlayerPrefs.Save();
			Engine.QuitRequested = true;
		}

		private static SystemLanguage FromCulture(string code)
		{
			return code == "pt" ? SystemLanguage.Portuguese : code == "es" ? SystemLanguage.Spanish : code == "en" ? SystemLanguage.English : SystemLanguage.Unknown;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 320;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft;
		public static bool autorotateToLandscapeRight;

		public static void SetResolution(int w, int h, bool fullscreen)
		{
			// Takes effect at once and ignores fullscreen; Unity applies the switch when the
			// current frame ends.
			width = w;
			height = h;
		}
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19 (KOT49H/stand-in)"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize = 1024;
	}

	/// <summary>Kept in PlayerPrefs.txt in the data folder: read at start, written by Save and at quit.</summary>
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		private static string FilePath { get { return Path.Combine(Engine.DataPath(), "PlayerPrefs.txt"); } }

		public static int GetInt(string key) { object v; return values.TryGetValue(key, out v) && v is int i ? i : 0; }
		public static float GetFloat(string key) { object v; return values.TryGetValue(key, out v) && v is float f ? f : 0f; }
		public static string GetString(string key) { object v; return values.TryGetValue(key, out v) && v is string s ? s : string.Empty; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }

		public static void Save()
		{
			File.WriteAllLines(FilePath, values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
		}

		internal static void Load()
		{
			values.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string v = Uri.UnescapeDataString(p[2]);
				values[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Output("[log] " + message); }
		public static void LogException(Exception e) { Engine.Output("[exception] " + e.GetType().Name + ": " + e.Message + " " + FirstFrame(e)); }

		private static string FirstFrame(Exception e)
		{
			string trace = e.StackTrace ?? string.Empty;
			return trace.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "?";
		}
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, and reseeded with 0 by Engine.Reset, so every run repeats the same
		/// numbers; Unity seeds its generator differently each run.
		/// </summary>
		internal static System.Random source = new System.Random(0);
		public static int Range(int min, int max) { return source.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)source.NextDouble() * (max - min); }
		public static float value { get { return (float)source.NextDouble(); } }
	}
}
