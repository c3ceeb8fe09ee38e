using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>The song list, its update from the server and the friends' data.</summary>
public class ListTests : SceneTest
{
	private const string Key = "CHANGE_ME_DECRYPTION_KEY";
	private static readonly string Row0 = L(12635) + 0;

	private static string Encrypt(string text)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(text), key = Encoding.UTF8.GetBytes(Key);
		return Convert.ToBase64String(bytes.Select((b, i) => (byte)(b ^ key[i % key.Length])).ToArray());
	}

	private static string ListXml(bool marker)
	{
		return (marker ? "<!--<mES></mES>-->" : "") + "<m4mi>"
			+ "<r m=\"1\" n=\"Primeira\" c=\"0\" o=\"1\" p=\"0\" s=\"0\"/><r m=\"2\" n=\"Segunda\" c=\"0\" o=\"2\" p=\"0\" s=\"0\"/>"
			+ "<r m=\"3\" n=\"Terceira\" c=\"0\" o=\"3\" p=\"0\" s=\"0\"/><r m=\"4\" n=\"Quarta\" c=\"0\" o=\"10\" p=\"0\" s=\"0\"/>"
			+ "<r m=\"5\" n=\"Baixar\" c=\"1\" o=\"20\" p=\"0\" s=\"1\" l=\"0\"/></m4mi>";
	}

	/// <summary>A server whose list is newer than the built-in one, checked at a minute not yet seen.</summary>
	private void ServeList(bool marker)
	{
		Serve("games.example/app/musv1.php", "30");
		Serve("games.example/app/musv2.php", Encrypt(ListXml(marker)));
		PlayerPrefs.SetInt("maxmSL", (DateTime.Now.Minute + 30) % 60);
	}

	private static string Row(int i, int child) { return Text(L(12635) + i + "/" + L(child)); }

	private static void SaveRecord(int song, int score)
	{
		Codec.SetValue(L(15944) + song + L(15827), score);
		RemoteSave.SetValue(L(15944) + song + L(15827), score);
		Codec.SetValue(L(15091) + L(15827), "0.5");
		RemoteSave.SetValue(L(15091) + L(15827), "0.5");
		RemoteSave.Save();
	}

	[Fact]
	public void ListShowsTheRecordUnlocksARowAndATapPlaysTheSong()
	{
		SaveRecord(1, 15);
		Codec.SetValue(L(15944) + 1 + L(15827), 20);
		Codec.SetValue(L(15314), 5);
		Run(L(15155), 1);
		Assert.Equal(new[] { "10", "Kitty Cat Caper", "15" }, new[] { Row(0, 15462), Row(0, 12623), Row(0, 12617) });
		Assert.Equal("0", Row(3, 12617));
		Assert.Null(Find(L(12635) + 4));
		RunOn(3, "1.2 tap " + L(12496));
		Assert.Equal("Battle with Chimes", Row(4, 12623));
		Assert.Equal(new[] { 5, 4 }, new[] { Codec.LoadInt(L(14567)), Codec.LoadInt(L(15314)) });
		Assert.Equal("4", Text(L(12375)));
		RunOn(5, "3.5 tap " + Row0);
		Assert.Equal(new[] { 1, 0, 0 }, new[] { Codec.LoadInt(L(15462)), Codec.LoadInt(L(15471)), Codec.LoadInt(L(15615)) });
		Assert.Contains("[load] " + L(13918), Output);
		Assert.Equal(20, RemoteSave.LoadInt(L(15944) + 1 + L(15827)));
		RunOn(5.2f);
		Assert.Equal("Kitty Cat Caper", Script<Chart>().GetTitle());
	}

	[Fact]
	public void TooFewCoinsShowsTheMessageUntilItsButtonClosesIt()
	{
		Run(L(15155), 2, "1 tap " + L(12496));
		Assert.Equal(L(12377), Text(L(12383)));
		Assert.Null(Find(L(12635) + 4));
		Assert.Equal(-1, Field<int>(Script<menuMus>(), "selectedSong"));
		RunOn(4, "2.5 tap " + L(12157));
		Assert.Equal(0, Field<int>(Script<menuMus>(), "selectedSong"));
	}

	[Fact]
	public void DragScrollsWithinBoundsAndTheIndicatorsFollow()
	{
		Run(L(15155), 2, "1 touch 640 300 began", "1.1 touch 640 350 moved", "1.2 touch 640 350 ended");
		GameObject list = Find(L(12517));
		Assert.Equal(3f, list.transform.position.y, 3);
		Assert.Equal(3 * 0.1f + 0.74f, Find(L(12296)).transform.position.y, 3);
		RunOn(3, "2 touch 640 300 began", "2.1 touch 640 600 moved", "2.2 touch 640 600 ended");
		Assert.Equal(5.5f, list.transform.position.y, 3);
		Assert.Equal(5.5f * 0.1f + (-4 * 0.25f + 0.62f), Find(L(12527)).transform.position.y, 3);
	}

	[Fact]
	public void ModeButtonsSwitchAndSaveTheListMode()
	{
		Codec.SetValue(L(14567), 6);
		Run(L(15155), 2, "1 tap " + L(12117));
		Assert.Equal(2, Codec.LoadInt(L(12323)));
		RunOn(5);
		Assert.Equal(1f, Find(L(12351)).transform.localPosition.x);
		Restart();
		Codec.SetValue(L(12323), 0);
		Run(L(15155), 2, "1 tap " + L(12130));
		Assert.Equal(1, Codec.LoadInt(L(12323)));
	}

	[Fact]
	public void EscapeAndBackButtonLeaveTheList()
	{
		Run(L(15155), 2.5f, "1 key escape down", "1.1 key escape up");
		Assert.Contains("[load] " + L(13910), Output);
		Engine.Reset();
		Output.Clear();
		Run(L(15155), 2.5f, "1 tap " + L(12414));
		Assert.Contains("[load] " + L(13910), Output);
	}

	[Fact]
	public void ServedListIsSavedAndReadAtTheNextStart()
	{
		ServeList(true);
		Run(L(15155), 1);
		Assert.Equal(30, PlayerPrefs.GetInt("curmSL"));
		Assert.True(File.Exists(Path.Combine(Data, Codec.StringToMD5Hash("mus") + ".chi")));
		Assert.Equal("Baixar", Script<musListX>().GetCell(4, 1));
		Restart();
		Environment.SetEnvironmentVariable("UNITY_WEB", null);
		Run(L(15155), 1);
		Assert.Equal("Primeira", Row(0, 12623));
		Assert.Equal(5, Script<musListX>().GetRowCount());
	}

	[Fact]
	public void ServedListWithoutItsMarkerFallsBackToTheBuiltInList()
	{
		ServeList(false);
		Run(L(15155), 1);
		Assert.Equal(0, PlayerPrefs.GetInt("curmSL"));
		Assert.Equal(40, Script<musListX>().GetRowCount());
		Assert.Equal("Kitty Cat Caper", Row(0, 12623));
	}

	[Fact]
	public void DownloadableRowTriesTheServerAndShowsTheError()
	{
		ServeList(true);
		Run(L(15155), 1);
		Restart();
		Codec.SetValue(L(14567), 5);
		Run(L(15155), 3, "1 tap " + L(12635) + 4);
		Assert.Contains("[www] GET " + L(15838) + L(9537) + 20 + L(9386), Output);
		Assert.Equal(L(11875), Text(L(12383)));
	}

	[Fact]
	public void LoggedInWithABestOpensTheRankingPanel()
	{
		SaveRecord(1, 15);
		Codec.SetValue("fbLogado", "true");
		Codec.SetValue("idF", "me");
		Run(L(15155), 2, "1 tap " + Row0);
		GameObject panel = Script<menuMus>().rankPainelGO;
		Assert.Equal(1f, panel.transform.localScale.x);
		Assert.Equal("Kitty Cat Caper", Text(L(11181)));
		Assert.Contains("[www] POST " + L(15838) + L(14461), Output);
		Assert.NotNull(Find(L(9256) + 0));
		Assert.Contains(Output, l => l.StartsWith("[exception] NullReferenceException"));
		RunOn(3, "2.2 tap " + L(12556));
		Assert.Equal(0f, panel.transform.localScale.x);
		Assert.False(Field<bool>(Script<menuMus>(), "rankPanelOpen"));
	}

	[Fact]
	public void FriendsFileFillsTheLookupsAndJogDataReloadsIt()
	{
		Codec.SetValue("idF", "me");
		Codec.SetValue("nameF", "Eu");
		Codec.SetValue(L(14581), 9);
		string friends = Path.Combine(Directory.CreateDirectory(Data).FullName, Codec.Encode("idGF") + L(15780));
		File.WriteAllText(friends, "fb1;Ana;7/fb2;Bia;8/bad");
		string age = Path.Combine(Data, Codec.Encode("idGF_ana") + L(15780));
		File.WriteAllText(age, "");
		File.SetLastWriteTimeUtc(age, DateTime.UtcNow.AddMinutes(-125.5));
		Run(L(15155), 0.1f);
		Assert.Equal("Ana", GameStatus.GetFriendName("7"));
		Assert.Equal("Bia", GameStatus.GetFriendValue("fb2"));
		Assert.Equal("me", GameStatus.friendIdFB("9"));
		Assert.Equal("7,8,9", GameStatus.JoinFriendKeys());
		Assert.Equal(125, GameStatus.GetCacheAgeMinutes("ana"));
		Assert.Equal(1440, GameStatus.GetCacheAgeMinutes("ninguem"));
		Texture photo = new Texture2D(2, 2);
		GameStatus.CacheTexture("fb1", photo);
		GameStatus.CacheTexture("fb1", new Texture2D(3, 3));
		Assert.Same(photo, GameStatus.GetCachedTexture("fb1"));
		File.WriteAllText(friends, "fb3;Caio;7");
		Script<FacebookController>().jogData();
		Assert.Equal("Caio", GameStatus.GetFriendName("7"));
		Assert.Equal(string.Empty, GameStatus.GetFriendName("8"));
	}
}
