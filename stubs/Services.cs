// Stand-ins for the outside services the scripts call: Unity Ads (supported, ready once
// initialized, every ad finishes), PoolManager (a SpawnPool script in the scene registers under
// its pool name; Spawn reuses despawned instances) and the Facebook SDK (never logged in here).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		private static bool initialized;

		/// <summary>
		/// Fixed at true in this stub; Unity Ads reports support only on the platforms it runs on.
		/// </summary>
		public static bool isSupported { get { return true; } }

		public static void Initialize(string appId, bool testMode) { initialized = true; }

		public static bool IsReady() { return initialized; }

		/// <summary>
		/// Unity Ads plays an ad and calls back once it closes; this stub shows nothing and calls
		/// back with Finished inside Show.
		/// </summary>
		public static void Show(string zoneId, ShowOptions options)
		{
			Engine.Output("[ad] shown");
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}

		internal static void Clear() { initialized = false; }
	}
}

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = string.Empty;
		private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
		private readonly List<Transform> despawned = new List<Transform>();

		private void Awake() { PoolManager.Pools[poolName] = this; }

		private void OnDestroy()
		{
			SpawnPool self;
			if (PoolManager.Pools.TryGetValue(poolName, out self) && self == this) PoolManager.Pools.Remove(poolName);
		}

		public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
		{
			despawned.RemoveAll(d => !d);
			Transform t = despawned.FirstOrDefault(d => prefabOf[d] == prefab);
			if (t != null)
			{
				despawned.Remove(t);
				t.position = position;
				t.rotation = rotation;
				t.gameObject.SetActive(true);
				return t;
			}
			t = (Transform)Instantiate(prefab, position, rotation);
			t.parent = transform;
			prefabOf[t] = prefab;
			return t;
		}

		public void Despawn(Transform instance)
		{
			if (!prefabOf.ContainsKey(instance) || despawned.Contains(instance)) return;
			instance.gameObject.SetActive(false);
			despawned.Add(instance);
		}
	}
}

public class FBResult
{
	public string Error;
}

public delegate void FacebookDelegate(FBResult result);

public static class FB
{
	public static bool IsLoggedIn { get; private set; }

	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		if (callback != null) callback(new FBResult { Error = "not logged in" });
	}
}
