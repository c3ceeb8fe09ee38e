// Stand-in for Unity's player loop: the scene registry, level loads, frames of 1/60 s with
// FixedUpdate every 0.02 s, coroutines and the end-of-frame destroy. The host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		public const float FixedStep = 0.02f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		private static bool building;
		private static string pendingLevel;
		internal static float time;
		internal static float fixedTime;
		internal static bool inFixedUpdate;

		/// <summary>Where the engine reports level loads, logs, exceptions and requests.</summary>
		public static Action<string> Output = Console.WriteLine;
		public static bool QuitRequested { get; internal set; }

		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

		/// <summary>Back to a new engine: no objects, time 0, no input, prefs read again.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects) go.destroyed = true;
			objects.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			pendingAwake.Clear();
			pendingLevel = null;
			time = fixedTime = 0;
			QuitRequested = false;
			Input.Clear();
			Application.loadedLevelName = string.Empty;
			PlayerPrefs.Load();
			Random.source = new System.Random(0);
			Screen.width = 1280;
			Screen.height = 720;
			SystemInfo.systemMemorySize = 1024;
			Advertisements.Advertisement.Clear();
			PathologicalGames.PoolManager.Pools.Clear();
		}

		/// <summary>Destroys all but the objects kept on load and builds the named scene.</summary>
		public static void LoadLevel(string name)
		{
			foreach (GameObject go in Live().Where(g => !g.transform.root.gameObject.keepOnLoad).ToList()) DestroyNow(go);
			Application.loadedLevelName = name;
			Output("[load] " + name);
			Action builder;
			if (!scenes.TryGetValue(name, out builder))
			{
				Output("[load] no scene is built under the name '" + name + "': the scene is empty");
				return;
			}
			building = true;
			try { builder(); }
			finally { building = false; }
			foreach (MonoBehaviour m in pendingAwake.ToList()) Awake(m);
			pendingAwake.Clear();
		}

		internal static void RequestLevel(string name) { pendingLevel = name; }

		/// <summary>Marks an object and its children as an asset (a prefab): out of the scene.</summary>
		public static GameObject AsAsset(GameObject go)
		{
			go.asset = true;
			foreach (Transform t in go.transform.children) AsAsset(t.gameObject);
			return go;
		}

		/// <summary>The scene's objects, in creation order.</summary>
		public static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed && !g.asset).ToList(); }

		/// <summary>One frame: input, Start, FixedUpdate steps, Update, coroutines, destroys, level load.</summary>
		public static void Step()
		{
			// Each frame is exactly 1/60 s of game time, unlike Unity's measured frame times.
			time += FrameTime;
			foreach (MonoBehaviour m in Scripts().Where(m => !m.started).ToList())
			{
				if (!Runs(m)) continue;
				m.started = true;
				m.Call("Start");
			}
			while (fixedTime + FixedStep <= time + 0.0001f)
			{
				fixedTime += FixedStep;
				inFixedUpdate = true;
				try { foreach (MonoBehaviour m in Scripts().Where(m => m.started)) if (Runs(m)) m.Call("FixedUpdate"); }
				finally { inFixedUpdate = false; }
			}
			// Only Start, FixedUpdate and Update are sent; Unity also sends LateUpdate after
			// Update.
			foreach (MonoBehaviour m in Scripts().Where(m => m.started)) if (Runs(m)) m.Call("Update");
			foreach (Coroutine co in coroutines.ToList())
			{
				if (!Runs(co.owner)) { coroutines.Remove(co); continue; }
				if (co.waitFor != null ? !co.waitFor.isDone : time + 0.0001f < co.wakeTime) continue;
				if (!Advance(co)) coroutines.Remove(co);
			}
			foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
			destroyQueue.Clear();
			Input.EndFrame();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevel(level);
			}
		}

		private static List<MonoBehaviour> Scripts()
		{
			return Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.enabled && !m.destroyed && m.awoken).ToList();
		}

		private static bool Runs(MonoBehaviour m) { return !m.destroyed && !m.gameObject.destroyed && m.gameObject.activeInHierarchy; }

		internal static void Awake(MonoBehaviour m)
		{
			if (building) { pendingAwake.Add(m); return; }
			if (m.awoken || m.gameObject.asset || !m.gameObject.activeInHierarchy) return;
			m.awoken = true;
			m.Call("Awake");
		}

		internal static void AwakeTree(GameObject go)
		{
			foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToList()) Awake(m);
			foreach (Transform t in go.transform.children.ToList()) AwakeTree(t.gameObject);
		}

		/// <summary>Runs a coroutine to its next yield; false once it has ended.</summary>
		internal static bool Advance(Coroutine co)
		{
			co.waitFor = null;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); return false; }
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
				// Only WaitForSeconds and WWW are treated specially; any other yielded value
				// resumes in the next frame's coroutine pass, while Unity resumes
				// WaitForEndOfFrame at the end of the same frame and WaitForFixedUpdate after the
				// next FixedUpdate.
				if (y is WaitForSeconds w) co.wakeTime = time + w.seconds;
				else if (y is WWW www) co.waitFor = www;
				else co.wakeTime = time + FrameTime / 2;
				return true;
			}
			return false;
		}

		private static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				foreach (Transform t in go.transform.children.ToList()) DestroyNow(t.gameObject);
				foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>()) if (m.awoken) m.Call("OnDestroy");
				foreach (Component c in go.components) c.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
			}
			else
			{
				// A destroyed component is only marked: no OnDestroy is sent and it stays in its
				// object's list, while Unity sends OnDestroy to a MonoBehaviour and removes the
				// component.
				o.destroyed = true;
			}
		}

		internal static string DataPath()
		{
			string path = Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_DATA") ?? "data");
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
