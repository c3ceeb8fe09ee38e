using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new app: a clean engine, its own data folder, no server, and the statics
/// the scripts share across scenes back at their start values. Output lines are kept.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected readonly List<string> Output = new List<string>();
	protected readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected SceneTest()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA", Data);
		Environment.SetEnvironmentVariable("UNITY_WEB", null);
		Engine.Output = Output.Add;
		Scenes.Register();
		NewStart();
	}

	/// <summary>The app quits, saving its prefs, and starts again.</summary>
	protected void Restart()
	{
		PlayerPrefs.Save();
		NewStart();
	}

	private static void NewStart()
	{
		Engine.Reset();
		Application.systemLanguage = SystemLanguage.English;
		inicio.QuitPromptOpen = inicio.SettingsOpen = false;
		inicio.QuitAction = 0;
		inicio.LanguageCode = "pt-BR";
		GameController.isPaused = GameController.isGameOver = false;
		GameController.SyncOffset = 0;
		typeof(GameStatus).GetField("created", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	public void Dispose()
	{
		Engine.Output = Console.WriteLine;
		Directory.Delete(Data, true);
	}

	protected static string L(int id) { return ResourceStringProvider.LookupString(id); }

	/// <summary>Loads a scene and runs the input script's events up to the given time.</summary>
	protected void Run(string scene, float until, params string[] script)
	{
		Engine.LoadLevel(scene);
		RunOn(until, script);
	}

	protected void RunOn(float until, params string[] script)
	{
		Host host = new Host(script);
		while (Time.realtimeSinceStartup < until - 0.001f) host.Frame();
	}

	/// <summary>A served folder for the setting UNITY_WEB.</summary>
	protected string Serve(string path, string text)
	{
		string web = Path.Combine(Data, "web");
		Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(web, path)));
		File.WriteAllText(Path.Combine(web, path), text);
		Environment.SetEnvironmentVariable("UNITY_WEB", web);
		return web;
	}

	protected static GameObject Find(string name) { return GameObject.Find(name); }
	protected static string Text(string name) { return Host.ShownText(GameObject.Find(name)); }
	protected static T Script<T>() where T : Component { return Engine.Live().Select(g => { T c; g.TryGetComponent(out c); return c; }).First(c => c != null); }
	protected static T Field<T>(object target, string name) { return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(target); }
}
