// Scene builders: one for each scene that holds a script, registered under the name the code
// loads it by. Each creates the objects its scripts find, with the public fields the scene would
// set (blank placeholders for art and sound), and lays the buttons apart so one tap hits one.
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

public static class Scenes
{
	/// <summary>
	/// Program.Main calls this before Engine.LoadLevel, so the scene named on the command line must
	/// be one of these eight names.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("menuPrincipal", Title);
		Engine.RegisterScene("inicio_scr", Difficulty);
		Engine.RegisterScene(L(15155), SongList);
		Engine.RegisterScene(L(13918), Play);
		Engine.RegisterScene(L(13728), Picker);
		Engine.RegisterScene("ajustaAudio", Calibration);
		Engine.RegisterScene("verifSinc", SyncPreview);
		Engine.RegisterScene("verifSinc2", SyncPreviewDelay);
	}

	/// <summary>
	/// Each id comes back as its own invariant decimal text, e.g. L(13918) is "13918", the same
	/// text the scripts get when they look up that id, so the names match.
	/// </summary>
	public static string L(int id) { return ResourceStringProvider.LookupString(id); }

	/// <summary>
	/// A null parent leaves the object at the root. Host.Dump prints a child as parent/name, so the
	/// parent chosen here also decides how its text is labelled.
	/// </summary>
	private static GameObject Obj(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// The named object must already exist and be active, since GameObject.Find's result is used at
	/// once; SongList calls this only after creating L(12351).
	/// </summary>
	private static Transform Find(string name) { return GameObject.Find(name).transform; }

	/// <summary>
	/// Makes one bare root object per id, in the given order, with no components.
	/// </summary>
	private static void Objs(params int[] ids)
	{
		foreach (int id in ids) Obj(L(id));
	}

	/// <summary>A GUITexture button at a viewport place, a tenth of the screen wide and high.</summary>
	private static GameObject Button(string name, float x, float y, Transform parent = null)
	{
		GameObject go = Obj(name, parent);
		// Placed by localPosition, so a child button's spot adds to its parent's: botaoFB under
		// Botoes at (0.43, 0.647) lands at x 0.43, y 0.447.
		go.transform.localPosition = new Vector3(x, y, 0);
		go.transform.localScale = new Vector3(0.1f, 0.1f, 1);
		go.AddComponent<GUITexture>();
		return go;
	}

	/// <summary>
	/// Each call makes its own object, so the many labels named nomeBotao are told apart only by
	/// their parents, which is how Dump's parent/name shows them.
	/// </summary>
	private static GUIText Label(string name, string text = "", Transform parent = null)
	{
		GUIText label = Obj(name, parent).AddComponent<GUIText>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Each call yields a separate AudioSource, so a scene that shares one passes the same returned
	/// object to several scripts.
	/// </summary>
	private static GameObject Sound(string name = "audioSrc")
	{
		GameObject go = Obj(name);
		go.AddComponent<AudioSource>().clip = Blank();
		return go;
	}

	/// <summary>
	/// 4410 samples at 44100 Hz on one channel is a tenth of a second; no samples are written, and
	/// the two false flags ask for a clip that is neither 3D nor streamed.
	/// </summary>
	private static AudioClip Blank() { return AudioClip.Create("blank", 4410, 1, 44100, false, false); }
	private static Texture2D Picture() { return new Texture2D(1, 1); }

	/// <summary>
	/// A camera 10 units back on z, facing objects at z 0. ScreenPoint reaches Camera.main only for
	/// objects whose GUITexture or GUIText gives no rect, so scenes without a camera can still be
	/// tapped on their GUITexture buttons.
	/// </summary>
	private static void Camera(float x, float y)
	{
		GameObject go = Obj("Main Camera");
		go.transform.position = new Vector3(x, y, -10);
		go.AddComponent<UnityEngine.Camera>();
	}

	/// <summary>The overlay and loading text ScreenFader finds.</summary>
	private static void Fader()
	{
		Obj(L(13747)).AddComponent<GUITexture>();
		Label(L(13758));
	}

	private static GameObject Status()
	{
		GameObject go = Obj("GameStatus");
		go.AddComponent<GameStatus>();
		return go;
	}

	/// <summary>
	/// Panel and sair are moved to x 10, so their children sit far outside the 0-1 range the other
	/// buttons use, e.g. botPT at x 10.3.
	/// </summary>
	public static void Title()
	{
		Fader();
		Status();
		GameObject audio = Sound();
		GameObject screen = Obj("inicio");
		screen.AddComponent<inicio>().audioSrc = audio;
		// Has both components: ScreenPoint checks GUITexture first and takes the tap spot from it,
		// while ShownText reports the GUIText.
		Button("botaoNao", 0.9f, 0.1f).AddComponent<GUIText>();
		Obj("logod51d");
		GameObject buttons = Obj("Botoes");
		buttons.transform.localPosition = new Vector3(0.43f, 0.647f, 1.21f);
		GameObject play = Button("botaoPlay", 0, 0, buttons.transform);
		botao start = play.AddComponent<botao>();
		play.AddComponent<ScreenFader>();
		start.nome = "INICIAR";
		start.nomeEN = "START";
		start.nomeES = "INICIO";
		// Only the play button's label is handed to its botao; botaoFB gets a nomeBotao label of
		// its own but no script.
		start.nomeBotao = Label("nomeBotao", "", play.transform);
		start.audioSrc = audio;
		Label("nomeBotao", "", Button("botaoFB", 0, -0.2f, buttons.transform).transform);
		GameObject panel = Obj("Panel");
		panel.transform.position = new Vector3(10, 0, 0);
		Button("botaoVoltar", 0.1f, 0.9f, panel.transform);
		Obj("botoesIdioma", panel.transform);
		Button("botPT", 0.3f, 0.25f, panel.transform);
		Button("botEN", 0.5f, 0.25f, panel.transform);
		Button("botES", 0.7f, 0.25f, panel.transform);
		foreach (string name in new[] { "nomeNao", "nomeVoltar", "botaoFecharInfo" }) Label("nomeBotao", "", Obj(name, panel.transform).transform);
		GameObject quit = Obj("sair");
		quit.transform.position = new Vector3(10, 0, 0);
		Button("sairSim", 0.28f, 0.5f, quit.transform);
		Label("nomeBotao", "", Button("sairNao", 0.72f, 0.5f, quit.transform).transform);
		Label("sairMsg", "", quit.transform);
		Obj("sairFundo", quit.transform);
		Label("carregandoTxt");
	}

	public static void Difficulty()
	{
		Fader();
		GameObject audio = Sound();
		GameObject screen = Obj("menuDif");
		menuDif menu = screen.AddComponent<menuDif>();
		screen.AddComponent<ScreenFader>();
		menu.escolhaES = Picture();
		menu.escolhaEN = Picture();
		menu.audioSrc = audio;
		Obj("escolhaNome").AddComponent<GUITexture>();
		Obj("FundoEscolhaDif");
		Button("botaoVoltarMenu", 0.1f, 0.9f);
		// Each row holds the object name, then the values given to nome, nomeEN and nomeES.
		string[,] names = { { "botaoFacil", "FÁCIL", "EASY", "FÁCIL" }, { "botaoMedio", "MÉDIO", "MEDIUM", "MEDIO" }, { "botaoDificil", "DIFÍCIL", "HARD", "DIFÍCIL" } };
		for (int i = 0; i < 3; i++)
		{
			// x = 0.3 + 0.2i places the three at 0.3, 0.5 and 0.7 on y 0.4, each two button widths
			// apart.
			GameObject go = Button(names[i, 0], 0.3f + 0.2f * i, 0.4f);
			botaoD b = go.AddComponent<botaoD>();
			b.nome = names[i, 1];
			b.nomeEN = names[i, 2];
			b.nomeES = names[i, 3];
			b.nomeBotao = Label("nomeBotao", "", go.transform);
			b.audioSrc = audio;
			b.som = Blank();
		}
	}

	/// <summary>A list row: number, title and score texts, and a box the touch raycasts to.</summary>
	private static GameObject Row(bool withTitle)
	{
		GameObject row = Obj("row");
		Obj(L(15462), row.transform).AddComponent<TextMesh>();
		if (withTitle) Obj(L(12623), row.transform).AddComponent<TextMesh>();
		Obj(L(12617), row.transform).AddComponent<TextMesh>();
		GameObject box = Obj(L(12331), row.transform);
		box.AddComponent<Renderer>().material = new Material();
		// A tap by name on this child aims at its position plus the collider's centre, which is
		// left at its default.
		box.AddComponent<BoxCollider>().size = new Vector3(20, 2, 1);
		return Engine.AsAsset(row);
	}

	public static void SongList()
	{
		Camera(0, -5);
		Obj(L(13736)).AddComponent<RawImage>();
		Obj(L(13713)).AddComponent<Text>();
		Status();
		GameObject audio = Sound();
		// menuMus, musListX, fadeUI and FacebookController share this object, so GetComponent from
		// any of them reaches the others.
		GameObject list = Obj(L(12517));
		Obj(L(15603), list.transform);
		menuMus menu = list.AddComponent<menuMus>();
		list.AddComponent<musListX>();
		list.AddComponent<fadeUI>();
		list.AddComponent<FacebookController>();
		menu.listaES = Picture();
		menu.listaEN = Picture();
		// Row runs three times, so musList, musListD and musListBot each get a separate row; only
		// musList's has the title text.
		menu.musList = Row(true);
		menu.musListD = Row(false);
		menu.musListBot = Row(false);
		menu.audioSrc = audio;
		menu.rankPainelGO = Obj("rankPainel");
		menu.rankObj = Engine.AsAsset(Obj("rankRow"));
		menu.rankFoto = Picture();
		Button(L(12414), 0.05f, 0.95f);
		Button(L(12388), 0.15f, 0.95f);
		// The list shows and hides these by local position: (0, 0, 0) in place, (1, 0, 0) off screen.
		GameObject unlock = Obj("unlock");
		unlock.transform.position = new Vector3(0.95f, 0.1f, 0);
		Button(L(12496), 0, 0, unlock.transform);
		Obj(L(12487), unlock.transform);
		GameObject chooser = Obj("modeChooser");
		chooser.transform.position = new Vector3(0.4f, 0.05f, 0);
		Obj(L(12351), chooser.transform);
		// Find needs the object made on the line above. The two buttons sit 0.1 to either side of
		// it, which with modeChooser at (0.4, 0.05) puts them at x 0.3 and 0.5.
		Button(L(12130), -0.1f, 0, Find(L(12351)));
		Button(L(12117), 0.1f, 0, Find(L(12351)));
		Button(L(12157), 0.3f, 0.5f);
		Button(L(11825), 0.7f, 0.5f);
		Button(L(13663), 0.5f, 0.3f);
		Button(L(11777), 0.8f, 0.95f);
		Button(L(11888), 0.9f, 0.95f);
		Obj(L(12296)).AddComponent<GUITexture>();
		Obj(L(9704)).AddComponent<GUITexture>();
		foreach (int id in new[] { 12375, 12494, 12383, 11094, 11167, 11228, 13268, 10964, 10790, 10774, 10758, 10399 }) Label(L(id));
		foreach (int id in new[] { 10608, 11193, 11181, 10511, 10593, 10431 }) Obj(L(id)).AddComponent<Text>();
		Obj(L(11005)).AddComponent<TextMesh>();
		foreach (int id in new[] { 12556, 12657, 12647 }) Obj(L(id)).AddComponent<UnityEngine.UI.Button>();
		Obj(L(9277)).AddComponent<RectTransform>().sizeDelta = new Vector2(250, 350);
		Obj(L(9249)).AddComponent<RectTransform>().sizeDelta = new Vector2(250, 350);
		Objs(12571, 13587, 11785, 9838, 12527, 12520, 12034, 12043, 12149, 9811, 9799, 15136, 13675, 11396, 11936, 11924, 11930, 12120, 12649);
	}

	/// <summary>A lane: its key, trail glow and particles, and its colour.</summary>
	private static Transform Lane(int number)
	{
		// The name is L(15821) with the number appended, so lane 1 is "158211"; Play builds lanes
		// 1 to 5.
		GameObject lane = Obj(L(15821) + number);
		lane.AddComponent<Frets>().cor = new Material();
		Obj(L(15816), lane.transform);
		Obj(L(15665), lane.transform).AddComponent<Renderer>();
		Obj(L(15674), lane.transform).AddComponent<ParticleSystem>();
		return lane.transform;
	}

	private static Text UiText(string name)
	{
		return Obj(name).AddComponent<Text>();
	}

	public static void Play()
	{
		Camera(0, 0);
		Fader();
		GameObject stage = Obj("GameController");
		GameController game = stage.AddComponent<GameController>();
		stage.AddComponent<Chart>();
		stage.AddComponent<Musica>();
		stage.AddComponent<ScreenFader>();
		// The object and its pool share the name L(15446); poolName is the key that SpawnPool's
		// Awake files the pool under in PoolManager.Pools.
		Obj(L(15446)).AddComponent<SpawnPool>().poolName = L(15446);
		GameObject note = Obj("nota");
		note.AddComponent<Nota>();
		Obj(L(15452), note.transform).AddComponent<Renderer>();
		game.nota = Engine.AsAsset(note);
		GameObject trail = Obj("rastro");
		trail.AddComponent<Renderer>();
		game.rastroGC = Engine.AsAsset(trail);
		GameObject message = Obj("msgFinal");
		Label(L(14490), "", message.transform);
		game.msgFinal = Engine.AsAsset(message);
		game.cinza = new Material { name = "cinza" };
		game.cinzaEsc = new Material();
		game.notaCor = new Material[5];
		// One note material per lane: the array runs 0 to 4 while the lanes are numbered 1 to 5.
		for (int i = 0; i < 5; i++)
		{
			game.notaCor[i] = new Material();
			Lane(i + 1);
		}
		game.audioSrc = Sound();
		game.audioErro = Sound("audioErro");
		game.sons = new AudioClip[7];
		for (int i = 0; i < 7; i++) game.sons[i] = Blank();
		game.multTxtr = new Sprite[11];
		for (int i = 0; i < 11; i++) game.multTxtr[i] = new Sprite();
		game.marcaTxtr = new[] { new Sprite(), new Sprite(), new Sprite() };
		game.listaTextura = new Texture[] { Picture(), Picture(), Picture() };
		game.multiplicador = UiText("multiplicador");
		game.combo = UiText("combo");
		game.pontos = UiText("pontos");
		game.regressiva = UiText("regressiva");
		game.texto = UiText("texto");
		game.canvasGO = Obj("Canvas");
		Obj(L(15652)).AddComponent<Image>();
		Obj(L(15643)).AddComponent<Image>();
		Obj(L(15638)).AddComponent<TextMesh>();
		Obj(L(15618)).AddComponent<UnityEngine.UI.Button>();
		Obj(L(15628)).AddComponent<Renderer>();
		Label(L(15725));
		Objs(15633, 15697, 15705, 15681, 15689, 15537, 15545, 15521, 15510, 15519, 15512, 15489, 15498, 15593, 15391, 15099, 15136, 15145, 14258, 15213, 15184);
		foreach (int id in new[] { 15066, 14901, 14895, 14873, 14963, 14945, 14912, 14777, 14725, 14823, 15086 }) Label(L(id));

		GameObject pause = Obj("pauseControl");
		game.pauseControlGO = pause;
		Button(L(15399), 0.3f, 0.6f, pause.transform);
		Button(L(15557), 0.5f, 0.6f, pause.transform);
		Button(L(15408), 0.7f, 0.6f, pause.transform);
		Button(L(15402), 0.9f, 0.6f, pause.transform);
		Button(L(15163), 0.5f, 0.15f, pause.transform);
		Button(L(15135), 0.7f, 0.15f, pause.transform);
		Button(L(15221), 0.9f, 0.15f, pause.transform);
		Label("valorSinc", "", pause.transform);
		// i = 0 builds botaoSincMais at x 0.6 with mais true, and i = 1 builds botaoSincMenos at x
		// 0.4 with mais false; both are handed the game's audioSrc.
		for (int i = 0; i < 2; i++)
		{
			GameObject go = Button(i == 0 ? "botaoSincMais" : "botaoSincMenos", i == 0 ? 0.6f : 0.4f, 0.35f, pause.transform);
			botaoSinc sync = go.AddComponent<botaoSinc>();
			sync.mais = i == 0;
			sync.audioSrc = game.audioSrc;
			sync.soundClip = Blank();
		}

		GameObject results = Obj("finalScreen");
		game.finalScreenGO = results;
		Obj(L(15173), results.transform);
		foreach (int id in new[] { 15177, 15024, 15015, 15023, 14996, 15000, 14990 }) Label(L(id), "", results.transform);
		// All five share the spot x 1.73, y 0.5, past the 0-1 range of the other buttons; as with
		// botaoNao, the GUITexture gives the tap spot and the GUIText the dumped text.
		foreach (int id in new[] { 15324, 15373, 15472, 15333, 15339 }) Button(L(id), 1.73f, 0.5f).AddComponent<GUIText>();
	}

	public static void Picker()
	{
		Camera(0, 0);
		Fader();
		GameObject screen = Obj("waveform");
		screen.AddComponent<GUITexture>();
		screen.AddComponent<AudioWaveFormVisualizer>();
		screen.AddComponent<ScreenFader>();
		Obj("waveR").AddComponent<GUITexture>();
		Obj("waveD").AddComponent<GUITexture>();
		foreach (string name in new[] { "tex_loading", "AnyInt", "tex_compreAgora", "tex_estadoSair", L(6910), L(7186) }) Label(name);
		Obj(L(7196)).AddComponent<GUITexture>();
		Objs(13204);
		Obj("QuadNavFull");
		Obj("ButtonFullPause");
		Obj("baranca");
		Button("rsArrowSeta", 0.9f, 0.1f);
		Button("btnConfirmRangeData", 0.9f, 0.3f);
		Button("confirmNavDone", 0.9f, 0.9f);
		GameObject system = Obj("System");
		system.AddComponent<GUITexture>();
		system.AddComponent<musSincText>();
	}

	public static void Calibration()
	{
		Fader();
		GameObject screen = Obj("ajustaAudio");
		screen.AddComponent<ajustaAudio>();
		screen.AddComponent<ScreenFader>();
		// The AudioSource sits on the script's own object here, not on a separate Sound object as
		// in Title, Difficulty and Play.
		screen.AddComponent<AudioSource>().clip = Blank();
		Label("TextDelay", "OK");
		Button("btBateria", 0.5f, 0.5f);
		Button("sair", 0.1f, 0.9f);
		Button(L(6053), 0.9f, 0.9f);
		foreach (string name in new[] { "focus", "relatorio", "textInst" }) Label(name);
		Label(L(5949));
		foreach (string name in new[] { "icon_metronomo", "cubo", "BG", "metronomo" }) Obj(name);
	}

	/// <summary>
	/// Shared by both sync previews: SyncPreview passes null and gets no middle button, while
	/// SyncPreviewDelay passes "bll" for one at x 0.5, between btn2 at 0.2 and btn1 at 0.8.
	/// </summary>
	private static void Preview(string toggle)
	{
		Obj("cubo");
		Button("btn1", 0.8f, 0.2f);
		Button("btn2", 0.2f, 0.2f);
		Label("txtActualDalay", "0");
		if (toggle != null) Button(toggle, 0.5f, 0.2f);
	}

	public static void SyncPreview()
	{
		GameObject screen = Obj("verifSinc");
		screen.AddComponent<verifSinc>();
		screen.AddComponent<AudioSource>().clip = Blank();
		Preview(null);
		Obj("sincroniza");
		Obj("marquinho");
	}

	public static void SyncPreviewDelay()
	{
		GameObject screen = Obj("verifSinc2");
		screen.AddComponent<verifSinc2>();
		screen.AddComponent<AudioSource>().clip = Blank();
		Preview("bll");
	}
}
