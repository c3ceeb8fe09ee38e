using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Latency calibration and the two sync previews.</summary>
public class CalibrationTests : SceneTest
{
	private const float RunEnd = 38.5f;

	/// <summary>Presses and releases on an object over two frames.</summary>
	private static void TapNow(string name)
	{
		Vector3 at = Host.ScreenPoint(Find(name));
		Input.SetTouch(at, TouchPhase.Began);
		Engine.Step();
		Input.SetTouch(at, TouchPhase.Ended);
		Engine.Step();
	}

	/// <summary>
	/// Starts the clicks at 1 s, then taps the drum the given delays after each counted click it
	/// hears, as a player would, until the given time. A tap lands about two frames after it is due.
	/// </summary>
	private void TapAfterClicks(Func<int, float[]> delays, float until = RunEnd)
	{
		Run("ajustaAudio", 1);
		TapNow("btBateria");
		ajustaAudio calibration = Script<ajustaAudio>();
		float[] clicks = Field<float[]>(calibration, "tempoNota");
		bool[] heard = new bool[40];
		List<float> due = new List<float>();
		while (Time.realtimeSinceStartup < until)
		{
			for (int k = 0; k < 39; k++)
			{
				if (clicks[k] == 0 || heard[k] || !Field<bool>(calibration, "nota")) continue;
				heard[k] = true;
				due.AddRange(delays(k).Select(d => Time.realtimeSinceStartup + d));
			}
			if (due.Count > 0 && due.Min() <= Time.realtimeSinceStartup)
			{
				due.Remove(due.Min());
				TapNow("btBateria");
			}
			else Engine.Step();
		}
	}

	private const string NoDelay = "Não fo possível detectar \num delay confiável";

	[Fact]
	public void SteadyTapsGiveTheLatencyInFortyEighths()
	{
		Run("ajustaAudio", 1.6f, "1 tap btBateria");
		Assert.Equal(L(9162), Text("TextDelay"));
		Engine.Reset();
		TapAfterClicks(k => new[] { 0.22f });
		Assert.Equal(4, PlayerPrefs.GetInt("latencia"));
		Assert.StartsWith("Sua latencia é " + L(6024) + "0.2", Text(L(5949)));
		Assert.EndsWith(" segundos, 4ms", Text(L(5949)));
	}

	[Fact]
	public void TwentyTapsAreTooFewAndASecondTapInASlotIsDropped()
	{
		PlayerPrefs.SetInt("latencia", 7);
		TapAfterClicks(k => k == 0 ? new[] { 0.25f, 0.45f } : k < 20 ? new[] { 0.25f } : new float[0]);
		Assert.Contains("[log] Sobrescreveu batida", Output);
		Assert.Equal(NoDelay, Text(L(5949)));
		Assert.Equal(7, PlayerPrefs.GetInt("latencia"));
	}

	[Fact]
	public void ScatteredTapsFindNoReliableDelay()
	{
		TapAfterClicks(k => new[] { 0.05f + 0.06f * (k % 9) });
		Assert.Equal(NoDelay, Text(L(5949)));
		// Seventeen missed clicks leave unpaired slots, which must not form a cluster of their own.
		Engine.Reset();
		TapAfterClicks(k => k < 22 ? new[] { 0.05f + 0.06f * (k % 9) } : new float[0]);
		Assert.Equal(NoDelay, Text(L(5949)));
		Assert.Equal(0, PlayerPrefs.GetInt("latencia"));
	}

	[Fact]
	public void RestartClearsTheRunAndExitFades()
	{
		TapAfterClicks(k => k < 25 ? new[] { 0.25f } : new float[0], RunEnd + 1);
		Assert.True(Field<bool>(Script<ajustaAudio>(), "terminou"));
		RunOn(RunEnd + 2, (RunEnd + 1.2f).ToString(CultureInfo.InvariantCulture) + " tap " + L(6053));
		Assert.Equal("OK", Text("TextDelay"));
		Assert.False(Field<bool>(Script<ajustaAudio>(), "terminou"));
		Assert.Equal(0, Field<int>(Script<ajustaAudio>(), "c"));
		RunOn(RunEnd + 4, (RunEnd + 2.2f).ToString(CultureInfo.InvariantCulture) + " tap btBateria");
		Assert.Equal(L(6045), Text("TextDelay"));
		Engine.Reset();
		TapAfterClicks(k => new float[0], RunEnd + 1);
		RunOn(RunEnd + 3, (RunEnd + 1.2f).ToString(CultureInfo.InvariantCulture) + " tap sair");
		Assert.Contains("[load] _Darkness", Output);
	}

	[Fact]
	public void CubeSwingsWithASoundAtEachEndAndButtonsStepTheValue()
	{
		Run("verifSinc", 0.1f);
		AudioSource audio = Script<verifSinc>().audio;
		float min = 0, max = 0;
		int sounds = 0;
		bool was = false;
		while (Time.realtimeSinceStartup < 3.2f)
		{
			Engine.Step();
			min = Mathf.Clamp(Find("cubo").transform.position.x, -1, min);
			max = Mathf.Clamp(Find("cubo").transform.position.x, max, 1);
			if (audio.isPlaying && !was) sounds++;
			was = audio.isPlaying;
		}
		Assert.Equal(new[] { -0.25f, 0.25f }, new[] { min, max });
		Assert.Equal(2, sounds);
		Assert.Equal(L(5455), Find("marquinho").GetComponent<Animator>().state);
		Assert.Equal(L(5455), Find("sincroniza").GetComponent<Animator>().state);
		RunOn(4, "3.2 tap btn1", "3.4 tap btn1", "3.6 tap btn2", "3.8 touch 1024 144 began", "3.85 touch 10 10 moved", "3.9 touch 10 10 ended");
		Assert.Equal("1", Text("txtActualDalay"));
	}

	/// <summary>The cube's x when the sound starts in the sweep after the first.</summary>
	private float SoundAt(params string[] script)
	{
		Run("verifSinc2", 1.5f, script);
		Host host = new Host(new string[0]);
		AudioSource audio = Script<verifSinc2>().audio;
		audio.Stop();
		while (!audio.isPlaying && Time.realtimeSinceStartup < 5) host.Frame();
		return Find("cubo").transform.position.x;
	}

	[Fact]
	public void DelayPlaysTheSoundThatManySteps()
	{
		Assert.InRange(SoundAt(), 0.23f, 0.25f);
		Engine.Reset();
		Assert.InRange(SoundAt("0.2 tap btn1", "0.4 tap btn1", "0.6 tap btn1", "0.8 tap btn1", "1 tap btn2"), 0.25f - 3 / 48f - 0.02f, 0.25f - 3 / 48f);
		Assert.Equal("3", Text("txtActualDalay"));
	}

	[Fact]
	public void ToggleStopsAndRestartsTheSweep()
	{
		Run("verifSinc2", 1.2f, "1 tap bll");
		float x = Find("cubo").transform.position.x;
		RunOn(2);
		Assert.Equal(x, Find("cubo").transform.position.x);
		RunOn(2.5f, "2.1 tap bll");
		Assert.NotEqual(x, Find("cubo").transform.position.x);
	}
}
