/*
 * Tests for the lyrics-image and range-picker scene, which is started by a string lookup. The
 * Image helper writes blank PNG files into the data folder. Each test runs the scene briefly and
 * then checks the texture, the saved range file, the prefs or the panel text. The second half of
 * the upgrade test needs the pref left by the first half, so the two runs must happen in order
 * with a Restart between them.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The waveform range picker and the lyrics image.</summary>
public class PickerTests : SceneTest
{
	private string Image(string name, int width, int height)
	{
		// The file is named by the MD5 hash of the given name plus ".chi", so a test names the
		// image the way the scene asks for it, and the path is returned.
		string path = Path.Combine(Directory.CreateDirectory(Data).FullName, Codec.StringToMD5Hash(name) + ".chi");
		File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
		return path;
	}

	[Fact]
	public void LyricsImageOfTheSavedPhaseBecomesTheTexture()
	{
		PlayerPrefs.SetInt("fase", 2);
		Image("letra2.png", 5, 3);
		// A PNG and a JPG both exist for phase 2. The assertion below expects the PNG's 5x3 size,
		// not the JPG's 9x9.
		Image("letra2.jpg", 9, 9);
		Run(L(13728), 0.1f);
		GUITexture lyrics = Find("System").guiTexture;
		Assert.Equal(new[] { 5, 3 }, new[] { lyrics.texture.width, lyrics.texture.height });
		// Overwriting the file and calling ReloadImage must change the texture to 7x2 without
		// reloading the scene.
		Image("letra2.png", 7, 2);
		Find("System").GetComponent<musSincText>().ReloadImage();
		Assert.Equal(new[] { 7, 2 }, new[] { lyrics.texture.width, lyrics.texture.height });
	}

	[Fact]
	public void WithoutAPhaseNoImageIsRead()
	{
		// No fase pref is set, so an image for phase 0 is still not read and the texture stays
		// null.
		Image("letra0.png", 5, 3);
		Run(L(13728), 0.1f);
		Assert.Null(Find("System").guiTexture.texture);
	}

	[Fact]
	public void ChosenRangeIsSavedWithAPointOnAPortugueseDevice()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// pt-BR writes decimals with a comma, so the saved file must still use a point.
		CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
		try
		{
			Run(L(13728), 1.5f, "1 tap btnConfirmRangeData");
			string request = "[www] GET " + L(15796);
			// The folder the scene requested is cut from the GET line that follows the request
			// prefix, and it is created so the picker can save into it.
			string files = Directory.CreateDirectory(Output.First(l => l.StartsWith(request)).Substring(request.Length)).FullName;
			// Two drags, from x 100 to 200 and then from 100 to 300, each followed by a confirm,
			// pick the start and the end of the range.
			RunOn(13, "2 touch 100 50 began", "2.1 touch 200 50 moved", "2.2 touch 200 50 ended", "6 tap confirmNavDone",
				"7 touch 100 50 began", "7.1 touch 300 50 moved", "7.2 touch 300 50 ended", "11 tap confirmNavDone");
			Assert.Equal("tempInicio=-6.75;tempFinal=1.500001;duracaoMusSinc=", File.ReadAllText(Path.Combine(files, L(12464))));
			Assert.Contains("[load] bandTempe", Output);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void LoadThatNeverFinishedShowsTheUpgradePanelWhoseArrowLoadsTheTrack()
	{
		Run(L(13728), 0.5f);
		Assert.Equal(1, PlayerPrefs.GetInt("faceFB"));
		Assert.Contains(Output, l => l.StartsWith("[www] GET " + L(15796) + Data + "/Android/data/") && l.EndsWith("/files/"));
		Assert.Contains(Output, l => l.StartsWith("[exception] FileNotFoundException"));
		// Restart saves prefs, so faceFB=1 carries over, and the second start shows the upgrade
		// panel instead of making the request.
		Restart();
		SystemInfo.systemMemorySize = 512;
		Output.Clear();
		Run(L(13728), 0.5f);
		Assert.Equal("Carregando", Text("tex_loading"));
		Assert.EndsWith(" | Memoria: 512MB", Text("AnyInt"));
		Assert.StartsWith("Você gosta do nosso jogo?", Text("tex_compreAgora"));
		Assert.Equal(0f, Find("QuadNavFull").transform.position.x);
		Assert.DoesNotContain(Output, l => l.StartsWith("[www]"));
		// Tapping the arrow clears the memory text, moves the panel to x 1, fades the arrow and
		// only then issues the GET.
		RunOn(2, "1 tap rsArrowSeta");
		Assert.Equal(string.Empty, Text("AnyInt"));
		Assert.Equal(1f, Find("QuadNavFull").transform.position.x);
		Assert.Equal("fadeAg", Find("rsArrowSeta").GetComponent<Animator>().state);
		Assert.Contains(Output, l => l.StartsWith("[www] GET " + L(15796)));
		Assert.Equal("Gerando Visualização", Text("tex_loading"));
	}
}
