// The host's part of the Unity player: registers the scene builders, loads the scene named on
// the command line, feeds the input script's events to the engine stand-in and runs frames,
// printing what the engine reports and, on "dump" and at the end, each object's shown text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length < 1)
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- <scene> [input-file]");
			return 2;
		}
		Scenes.Register();
		Engine.Reset();
		Engine.LoadLevel(args[0]);
		Host host = new Host(args.Length > 1 ? File.ReadAllLines(args[1]) : new string[0]);
		host.Run();
		return 0;
	}
}

/// <summary>
/// Runs an input script, one event a line: "&lt;seconds&gt; key &lt;name&gt; down|up",
/// "&lt;seconds&gt; touch &lt;x&gt; &lt;y&gt; &lt;phase&gt;", "&lt;seconds&gt; tap &lt;object name&gt;",
/// "&lt;seconds&gt; dump" and "&lt;seconds&gt; quit". Frames run until ten seconds have passed or one
/// second after the last event.
/// </summary>
public sealed class Host
{
	private readonly List<KeyValuePair<float, string[]>> events = new List<KeyValuePair<float, string[]>>();
	private bool quit;

	public Host(IEnumerable<string> lines)
	{
		foreach (string line in lines)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length < 2 || words[0].StartsWith("#")) continue;
			events.Add(new KeyValuePair<float, string[]>(float.Parse(words[0], CultureInfo.InvariantCulture), words.Skip(1).ToArray()));
		}
		events.Sort((a, b) => a.Key.CompareTo(b.Key));
	}

	public void Run()
	{
		float end = Math.Max(10f, events.Count > 0 ? events.Last().Key + 1f : 0f);
		while (!quit && !Engine.QuitRequested && Time.realtimeSinceStartup < end)
		{
			Frame();
		}
		Dump();
		PlayerPrefs.Save();
	}

	/// <summary>Applies the events due by the next frame (one touch change a frame), then runs it.</summary>
	public void Frame()
	{
		float next = Time.realtimeSinceStartup + Engine.FrameTime;
		bool touched = false, dump = false;
		for (int i = 0; i < events.Count && events[i].Key <= next + 0.0001f; i++)
		{
			string[] e = events[i].Value;
			bool touch = e[0] == "touch" || e[0] == "tap" || e[0] == "release";
			if (touch && touched) continue;
			touched |= touch;
			dump |= e[0] == "dump";
			events.RemoveAt(i--);
			Apply(e);
		}
		Engine.Step();
		if (dump) Dump();
	}

	private void Apply(string[] e)
	{
		switch (e[0])
		{
			case "key":
				Input.SetKey(e[1], e[2] == "down");
				break;
			case "touch":
				Input.SetTouch(new Vector2(Number(e[1]), Number(e[2])), (TouchPhase)Enum.Parse(typeof(TouchPhase), e[3], true));
				break;
			case "tap":
				Tap(string.Join(" ", e.Skip(1)));
				break;
			case "release":
				Input.SetTouch(new Vector2(Number(e[1]), Number(e[2])), TouchPhase.Ended);
				break;
			case "dump":
				break;
			case "quit":
				quit = true;
				break;
			default:
				Engine.Output("[host] unknown event: " + string.Join(" ", e));
				break;
		}
	}

	/// <summary>
	/// A UI button's onClick is invoked, as the event system would; anything else is pressed at its
	/// place on the screen and released there on the next frame.
	/// </summary>
	private void Tap(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			Engine.Output("[host] no active object named " + name);
			return;
		}
		UnityEngine.UI.Button button;
		if (go.TryGetComponent(out button))
		{
			button.onClick.Invoke();
			return;
		}
		Vector3 at = ScreenPoint(go);
		Input.SetTouch(at, TouchPhase.Began);
		events.Insert(0, new KeyValuePair<float, string[]>(0, new[] { "release", at.x.ToString(CultureInfo.InvariantCulture), at.y.ToString(CultureInfo.InvariantCulture) }));
	}

	public static Vector3 ScreenPoint(GameObject go)
	{
		GUITexture texture;
		GUIText text;
		Rect r = go.TryGetComponent(out texture) ? texture.GetScreenRect() : go.TryGetComponent(out text) ? text.GetScreenRect() : new Rect();
		if (r.width > 0) return new Vector3(r.x + r.width / 2, r.y + r.height / 2, 0);
		BoxCollider box;
		Vector3 world = go.transform.position + (go.TryGetComponent(out box) ? box.center : Vector3.zero);
		return Camera.main.WorldToScreenPoint(world);
	}

	private static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>Each active object's shown text: GUIText, TextMesh and UI Text.</summary>
	public static void Dump()
	{
		Engine.Output("[dump] t=" + Time.realtimeSinceStartup.ToString("0.00", CultureInfo.InvariantCulture) + " level=" + Application.loadedLevelName);
		foreach (GameObject go in Engine.Live().Where(g => g.activeInHierarchy))
		{
			string shown = ShownText(go);
			string name = go.transform.parent == null ? go.name : go.transform.parent.name + "/" + go.name;
			if (!string.IsNullOrEmpty(shown)) Engine.Output("  " + name + ": " + shown.Replace("\n", "\\n"));
		}
	}

	public static string ShownText(GameObject go)
	{
		GUIText gui;
		TextMesh mesh;
		UnityEngine.UI.Text ui;
		if (go.TryGetComponent(out gui) && gui.enabled) return gui.text;
		if (go.TryGetComponent(out mesh)) return mesh.text;
		if (go.TryGetComponent(out ui) && ui.enabled) return ui.text;
		return null;
	}
}
