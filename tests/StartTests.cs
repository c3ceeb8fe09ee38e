/*
 * Runs Program.Main with a scene and an input file, and then checks that comment lines are
 * skipped, that the scripted escape and tap events reach the menu, and that a dump line and the
 * saved prefs file appear. It also checks that loading an unbuilt scene logs a message and yields
 * an empty scene.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start command: a scene, an input file, frames, output.</summary>
public class StartTests : SceneTest
{
	[Fact]
	public void StartCommandFeedsTheInputFileToTheScene()
	{
		string input = Path.Combine(Directory.CreateDirectory(Data).FullName, "input.txt");
		File.WriteAllLines(input, new[] { "# quit prompt", "1 key escape down", "1.1 key escape up", "2 tap sairNao", "2.5 dump", "3 key escape down" });
		Assert.Equal(0, Program.Main(new[] { "menuPrincipal", input }));
		Assert.True(inicio.QuitPromptOpen);
		// Main keeps stepping frames to about 10 s, although the last scripted event is at 3 s,
		// and that escape reopens the prompt.
		Assert.Equal(10f, Time.realtimeSinceStartup, 1);
		Assert.Contains("[dump] t=2.50 level=menuPrincipal", Output);
		Assert.Contains("  sair/sairMsg: Do you want to exit of this application?", Output);
		Assert.True(File.Exists(Path.Combine(Data, "PlayerPrefs.txt")));
		Engine.LoadLevel("_Darkness");
		Assert.Contains("[load] no scene is built under the name '_Darkness': the scene is empty", Output);
	}
}
