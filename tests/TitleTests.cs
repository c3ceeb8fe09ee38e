/*
 * Tests of the main menu and the difficulty screen. These cover the first-start folders and prefs,
 * kept resolution, language buttons, the quit and update prompts, and button touch handling. They
 * also cover the difficulty button's click timing, ScreenFader timing and the difficulty title
 * texture for each language. StartWithServedVersion runs the title twice: the first run finds the
 * URL it requests, and the second run finds the version file served at that URL.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Title screen, menu buttons, fades and the difficulty screen.</summary>
public class TitleTests : SceneTest
{
	[Fact]
	public void FirstStartMakesFoldersSavesInchesResolutionAndSystemLanguage()
	{
		Application.systemLanguage = SystemLanguage.Spanish;
		Run("menuPrincipal", 0.1f);
		foreach (string dir in new[] { "Backup", "files", "music", "data/fb", "data" }) Assert.True(Directory.Exists(Path.Combine(Data, dir)), dir);
		// The float saved under IAMAYO, 4.589 here, and the 960x540 resolution are written on
		// first start.
		Assert.Equal(4.589f, PlayerPrefs.GetFloat("IAMAYO"), 3);
		Assert.Equal(new[] { 960, 540 }, new[] { PlayerPrefs.GetInt("resWidth"), PlayerPrefs.GetInt("resHeight"), });
		Assert.Equal(960, Screen.width);
		// The Spanish system language is saved as "es" and relabels the buttons.
		Assert.Equal("es", PlayerPrefs.GetString("Language"));
		Assert.Equal("ATRÁS", Text("sairNao/nomeBotao"));
		Assert.Contains("[android] setSystemUiVisibility(5894)", Output);
		Assert.True(UnityEngine.Advertisements.Advertisement.IsReady());
	}

	[Fact]
	public void ResolutionOnceChosenIsKept()
	{
		PlayerPrefs.SetInt("resWidth", 1280);
		PlayerPrefs.SetInt("resHeight", 720);
		// A saved 1280x720 overrides the current 480 screen width.
		Screen.width = 480;
		Run("menuPrincipal", 0.1f);
		Assert.Equal(1280, Screen.width);
		Assert.Equal(720, Screen.height);
	}

	[Fact]
	public void SettingsPanelRelabelsSavesLanguageAndCloses()
	{
		// Opening settings, picking Spanish and going back saves the language, closes the panel
		// and hides the language buttons.
		Run("menuPrincipal", 4, "1 tap botaoNao", "2 tap botES", "3 tap botaoVoltar");
		Assert.Equal("es", PlayerPrefs.GetString("Language"));
		Assert.False(inicio.SettingsOpen);
		Assert.Equal(10, Find("Panel").transform.position.x);
		Assert.Equal("botoesIdiomaHide", Find("botoesIdioma").GetComponent<Animator>().state);
		Restart();
		Run("menuPrincipal", 0.5f);
		// After a restart, the saved "es" relabels the play button.
		Assert.Equal("INICIO", Text("botaoPlay/nomeBotao"));
	}

	[Fact]
	public void EscapeOpensQuitPromptNoClosesItYesQuits()
	{
		// Escape opens the prompt. "Not" closes it without quitting, and a second escape followed
		// by "yes" quits.
		Run("menuPrincipal", 1.5f, "1 key escape down", "1.1 key escape up");
		Assert.True(inicio.QuitPromptOpen);
		RunOn(3, "2 tap sairNao");
		Assert.False(inicio.QuitPromptOpen);
		Assert.DoesNotContain("[quit]", Output);
		RunOn(5, "3 key escape down", "3.1 key escape up", "4 tap sairSim");
		Assert.Contains("[quit]", Output);
	}

	/// <summary>The version check's URL is read from the request the title makes.</summary>
	private void StartWithServedVersion(string version)
	{
		// Serving any file sets UNITY_WEB, so the title makes its GET, and the URL is read from
		// that log line.
		string web = Serve("none", "");
		Run("menuPrincipal", 0.2f);
		string url = Output.First(l => l.StartsWith("[www] GET http")).Substring("[www] GET http://".Length);
		File.WriteAllText(Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(web, url))).FullName + "/" + Path.GetFileName(url), version);
		Engine.Reset();
		Run("menuPrincipal", 1);
	}

	[Fact]
	public void NewerVersionOpensUpdatePromptWhoseYesOpensTheStore()
	{
		// "44" opens the update prompt with QuitAction 1, and "yes" then opens a URL instead of
		// quitting.
		StartWithServedVersion("44");
		Assert.True(inicio.QuitPromptOpen);
		Assert.Equal("Update! Please, buy the new version on Play Store.", Text("sairMsg"));
		Assert.Equal(1, inicio.QuitAction);
		RunOn(3, "2 tap sairSim");
		Assert.Contains(Output, l => l.StartsWith("[url] "));
		Assert.False(inicio.QuitPromptOpen);
		Assert.DoesNotContain("[quit]", Output);
	}

	[Fact]
	public void SameVersionOpensNoPrompt()
	{
		// "43" opens no prompt and leaves DiaComecou unset.
		StartWithServedVersion("43");
		Assert.False(inicio.QuitPromptOpen);
		Assert.Equal(0, PlayerPrefs.GetInt("DiaComecou"));
	}

	[Fact]
	public void PlayButtonTapLoadsDifficultyAndSlidingOffCancels()
	{
		Run("menuPrincipal", 0.5f);
		Assert.Equal("START", Text("botaoPlay/nomeBotao"));
		Vector3 at = Host.ScreenPoint(Find("botaoPlay"));
		string x = at.x.ToString(System.Globalization.CultureInfo.InvariantCulture), y = at.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
		// The touch starts on the button but ends at (10,10). The button animates, but inicio_scr
		// is not loaded.
		RunOn(3, "1 touch " + x + " " + y + " began", "1.1 touch 10 10 moved", "1.2 touch 10 10 ended");
		Assert.DoesNotContain("[load] inicio_scr", Output);
		Assert.Equal("botao_anim", Find("botaoPlay").GetComponent<Animator>().state);
		RunOn(5, "3 tap botaoPlay");
		Assert.Contains("[load] inicio_scr", Output);
		Assert.Equal(new[] { "EASY", "MEDIUM", "HARD" }, new[] { "botaoFacil", "botaoMedio", "botaoDificil" }.Select(b => Text(b + "/nomeBotao")));
	}

	[Fact]
	public void DifficultyButtonClickAnimatesSoundsThenWaitsThreeTenths()
	{
		// The tap at 1 starts the click animation and sound and sets startClick.
		Run("inicio_scr", 1.05f, "1 tap botaoMedio");
		botaoD button = Find("botaoMedio").GetComponent<botaoD>();
		Assert.Equal("botaoClick_anim", Find("botaoMedio").GetComponent<Animator>().state);
		Assert.True(Find("audioSrc").audio.isPlaying);
		Assert.Same(button.som, Find("audioSrc").audio.clip);
		Assert.True(Field<bool>(button, "startClick"));
		// By 1.4, past 1 + 0.3, startClick is cleared.
		RunOn(1.4f);
		Assert.False(Field<bool>(button, "startClick"));
	}

	[Fact]
	public void ScreenFaderFadesInLoadsOnceBlackAndFadesBackForTheSpecialName()
	{
		// The overlay is on just after load and off by 1.2.
		Run("inicio_scr", 0.05f);
		GUITexture overlay = Find(L(13747)).guiTexture;
		Assert.True(overlay.enabled);
		RunOn(1.2f);
		Assert.False(overlay.enabled);
		ScreenFader fader = Find("menuDif").GetComponent<ScreenFader>();
		// This name fades to black and back by 3. The only load line is the scene's own first
		// load.
		fader.FadeToLevel(L(14472));
		RunOn(1.5f);
		Assert.True(overlay.enabled);
		RunOn(3);
		Assert.False(overlay.enabled);
		Assert.Single(Output, l => l.StartsWith("[load]"));
		fader.FadeToLevel("menuPrincipal");
		// A normal name fades in and loads menuPrincipal between 3.8 and 4.3.
		RunOn(3.8f);
		Assert.DoesNotContain("[load] menuPrincipal", Output);
		RunOn(4.3f);
		Assert.Contains("[load] menuPrincipal", Output);
	}

	[Fact]
	public void DifficultyScreenTitleFollowsLanguageAndEscapeReturns()
	{
		PlayerPrefs.SetString("Language", "es");
		Run("inicio_scr", 0.5f);
		// With "es" saved, the title uses the escolhaES texture, and escape goes back to the menu.
		Assert.Same(Script<menuDif>().escolhaES, Find("escolhaNome").guiTexture.texture);
		RunOn(3, "1 key escape down", "1.1 key escape up");
		Assert.Contains("[load] menuPrincipal", Output);
	}

	[Fact]
	public void DifficultyScreenInEnglishAndBackButtonReturns()
	{
		PlayerPrefs.SetString("Language", "en");
		Run("inicio_scr", 0.5f);
		Assert.Same(Script<menuDif>().escolhaEN, Find("escolhaNome").guiTexture.texture);
		// In English the background is scaled to 1.2, the back button returns to the menu and
		// totalPart stays 0.
		Assert.Equal(1.2f, Find("FundoEscolhaDif").transform.localScale.x);
		RunOn(3, "1 tap botaoVoltarMenu");
		Assert.Contains("[load] menuPrincipal", Output);
		Assert.Equal(0f, PlayerPrefs.GetFloat("totalPart"));
	}
}
