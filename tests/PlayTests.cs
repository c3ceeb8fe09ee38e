/*
 * Play tests that drive the bundled songs with scripted key and touch events. Play stores the
 * chosen song, loads the play scene, runs the script up to a time and returns the live
 * GameController. The tests then read its private counters by reflection. Press and PressAll turn
 * a chart time into scene time by adding Lead, so each press lands at a note's best moment.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>The play screen on the bundled charts: song 1 (10 notes, two trails) and song 10 (32).</summary>
public class PlayTests : SceneTest
{
	/// <summary>A chart note at time T is best hit this long after the scene starts.</summary>
	private const float Lead = 3.68f;
	/// <summary>
	/// There is one key name per lane, and Press indexes it with lanes 0 to 2.
	/// </summary>
	private static readonly string[] Keys = { "15827", "15357", "15355" };

	/// <summary>
	/// Formats the time with three decimals in the invariant culture, so At(4.68f, "x") gives
	/// "4.680 x" on any device locale.
	/// </summary>
	private static string At(float t, string what) { return t.ToString("0.000", CultureInfo.InvariantCulture) + " " + what; }

	private static IEnumerable<string> Press(float sceneTime, int lane, float hold = 0.1f)
	{
		// Yields a down event and an up event. For example, Press(4.68f, 0) with the default hold
		// gives down at 4.680 and up at 4.780.
		return new[] { At(sceneTime, "key " + Keys[lane] + " down"), At(sceneTime + hold, "key " + Keys[lane] + " up") };
	}

	/// <summary>
	/// The cast makes this call the IEnumerable overload rather than itself.
	/// </summary>
	private GameController Play(int song, float until, params string[] script) { return Play(song, until, (IEnumerable<string>)script); }

	private GameController Play(int song, float until, IEnumerable<string> script)
	{
		// The song number is stored before the scene loads. The returned controller is the first
		// live one Script finds.
		Codec.SetValue(L(15462), song);
		Run(L(13918), until, script.ToArray());
		return Script<GameController>();
	}

	private static int Count(GameController game, string field) { return Field<int>(game, field); }

	private static IEnumerable<string> PressAll(Chart chart, float holdTrails)
	{
		List<string> script = new List<string>();
		// For each note, column 0 is its time and column 2 its lane, and a positive column 1 marks
		// a trail that is held for holdTrails. For example, a note at time 1 is pressed at 4.68.
		for (int i = 0; i < chart.NoteCount(); i++) script.AddRange(Press(chart.GetNote(i, 0) + Lead, (int)chart.GetNote(i, 2), chart.GetNote(i, 1) > 0 ? holdTrails : 0.1f));
		return script;
	}

	[Fact]
	public void PlayingEveryNoteEndsOnResultsAndSavesTheRecord()
	{
		Chart chart = new GameObject("chart").AddComponent<Chart>();
		chart.Load(10, L(15827), 0);
		GameController game = Play(10, 28, PressAll(chart, 0.1f));
		Assert.Equal("Middle Ages", Text(L(15177)));
		// All 32 notes are hit: 32 appears twice, with 100, two zeros and a score of 340.
		Assert.Equal(new[] { "340", "32", "100", "32", "0", "0" }, new[] { 15024, 15015, 15023, 14996, 15000, 14990 }.Select(id => Text(L(id))));
		Assert.Equal(L(15601) + 4, game.multiplicador.text);
		Assert.Equal(340, Codec.LoadInt(L(15944) + 10 + L(15827)));
		Assert.Equal(340, RemoteSave.LoadInt(L(15944) + 10 + L(15827)));
		Assert.Equal(Codec.LoadString(L(15091) + L(15827)), RemoteSave.LoadString(L(15091) + L(15827)));
		Assert.Contains("[www] POST " + L(15838) + L(14399), Output);
		Assert.Equal(string.Empty, Codec.LoadString(L(14542)));
	}

	[Fact]
	public void HitWindowHasBothEdges()
	{
		foreach (float press in new[] { 4.48f, 4.53f, 4.84f, 4.88f })
		{
			Engine.Reset();
			GameController game = Play(1, 5.5f, Press(press, 0));
			// The first note of song 1 is best at 4.68, and only presses strictly between 4.5 and
			// 4.86 count. So 4.53 and 4.84 hit, while 4.48 and 4.88 are wrong marks.
			bool inside = press > 4.5f && press < 4.86f;
			Assert.Equal(inside ? 1 : 0, Count(game, "acertos"));
			Assert.Equal(inside ? 0 : 1, Count(game, "marcaErrada"));
		}
	}

	[Fact]
	public void PressWithNoNoteIsAWrongMarkAndANotePassedIsAMiss()
	{
		// The lane-2 press at 4.0 meets no note and becomes a wrong mark. The lane-0 press at 4.68
		// hits.
		GameController game = Play(1, 5.5f, Press(4.0f, 2).Concat(Press(4.68f, 0)));
		Assert.Equal(new[] { 1, 1, 0 }, new[] { Count(game, "acertos"), Count(game, "marcaErrada"), Count(game, "notasPerdidas") });
		Assert.Equal(L(15359) + 1, game.combo.text);
		// By 6.2 the note best at 5.68 has gone by unpressed, so it counts as a miss and the combo
		// drops to 0.
		RunOn(6.2f);
		Assert.Equal(1, Count(game, "notasPerdidas"));
		Assert.Equal(L(15359) + 0, game.combo.text);
		Assert.Equal(28, Count(game, "vida"));
	}

	[Fact]
	public void TouchInTheLowerHalfPressesTheLaneUnderIt()
	{
		// The touch at (200,100) hits the lane-0 note at 4.68. The touch at (640,500) presses
		// nothing, so the 5.68 note is a miss and not a wrong mark.
		GameController game = Play(1, 6.2f, "4.68 touch 200 100 began", "4.78 touch 200 100 ended", "5.68 touch 640 500 began", "5.78 touch 640 500 ended");
		Assert.Equal(new[] { 1, 1, 0 }, new[] { Count(game, "acertos"), Count(game, "notasPerdidas"), Count(game, "marcaErrada") });
	}

	[Fact]
	public void HeldTrailScoresUntilReleased()
	{
		Chart chart = new GameObject("chart").AddComponent<Chart>();
		chart.Load(1, L(15827), 0);
		// Each press is two events, so Take(10) keeps the first five notes, which matches the five
		// hits asserted below.
		GameController held = Play(1, 11, PressAll(chart, 1.3f).Take(10));
		float heldScore = Field<float>(held, "score");
		Engine.Reset();
		// The same five lanes are pressed with short holds, so the trails are let go early and
		// score less than the 25.4 of the held run.
		GameController released = Play(1, 9.3f, new List<string>(Press(1 + Lead, 0)).Concat(Press(2 + Lead, 1)).Concat(Press(3 + Lead, 2)).Concat(Press(4 + Lead, 1)).Concat(Press(5 + Lead, 0, 0.2f)));
		Assert.Equal("cinza", Find(L(15428)).renderer.material.name);
		RunOn(11);
		Assert.InRange(Field<float>(released, "score"), 25.01f, 25.2f);
		Assert.Equal(25.4f, heldScore, 3);
		Assert.Equal(5, Count(held, "acertos"));
	}

	[Fact]
	public void MissesEmptyingTheLifeBarGiveDefeat()
	{
		List<string> presses = new List<string>();
		// There are 17 lane-2 presses every 0.1 s, from 3.6 to 5.2, each held 0.04 s. The misses
		// they cause empty the life bar.
		for (int i = 0; i < 17; i++) presses.AddRange(Press(3.6f + 0.05f * i * 2, 2, 0.04f));
		GameController game = Play(1, 8.5f, presses);
		Assert.True(GameController.isPaused);
		Assert.True(Field<bool>(game, "derrota"));
		Assert.True(Find(L(15086)).guiText.enabled);
		Assert.Equal("15301", Find(L(15557)).GetComponent<Animator>().state);
	}

	[Fact]
	public void PauseThenContinueRestartsTheCountdownAndResumes()
	{
		GameController game = Play(1, 5.5f, new[] { "5 tap " + L(15618) });
		Assert.True(GameController.isPaused);
		Assert.True(game.pauseControlGO.activeSelf);
		float paused = Script<Musica>().GetDisplayTime();
		// Continue at 6 leaves the display time frozen and shows "2" at 7.2. Play resumes by 9.5.
		RunOn(7.2f, "6 tap " + L(15399));
		Assert.Equal(paused, Script<Musica>().GetDisplayTime());
		Assert.Equal("2", game.regressiva.text);
		RunOn(9.5f);
		Assert.False(GameController.isPaused);
		Assert.True(Script<Musica>().GetDisplayTime() > paused + 0.5f);
		RunOn(13, "10 tap " + L(15618), "11 tap " + L(15408));
		Assert.Contains("[load] " + L(15155), Output);
	}

	[Fact]
	public void PauseTooEarlyIsIgnoredAndRestartClearsTheStage()
	{
		// The tap at 3.9 is ignored, and the press at 1.2 counts nowhere, as the restart
		// assertions show.
		GameController game = Play(1, 4, Press(1.2f, 0).Concat(new[] { "3.9 tap " + L(15618) }));
		Assert.False(GameController.isPaused);
		RunOn(6.5f, Press(4.68f, 0).Concat(Press(5.0f, 2)).Concat(new[] { "6 tap " + L(15618) }).ToArray());
		Assert.True(GameController.isPaused);
		RunOn(7.5f, "7 tap " + L(15557));
		// After the restart tap, every counter returns to its start value: life 31, score 0 and an
		// empty note list.
		Assert.Equal(new[] { 0, 0, 31 }, new[] { Count(game, "acertos"), Count(game, "marcaErrada"), Count(game, "vida") });
		Assert.Equal(0f, Field<float>(game, "score"));
		Assert.Equal("0", game.pontos.text);
		Assert.Empty(Field<List<Transform>>(game, "notas"));
	}

	[Fact]
	public void SyncButtonsStayWithinThirteenAndSaveResumes()
	{
		GameController.SyncOffset = 12;
		// Starting from 12, two plus taps stop at 13. Further below, two minus taps from -12 stop
		// at -13.
		GameController game = Play(1, 7, new[] { "5 tap " + L(15618), "6 tap botaoSincMais", "6.5 tap botaoSincMais" });
		Assert.Equal(13, GameController.SyncOffset);
		Assert.Equal("13", Text("valorSinc"));
		GameController.SyncOffset = -12;
		RunOn(8, "7 tap botaoSincMenos", "7.5 tap botaoSincMenos");
		Assert.Equal(-13, GameController.SyncOffset);
		RunOn(12, "9 tap " + L(15163));
		Assert.Equal(-13, Codec.LoadInt(L(15718)));
		// After saving at -13, posicInstancia sits 13 × 0.02083, about 0.2708, past postemp.
		Assert.Equal(Field<float>(game, "postemp") + 13 * 0.02083f, Field<float>(game, "posicInstancia"), 4);
		Assert.False(GameController.isPaused);
	}

	[Fact]
	public void LowerScoreKeepsTheSavedRecord()
	{
		Codec.SetValue(L(15944) + 1 + L(15827), 1000);
		// One hit scores 5, which is below the stored 1000. So the local record stays, the remote
		// stays 0 and nothing is posted.
		Play(1, 22, Press(1 + Lead, 0));
		Assert.Equal("5", Text(L(15024)));
		Assert.Equal(1000, Codec.LoadInt(L(15944) + 1 + L(15827)));
		Assert.Equal(0, RemoteSave.LoadInt(L(15944) + 1 + L(15827)));
		Assert.DoesNotContain(Output, l => l.StartsWith("[www] POST"));
	}

	[Fact]
	public void ResultsContinueWithAdThenPlayAgainOrMenu()
	{
		Advertisement.Initialize("test", false);
		GameController game = Play(1, 23, new string[0]);
		Assert.True(GameController.isGameOver);
		// Tapping this button stores 5 under the key and shows an ad. The next tap, at the button
		// placed at x 0.73, replays with the miss count back at 0.
		RunOn(24, "23 tap " + L(15333));
		Assert.Equal(5, Codec.LoadInt(L(15314)));
		Assert.Contains("[ad] shown", Output);
		Assert.Equal(0.73f, Find(L(15373)).transform.position.x);
		RunOn(25, "24.5 tap " + L(15373));
		Assert.False(GameController.isGameOver);
		Assert.Equal(0, Count(game, "notasPerdidas"));
		Engine.Reset();
		game = Play(1, 23, new string[0]);
		RunOn(24, "23 tap " + L(15339));
		Assert.Equal(1, Codec.LoadInt(L(15314)));
		RunOn(27, "25 tap " + L(15472));
		Assert.Contains("[load] " + L(15155), Output);
	}
}
