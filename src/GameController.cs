// Main: Controlador principal da fase do jogo

using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using PathologicalGames;
using UnityEngine.Advertisements;

/// <summary>
/// Runs one stage of a lane-based rhythm game. Start places the frets and buttons for the chosen
/// game mode, loads the chart and the track, and starts a countdown. FixedUpdate reads the music
/// clock, spawns chart notes ahead of time, moves them toward the hit zone, and judges hits,
/// misses, held trails and empty presses into score, combo, multiplier and life. Update turns keys
/// and touches into per-fret pressed flags and drives the pause, calibration and end-screen
/// buttons. The notas, cubos and rastrosNota lists are indexed together, and contagem == 4,
/// isPaused, isGameOver, playing and parado gate input and note motion. Coroutines handle the
/// countdown, end sequence, defeat screen, banner ad and online score upload.
/// </summary>
public class GameController : MonoBehaviour {
	/// <summary>
	/// Note prefab, spawned from the pool in cria at z pos2.
	/// </summary>
	public GameObject nota;
	/// <summary>
	/// Trail prefab, spawned in criaRastro and parented under a note that has a nonzero duration.
	/// </summary>
	public GameObject rastroGC;
	private float multPEX; //Comprimento do rastro por unidade de duracao da nota
	/// <summary>
	/// Calibration in steps of 0.02083 s that moves posicInstancia. Start loads it from Codec, and
	/// the pause-menu calibration button saves it. Being static, it keeps its value across scene
	/// loads when the saved value is zero.
	/// </summary>
	public static int SyncOffset;
	private List<Transform> notas; //Lista de objetos na tela
	private List<Transform> cubos; // Cubes das notas
	private List<Transform> rastrosNota; // Rastros das notas
	/// <summary>
	/// Current combo. Each hit adds 1 here and 1 to either sequenciaA (sorteio 2 or 3) or
	/// sequenciaB (sorteio 1), so on hits the three stay in step. A miss or empty press zeroes all
	/// three.
	/// </summary>
	private int sequencia;
	private int sequenciaA;
	private int sequenciaB;
	/// <summary>
	/// Last sequencia seen by the combo-text update, so the text is rewritten only when the combo
	/// changes.
	/// </summary>
	private int contaContador;
	/// <summary>
	/// Multiplier 1 to 4 chosen from the combo tier. multS holds the value last written to the
	/// multiplier text.
	/// </summary>
	private int multZera;
	private int multS;
	private float score; // Pontuacao  
	/// <summary>
	/// Rounded score last compared for the points text.
	/// </summary>
	private int scoreMostrado;
	/// <summary>
	/// Countdown digit. 4 means no countdown is running, and keyboard and touch lane input only run
	/// at 4.
	/// </summary>
	private int contagem;
	/// <summary>
	/// scoreTime, totalPforte and forteScore are three side tallies fed by sorteio on each hit and
	/// trail tick. Their rounded sum caps the score that is shown and saved.
	/// </summary>
	private float scoreTime;
	private float totalPforte;
	private float forteScore;
	/// <summary>
	/// Random 1, 2 or 3 from Random.Range(1, 4). It picks which combo half and which side tallies a
	/// hit or trail tick feeds.
	/// </summary>
	private int sorteio;
	/// <summary>
	/// Trail points earned in the latest tick, also added to one side tally.
	/// </summary>
	private float pontosRastro;
	/// <summary>
	/// Screen position of the last touch this frame, or (3000, 3000) when there is none. botaoSolto
	/// and the banner tap test read it.
	/// </summary>
	private Vector3 toqueAtual;
	/// <summary>
	/// Where the current touch began while paused or in game over. It is reset to (3000, 3000) once
	/// botaoSolto consumes or cancels it.
	/// </summary>
	private Vector3 toqueInicio;
	/// <summary>
	/// Music time after the smoothing in FixedUpdate. timeOld keeps the smoothed value from the
	/// previous step.
	/// </summary>
	private float time;
	private float timeOld;
	/// <summary>
	/// Z position a note should have this step, from its distance to its chart time.
	/// </summary>
	private float alvoZ;
	private int indiceNota; //Proxima nota a ser criada
	/// <summary>
	/// Spawn lead in seconds, added to music time to decide when a note is created and where it is
	/// drawn.
	/// </summary>
	private float posicInstancia;
	/// <summary>
	/// Lead derived from lane speed and calibration. postempOriginal keeps it before the saved
	/// float adjustment, and delay is measured against that.
	/// </summary>
	private float postemp;
	private float postempOriginal;
	/// <summary>
	/// True stops FixedUpdate from moving notes until CountdownRoutine finishes and clears it.
	/// </summary>
	private bool parado;
	/// <summary>
	/// Cleared when the final screen is shown, which stops all FixedUpdate gameplay. The replay
	/// path sets it again.
	/// </summary>
	private bool playing;
	public static bool isPaused; //Pausado?
	/// <summary>
	/// Whether the pause/control button and end-screen buttons respond. ativaControle sets it.
	/// </summary>
	private bool botaoAtivo;
	/// <summary>
	/// Set when life runs out. Reinicia and fechaPausa clear it.
	/// </summary>
	private bool derrota;
	/// <summary>
	/// True only on a frame where a touch ended while paused or in game over. botaoSolto needs it
	/// to accept a release.
	/// </summary>
	private bool toqueSolto;
	public GameObject msgFinal;
	public static bool isGameOver;
	/// <summary>
	/// Never set true here, so the "last second" dimming in FixedUpdate is checked on every step
	/// near the end.
	/// </summary>
	private bool ativaFinalScreen;
	/// <summary>
	/// Z at which notes spawn. At a distance of zero, alvoZ equals this value.
	/// </summary>
	private float pos2;
	private int nivel;
	private int faixa;
	/// <summary>
	/// Frame index of the trail flash animation, starting at 0 when the scene loads. 99 means it
	/// has finished.
	/// </summary>
	private int quadroFlash;
	/// <summary>
	/// Index into marcaTxtr for the life bar icon: 1 above 40, 0 from 21 to 40, 2 from 1 to 20.
	/// </summary>
	private int marcaVida;
	private int marcaMostrada;
	/// <summary>
	/// Screen proportion saved in PlayerPrefs. It narrows the camera viewport in Start.
	/// </summary>
	private float proporcao;
	/// <summary>
	/// Whether a banner or video ad is considered on screen.
	/// </summary>
	private bool bannerAtivo;
	/// <summary>
	/// Set 0.5 s after pausing. Until then, taps outside the pause menu do not open the banner.
	/// </summary>
	private bool toqueLiberado;
	/// <summary>
	/// Best combo this run, saved only while it equals sequenciaA + sequenciaB or is clamped to
	/// that sum.
	/// </summary>
	private int sequenciaMax;
	private int percentual;
	private int acertos;
	/// <summary>
	/// Count of presses that expired without hitting a note.
	/// </summary>
	private int marcaErrada;
	private int notasPerdidas;
	public UnityEngine.UI.Text multiplicador;
	public UnityEngine.UI.Text combo;
	public UnityEngine.UI.Text pontos;
	public UnityEngine.UI.Text regressiva;
	public UnityEngine.UI.Text texto;
	private Chart leitor;
	private Musica som;
	private ScreenFader openFade;
	/// <summary>
	/// Raw per-fret pressed state for this frame, built from keys or touches in Update.
	/// </summary>
	private bool[] Bpressed;
	/// <summary>
	/// Held state after setFret. IsFretHeld reads it to keep trails going.
	/// </summary>
	private bool[] acertaNota;
	/// <summary>
	/// Press edge per fret. It is set on press and stays valid for 0.07 s. A hit consumes it, and
	/// otherwise it counts as an empty press.
	/// </summary>
	private bool[] forteNota;
	/// <summary>
	/// Time.time at which each press edge expires: press time + 0.07 s.
	/// </summary>
	private float[] forteTimer;
	private int nFrets;
	private Transform[] fretTrans;
	/// <summary>
	/// Visual key under each fret. setFret raises it by 0.2 while held.
	/// </summary>
	private Transform[] keyTrans;
	/// <summary>
	/// Per-fret trail effect, shown while a held trail is being followed.
	/// </summary>
	private Renderer[] rastro;
	private ParticleSystem[] particles;
	/// <summary>
	/// Trail material per fret, taken from each fret's Frets component.
	/// </summary>
	private Material[] fretCor;
	public Material cinza;
	public Material cinzaEsc; // Cor cinza para os obstaculo errados
	public Material[] notaCor; //Cores para os quadros

	//Sons
	public GameObject audioSrc;
	/// <summary>
	/// Separate source for the error sound, so it does not cut off the clip on audioSrc.
	/// </summary>
	public GameObject audioErro;
	public AudioClip[] sons;

	// Multiplicador
	private Image multImagem;
	/// <summary>
	/// Combo milestone message, a TextMesh with an animation.
	/// </summary>
	private Transform msgCombo;
	private Transform barra;
	private Image multMarca;
	private Button controlButton;
	public Sprite[] multTxtr;
	public Sprite[] marcaTxtr;

	// Flash Rastro
	public Texture[] listaTextura;
	/// <summary>
	/// Material of the flash object. FixedUpdate swaps its texture once per step from listaTextura.
	/// </summary>
	private Material flashMat;

	/// <summary>
	/// Music start delay passed to som.BeginTrack. It equals postempOriginal − posicInstancia.
	/// </summary>
	private float delay;

	//Final Screen Score
	private float delayTouch;
	public GameObject finalScreenGO;

	//Control
	public GameObject pauseControlGO;
	public GameObject canvasGO; //Para mostrar o canvas
	/// <summary>
	/// True after a key press and false as soon as any touch is seen. While false, Bpressed is
	/// cleared each frame, so touches must set it again on every frame.
	/// </summary>
	private bool clickSense;

	//Call back Ad Unity
	private static Action<ShowResult> handleShowResult;

	/// <summary>
	/// The hit window is z between inicio (-15.5) and pos (-10.6). Notes whose z falls below inicio
	/// unhit count as missed.
	/// </summary>
	private float pos = -10.6f;
	private float inicio = -15.5f;
	/// <summary>
	/// Overwritten in Start with 16, 18 or 20 depending on game mode.
	/// </summary>
	private float velocidade = 20.0f;
	private string gamemode = ResourceStringProvider.LookupString(15827);
	private System.Globalization.NumberFormatInfo numberFormat = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
	private int vida = 31;
	private bool acertando = true;
	/// <summary>
	/// Time quantum of 1/48 s. It rounds note distances, steps the music clock, and converts
	/// durations into trail ticks.
	/// </summary>
	private float noteSize = 0.020833334f;
	private string idioma = ResourceStringProvider.LookupString(15825);
	private string urlServidor = ResourceStringProvider.LookupString(15838);

	void Start () {
		// The ratio replaces 0 only when a nonzero value was saved. Otherwise the camera rect is
		// left alone.
		if (PlayerPrefs.GetFloat(ResourceStringProvider.LookupString(15833)) != 0f) {
			proporcao = PlayerPrefs.GetFloat(ResourceStringProvider.LookupString(15833));
		}
		// A ratio from 6.5 to under 9 gives a camera viewport 90% tall. 9 or more gives 60%.
		if (proporcao >= 6.5f) {
			if (proporcao < 9f) {
				Camera.main.rect = new Rect(0, 0, 1, 0.9f);
			} else {
				Camera.main.rect = new Rect(0, 0, 1, 0.6f);
			}
		}
		// The ad banner is initialized hidden on every platform except the Windows editor.
		if (Application.platform != RuntimePlatform.WindowsEditor){AdBanner.Initialize(false);}
		// -------------------------------------
		idioma = PlayerPrefs.GetString (ResourceStringProvider.LookupString(15812)); //Recupera o idioma escolhido
		carregaTextos(idioma);
		
		// Autorotation stays off during play. Pausar turns it back on, and fechaPausa turns it off
		// again.
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		
		Screen.sleepTimeout = -1; //Fica sem entrar em stand by
		// -------------------------------------		
		leitor = GetComponent<Chart> (); //Le as informaçoes do Chart
		som = GetComponent<Musica> (); //Toca as Musicas
		openFade = GetComponent<ScreenFader> (); //Fade de transicao da cena
		//Listas para guardar virtualmente os objetos
		notas = new List<Transform>();
		cubos = new List<Transform>();
		rastrosNota = new List<Transform>();

		//Numero de Teclas/Frets
		nFrets = 5;

		// Every per-fret array is sized by nFrets (5). Modes with fewer lanes park the spare frets
		// at x 50 instead of shrinking the arrays.
		Bpressed = new bool[nFrets];
		acertaNota = new bool[nFrets];
		forteNota = new bool[nFrets];
		forteTimer = new float[nFrets];
		fretTrans = new Transform[nFrets];
		keyTrans = new Transform[nFrets];
		rastro = new Renderer[nFrets];
		particles = new ParticleSystem[nFrets];
		fretCor = new Material[nFrets];
		for (int i = 0; i < nFrets; i++) {
			Bpressed [i] = false;
			acertaNota [i] = false;
			forteNota [i] = false;
			// Each fret object is found by a base name plus a 1-based index. The key, trail and
			// particle objects are children found by name.
			fretTrans [i] = GameObject.Find (ResourceStringProvider.LookupString(15821)+(i+1)).transform;
			keyTrans[i] = fretTrans[i].Find(ResourceStringProvider.LookupString(15816)).transform;
			fretCor [i] = fretTrans [i].GetComponent<Frets>().cor;
			rastro[i] = fretTrans [i].transform.Find(ResourceStringProvider.LookupString(15665)).renderer;
			// Trail effects start hidden. FixedUpdate enables one when a held note starts.
			rastro[i].enabled = false;
			particles[i] = fretTrans[i].Find(ResourceStringProvider.LookupString(15674)).particleSystem;
		}
		//-----------------------------------------------------------------------------------------
		multImagem = GameObject.Find(ResourceStringProvider.LookupString(15652)).GetComponent<Image>();
		msgCombo = GameObject.Find(ResourceStringProvider.LookupString(15638)).transform;
		barra = GameObject.Find(ResourceStringProvider.LookupString(15633)).transform;
		multMarca = GameObject.Find(ResourceStringProvider.LookupString(15643)).GetComponent<Image>();
		controlButton = GameObject.Find(ResourceStringProvider.LookupString(15618)).GetComponent<Button>();
		
		//FLASH RASTRO -------------------------------------
		flashMat = GameObject.Find(ResourceStringProvider.LookupString(15628)).renderer.material; //Puxa o material do Rastro para efeito de flash
		
		// The control button opens the pause menu through playPauseGC and Pausar, which ignore it
		// while it is disabled.
		controlButton.onClick.AddListener(playPauseGC);
		
		// gamemode keeps its default when no mode string was saved.
		if(Codec.LoadString(ResourceStringProvider.LookupString(15730)) != string.Empty) {					
			gamemode = Codec.LoadString(ResourceStringProvider.LookupString(15730)); //Recupera o gamemode escolhido
		}
		
		// A saved zero leaves SyncOffset as it was, since the field is static.
		if(Codec.LoadInt(ResourceStringProvider.LookupString(15718)) != 0) {
			SyncOffset = Codec.LoadInt(ResourceStringProvider.LookupString(15718));
		}
		// Shows the current calibration value on screen.
		GameObject.Find(ResourceStringProvider.LookupString(15725)).guiText.text = string.Empty + SyncOffset;
		
		//////////////////GAMEMODE
		if(gamemode == ResourceStringProvider.LookupString(15827)) {
			
			//Posiciona as frets
			fretTrans[0].localPosition=new Vector3(1,0,1.5f);
			fretTrans[1].localPosition=new Vector3(4,0,1.5f);
			fretTrans[2].localPosition=new Vector3(7,0,1.5f);
			// Frets 3 and 4 go to x 50, out of view, so this mode plays three lanes 3 apart. The
			// unused play buttons and effect buttons below are parked at x 50 the same way.
			fretTrans[3].localPosition=new Vector3(50,0,1.5f);
			fretTrans[4].localPosition=new Vector3(50,0,1.5f);
			
			//Posiciona botoes para tocar
			GameObject.Find (ResourceStringProvider.LookupString(15697)).transform.localPosition = new Vector3 (-1.5f, 0, 8);
			GameObject.Find (ResourceStringProvider.LookupString(15705)).transform.localPosition = new Vector3 (1.5f, 0, 8);
			GameObject.Find (ResourceStringProvider.LookupString(15681)).transform.localPosition = new Vector3 (50f, 0, 8);
			GameObject.Find (ResourceStringProvider.LookupString(15689)).transform.localPosition = new Vector3 (50f, 0, 8);
			
			//Posiciona os botoes de controle
			GameObject.Find (ResourceStringProvider.LookupString(15537)).transform.localPosition = new Vector3(-4.8f, 0, 6.4f);
			GameObject.Find (ResourceStringProvider.LookupString(15545)).transform.localPosition = new Vector3(4.8f, 0, 6.4f);
			
			//Corta o background
			GameObject.Find(ResourceStringProvider.LookupString(15521)).transform.localScale = new Vector3(9.6f, 45, 8);
			
			//Reposiciona os botões de efeito da nota
			GameObject.Find(ResourceStringProvider.LookupString(15510)).transform.localPosition = new Vector3(-3f, 0.031f, -12f);
			GameObject.Find(ResourceStringProvider.LookupString(15519)).transform.localPosition = new Vector3(0f, 0.031f, -12f);
			GameObject.Find(ResourceStringProvider.LookupString(15512)).transform.localPosition = new Vector3(3f, 0.031f, -12f);
			GameObject.Find(ResourceStringProvider.LookupString(15489)).transform.localPosition = new Vector3(50f, 0.031f, -12f);
			GameObject.Find(ResourceStringProvider.LookupString(15498)).transform.localPosition = new Vector3(50f, 0.031f, -12f);
			
		} else if(gamemode == ResourceStringProvider.LookupString(15603)) {
			
			//Posiciona as frets
			fretTrans[0].localPosition=new Vector3(-0.125f,0,1.5f);
			fretTrans[1].localPosition=new Vector3(2.625f,0,1.5f);
			fretTrans[2].localPosition=new Vector3(5.375f,0,1.5f);
			fretTrans[3].localPosition=new Vector3(8.125f,0,1.5f);
			// Four lanes 2.75 apart. Only fret 4 is parked at x 50.
			fretTrans[4].localPosition=new Vector3(50,0,1.5f);
			
			//Posiciona botoes para tocar
			GameObject.Find (ResourceStringProvider.LookupString(15697)).transform.localPosition = new Vector3 (-2.75f, 0, 8);
			GameObject.Find (ResourceStringProvider.LookupString(15705)).transform.localPosition = new Vector3 (0, 0, 8);
			GameObject.Find (ResourceStringProvider.LookupString(15681)).transform.localPosition = new Vector3 (2.75f, 0, 8);
			GameObject.Find (ResourceStringProvider.LookupString(15689)).transform.localPosition = new Vector3 (50f, 0, 8);
			
			//Posiciona os botoes de controle
			GameObject.Find (ResourceStringProvider.LookupString(15537)).transform.localPosition = new Vector3(-5.7f, 0, 6.4f);
			GameObject.Find (ResourceStringProvider.LookupString(15545)).transform.localPosition = new Vector3(5.7f, 0, 6.4f);
			
			//Corta o background
			GameObject.Find(ResourceStringProvider.LookupString(15521)).transform.localScale = new Vector3(11.5f, 45, 8);
			
			//Reposiciona os botões de efeito da nota
			GameObject.Find(ResourceStringProvider.LookupString(15510)).transform.localPosition = new Vector3(-4.125f, 0.031f, -12f);
			GameObject.Find(ResourceStringProvider.LookupString(15519)).transform.localPosition = new Vector3(-1.375f, 0.031f, -12f);
			GameObject.Find(ResourceStringProvider.LookupString(15512)).transform.localPosition = new Vector3(1.375f, 0.031f, -12f);
			GameObject.Find(ResourceStringProvider.LookupString(15489)).transform.localPosition = new Vector3(4.125f, 0.031f, -12f);
			GameObject.Find(ResourceStringProvider.LookupString(15498)).transform.localPosition = new Vector3(50f, 0.031f, -12f);
		} else {
			//Posiciona as frets
			fretTrans[0].localPosition=new Vector3(-1,0,1.5f);
			// The default mode uses all five lanes, 2.5 apart, centred on x 4.
			fretTrans[1].localPosition=new Vector3(1.5f,0,1.5f);
			fretTrans[2].localPosition=new Vector3(4,0,1.5f);
			fretTrans[3].localPosition=new Vector3(6.5f,0,1.5f);
			fretTrans[4].localPosition=new Vector3(9,0,1.5f);
			
			//Posiciona botoes para tocar
			GameObject.Find (ResourceStringProvider.LookupString(15697)).transform.localPosition = new Vector3 (-3.75f, 0, 8);
			GameObject.Find (ResourceStringProvider.LookupString(15705)).transform.localPosition = new Vector3 (-1.25f, 0, 8);
			GameObject.Find (ResourceStringProvider.LookupString(15681)).transform.localPosition = new Vector3 (1.25f, 0, 8);
			GameObject.Find (ResourceStringProvider.LookupString(15689)).transform.localPosition = new Vector3 (3.75f, 0, 8);
			
			//Posiciona os botoes de controle
			GameObject.Find (ResourceStringProvider.LookupString(15537)).transform.localPosition = new Vector3(-6.4f, 0, 6.4f);
			GameObject.Find (ResourceStringProvider.LookupString(15545)).transform.localPosition = new Vector3(6.4f, 0, 6.4f);
			
			//Corta o background
			GameObject.Find(ResourceStringProvider.LookupString(15521)).transform.localScale = new Vector3(12.7f, 45, 8);
			
			//Reposiciona os botões de efeito da nota
			GameObject.Find(ResourceStringProvider.LookupString(15510)).transform.localPosition = new Vector3(-5f, 0.031f, -12f);
			GameObject.Find(ResourceStringProvider.LookupString(15519)).transform.localPosition = new Vector3(-2.5f, 0.031f, -12f);
			GameObject.Find(ResourceStringProvider.LookupString(15512)).transform.localPosition = new Vector3(0f, 0.031f, -12f);
			GameObject.Find(ResourceStringProvider.LookupString(15489)).transform.localPosition = new Vector3(2.5f, 0.031f, -12f);
			GameObject.Find(ResourceStringProvider.LookupString(15498)).transform.localPosition = new Vector3(5f, 0.031f, -12f);
			
		}
		
		// Empty text hides the countdown until CountdownRoutine writes a digit.
		regressiva.text = string.Empty;
		multiplicador.text = ResourceStringProvider.LookupString(15601);
		indiceNota = 0;

		contagem = 4; // Qdade de digitos na contagem regressiva

		time = 0;

		sequenciaMax = 0;
		percentual = 0;
		acertos = 0;
		marcaErrada = 0;
		notasPerdidas = 0;

		// Replaced just below by a per-mode value.
		postemp = 2.343f;
		
		//Distancia entre a borda e o alvo dividida pela velocidade
		if(gamemode == ResourceStringProvider.LookupString(15827)) {
			// Each lead is about 37.5 / velocidade: 37.5 / 16 ≈ 2.343, 37.5 / 18 ≈ 2.083, 37.5 /
			// 20 = 1.875.
			velocidade = 16;
			postemp= 2.343f;

		} else if(gamemode == ResourceStringProvider.LookupString(15603)) {
			velocidade = 18;
			postemp= 2.083f;

		} else {
			velocidade = 20;
			postemp= 1.875f;
		}
		postemp = postemp - 0.2f; //Offset inicial

		//Puxa a variavel calibração e ajusta a divisão original
		postemp = postemp - Codec.LoadInt(ResourceStringProvider.LookupString(15615))*0.02083f;
		// Captured after the integer calibration but before the saved float is added, so delay
		// reflects only the float setting and SyncOffset.
		postempOriginal = postemp;
		// Example: lead 1.875 − 0.2 = 1.675. With calibration 2, that is 1.675 − 0.04166 ≈ 1.633.
		// A saved float of 0.05 gives 1.683, and SyncOffset 1 then makes posicInstancia ≈ 1.662.
		postemp = postemp + Codec.LoadFloat(ResourceStringProvider.LookupString(15589));
		
		// Spawn lead time. SyncOffset shifts it in the same 0.02083 s steps and is saved and
		// reapplied from the pause menu.
		posicInstancia = postemp - SyncOffset*0.02083f;

		// Equals the z distance a note covers per second in the alvoZ formula: 48 steps of
		// velocidade / 50. At speed 20 that is 19.2 units, and criaRastro uses it for trail
		// length.
		multPEX = velocidade * 0.96f;
		pos2 = 24; // Posição para criar o objeto

		// Sets the pause-menu and result buttons to their starting animator states before play.
		GameObject.Find (ResourceStringProvider.LookupString(15593)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15582));
		GameObject.Find (ResourceStringProvider.LookupString(15557)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
		GameObject.Find (ResourceStringProvider.LookupString(15408)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
		GameObject.Find (ResourceStringProvider.LookupString(15399)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
		GameObject.Find (ResourceStringProvider.LookupString(15402)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
		GameObject.Find (ResourceStringProvider.LookupString(15391)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15367));
		GameObject.Find (ResourceStringProvider.LookupString(15373)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
		GameObject.Find (ResourceStringProvider.LookupString(15472)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));

		//Esconde a FinalScreen e PauseControlGO no começo
		finalScreenGO.SetActive(false);
		pauseControlGO.SetActive(false);

		//Define o delay de inicio da musica e do gameplay
		delay = (posicInstancia - postempOriginal) * -1;
		// Lets FixedUpdate run. parado is false by default, so notes can spawn during the
		// countdown once the chart is loaded.
		playing = true;

		// The control starts dimmed. FixedUpdate re-enables it once music time passes 1 s.
		ativaControle (0);

		nivel = Codec.LoadInt (ResourceStringProvider.LookupString(15462));
		faixa = Codec.LoadInt (ResourceStringProvider.LookupString(15471));
		// With SyncOffset 2 and a saved float of 0, delay = 2 × 0.02083 ≈ 0.042 s. A negative
		// value results when the float outweighs SyncOffset.
		som.BeginTrack (nivel, faixa, delay);
		// Chart columns as used here: 0 is the note time, 1 the duration (0 means no trail), 2 the
		// lane.
		leitor.Load(nivel, gamemode, faixa);
		
		// The initial countdown waits 1 s before the first digit, then CountdownRoutine calls
		// som.StartPlayback.
		StartCoroutine (CountdownRoutine (true));
	}

	/// <summary>
	/// Spawns chart note i on lane p with duration gpos. It picks x from the lane and mode, takes
	/// the note from the pool at z pos2, and adds a trail or a null slot. It then resets the hit
	/// state and appends to notas and cubos, so all three lists grow by one together.
	/// </summary>
	void cria(int i, int p, float gpos) { //Cria o objeto na tela
		float posX = 0f;
		// The x values match the effect buttons placed in Start for each mode. For example, lane 1
		// is at 0 in the three-lane mode and at -2.5 in the five-lane mode.
		if (p == 0) {
			if (gamemode == ResourceStringProvider.LookupString(15827)) {
				posX = -3f;
			} else if (gamemode == ResourceStringProvider.LookupString(15603)) {
				posX = -4.1f;
			} else {
				posX = -5f;
			}
		} else if (p == 1) {
			if (gamemode == ResourceStringProvider.LookupString(15827)) {
				posX = 0f;
			} else if (gamemode == ResourceStringProvider.LookupString(15603)) {
				posX = -1.375f;
			} else {
				posX = -2.5f;
			}
		} else if (p == 2) {
			if (gamemode == ResourceStringProvider.LookupString(15827)) {
				posX = 3f;
			} else if (gamemode == ResourceStringProvider.LookupString(15603)) {
				posX = 1.375f;
			} else {
				posX = 0f;
			}
		} else if (p == 3) {
			if (gamemode == ResourceStringProvider.LookupString(15603)) {
				posX = 4.1f;
			} else {
				posX = 2.5f;
			}
		} else if (p == 4) {
			posX = 5f;
		}
		// y 0.1 lifts the note slightly above the board.
		Vector3 position = new Vector3(posX,0.1f,pos2); 
		// Pooled objects are reused, so every field the judging reads is reset right after
		// spawning.
		Transform myGO=PoolManager.Pools[ResourceStringProvider.LookupString(15446)].Spawn(nota.transform,position,Quaternion.identity);
		criaRastro(myGO,gpos,p);
		Nota dadosNota=myGO.GetComponent<Nota>();
		dadosNota.qNota= p;//Passa para a nota qual é o seu numero em p
		dadosNota.acertada=0; // Inicia contando se a nota nao foi acertada.
		dadosNota.acertRastro=0;
		// A note without duration gets acertRastro 3, outside the 0/1/2 values the trail logic
		// moves through.
		if(gpos==0) {
			dadosNota.acertRastro=3;
		}
		
		// The cube child is found by name and recolored per lane. Its index in cubos matches the
		// note's index in notas.
		cubos.Add(myGO.transform.Find(ResourceStringProvider.LookupString(15452)));
		
		cubos[cubos.Count-1].renderer.material=notaCor[p]; //Colore o Cube
		
		// The name carries the chart index, and FixedUpdate strips the prefix and parses it back
		// to read the note's timing.
		myGO.name=ResourceStringProvider.LookupString(15431)+i;
		notas.Add(myGO); // adiciona o objeto criado na lista
	}
		
	/// <summary>
	/// Adds the note's trail, sized by duration, or a null placeholder when the duration is 0.
	/// </summary>
	void criaRastro(Transform myGO,float gpos,int num) { //Instancia o objeto "Rastro" da nota
		if(gpos==0) {
			// Keeps notas, cubos and rastrosNota index-aligned: a note without a trail still gets a
			// null slot here, so the i-th entry of each list belongs to the same note.
			rastrosNota.Add(null); //Manter os vetores na mesma posição. Se for nulo, pular depois.
			return;
		}
		// The trail comes from the same pool but is removed with Destroy in FixedUpdate and
		// Reinicia.
		Transform myRastro = PoolManager.Pools [ResourceStringProvider.LookupString(15446)].Spawn (rastroGC.transform, Vector3.zero, Quaternion.identity);
		// Example at speed 20: a 0.5 s note gives 19.2 × 0.5 = 9.6 units of trail.
		float comprimento=multPEX*gpos;
		// Scoring ticks in the trail: 0.5 / (1/48) = 24, minus 8 gives 16 ticks. Short notes can
		// round to zero or below, which then earn no tick points.
		myGO.GetComponent<Nota>().rastroQtd=(int)Mathf.Round(gpos/noteSize-8f);

		// Scale y is the length. After the 90° rotation it lies along the note's z axis.
		myRastro.localScale = new Vector3(0.2f,comprimento,0f);
		//Correcao dos filhos que ficavam virados para frente
		myRastro.Rotate(90,0,0);
		myRastro.parent=myGO.transform;
		// Offsetting by half the length puts one end of the trail at the note, with the rest
		// extending behind it.
		myRastro.localPosition=new Vector3(0,-0.07f,myRastro.localScale.y/2);
		myRastro.renderer.material = fretCor[num];
		myRastro.name = ResourceStringProvider.LookupString(15428);
		rastrosNota.Add (myRastro);
	}

	/// <summary>
	/// Counts contagem down from 4 and shows 3, 2, 1, one every 0.8 s, by restarting itself. It then
	/// resets contagem to 4 and starts the music. contagem == 4 means no countdown is running, and
	/// input checks rely on that.
	/// </summary>
	IEnumerator CountdownRoutine(bool inicial) {
		if (inicial) {
			if (contagem == 4) {
				yield return new WaitForSeconds(1f); //Acertar a musica com o tempo de preparacao
			}
		} else if (contagem == 4) {
			// A resume after pause waits 0.3 s before the first digit.
			yield return new WaitForSeconds(0.3f);
		}
		// contagem goes 4 → 3 → 2 → 1, showing each digit with a tick sound.
		contagem=contagem-1;
		regressiva.text = string.Empty + contagem;
		tocaSom(4);

		yield return new WaitForSeconds(0.8f);

		// While the digit is above 1, a fresh coroutine shows the next one. The call that showed 1
		// falls through to start play.
		if (contagem > 1) {
			StartCoroutine(CountdownRoutine(false));
			yield break;
		}
		if(finalScreenGO.activeSelf) {
			finalScreenGO.SetActive(false);
		}
		if(pauseControlGO.activeSelf) {
			pauseControlGO.SetActive(false);
		}
		// Restoring 4 reopens lane input in Update, and the flags below unpause the game.
		contagem=4;
		isPaused=false;
		isGameOver=false;
		ativaFinalScreen=false;
		regressiva.text = string.Empty;
		parado=false;
		// Playback resumes here, after Reinicia or a pause has stopped or paused the track.
		som.StartPlayback (); //Inicia a musica
	}

	/// <summary>
	/// modo 1 shows the control at full opacity and enables it. Any other value dims it to alpha
	/// 0.3 and disables it.
	/// </summary>
	void ativaControle(int modo) {
		float alfa;
		if (modo == 1) {
			alfa = 1f;
			botaoAtivo = true;
		} else {
			alfa = 0.3f;
			botaoAtivo = false;
		}
		ColorBlock cores = controlButton.colors;
		cores.normalColor = new Color(cores.normalColor.r, cores.normalColor.g, cores.normalColor.b, alfa);
		// The highlighted color reuses the normal color's RGB, so hovering changes only the alpha.
		cores.highlightedColor = new Color(cores.normalColor.r, cores.normalColor.g, cores.normalColor.b, alfa);
		controlButton.colors = cores;
	}
	
	/// <summary>
	/// Runs on the fixed step. It steps the flash animation, smooths the music clock, then spawns,
	/// moves, judges and removes notes, refreshes the HUD, and finally checks for expired presses.
	/// </summary>
	void FixedUpdate() { 
		//FLASH RASTRO
		if (quadroFlash != 99) {
			// After the last texture it sets 99 and hides the flash object, so this runs once per
			// scene load.
			if (quadroFlash >= listaTextura.Length) {
				quadroFlash = 99;
				GameObject.Find(ResourceStringProvider.LookupString(15628)).SetActive(false);
			} else {
				flashMat.SetTexture(ResourceStringProvider.LookupString(15437), listaTextura[quadroFlash]);
				quadroFlash++;
			}
		}

		// No notes move or get judged before the chart loads, while parado is set, or after the
		// final screen.
		if (!playing || parado || !leitor.IsLoaded()) {
			return;
		}

		time = som.GetDisplayTime (); //Pega o tempo em segundos da musica
		//Interpolacao de tempo para sincronizar as notas
		if (Mathf.Round (time * 100f) / 100f == Mathf.Round (timeOld * 100f) / 100f) {
			// The clock is smoothed against the last step. If the time rounded to 0.01 has not
			// changed, one noteSize is added. A jump of more than 0.03 takes one noteSize off. For
			// example, reading 1.00 twice makes the second read 1.0208.
			time = time + noteSize;
		} else if (time - timeOld > 0.03) {
			time = time - noteSize;
		}
		timeOld = time;

		// The pause button becomes usable once the music passes 1 s.
		if (!botaoAtivo && time > 1f && !isGameOver) {
			ativaControle(1);
		}

		//Cria os objetos
		if(indiceNota<leitor.NoteCount()){
			// Up to four notes are created per step, each once music time + 0.1 + posicInstancia
			// passes its chart time. With posicInstancia 1.675, a note at 5.0 s appears once time
			// exceeds 3.225.
			if(notas.Count<leitor.NoteCount()){
				for (int i=0; i<4; i++) {
					if (time + 0.1f + posicInstancia>leitor.GetNote(indiceNota,0)) { 
						cria(indiceNota,(int)leitor.GetNote(indiceNota,2),leitor.GetNote(indiceNota,1));
						indiceNota++;
						if(indiceNota>=leitor.NoteCount()){
							break;
						}
					}else{
						break;
					}
				}
			}
		}else{
			// In the last second before the chart's end time, the control is dimmed so pausing is
			// blocked.
			if (time + 1f > leitor.GetEndTime() && !ativaFinalScreen) {
				ativaControle(0);
			}
			// After the end time, this runs once, guarded by isGameOver. It saves the score
			// through Final and starts the ending.
			if (time > leitor.GetEndTime() && !isGameOver) { //acabou a musica
				isGameOver=true;
				ativaControle(0);
				som.ResetFlags ();
				// The rounded score is formatted and parsed back with the invariant number format
				// to get an int.
				Final (int.Parse(string.Empty + Mathf.Round(score), numberFormat), nivel, gamemode); // Salva o score final
				StartCoroutine (EndSequenceRoutine (true));
			}
		}

		//Mover as notas
		for(int i=0;i<notas.Count;i++){
			// Notes are handled in spawn order. Removing one shifts the rest, which the delete
			// step handles with i--.
			Nota dadosNota=notas[i].GetComponent<Nota>();
			int mnota= dadosNota.qNota;
			
			//Busca o numero correspondente da nota
			int numeroOBJ =int.Parse(notas[i].name.Replace (ResourceStringProvider.LookupString(15431), string.Empty));
			
			// Seconds past the spawn moment: 0 at spawn, growing as the music plays.
			float dist= time + posicInstancia - leitor.GetNote(numeroOBJ,0); //Distancia da nota
			// Floored to a multiple of noteSize, so positions move in whole quanta.
			dist=Round(dist);
			
			// Each quantum of distance moves the note velocidade / 50 toward the player. At speed
			// 20, one second is 48 × 0.4 = 19.2 units, so z goes from 24 to 4.8.
			alvoZ= pos2 + dist / noteSize * (velocidade / 50f) * -1f;
			
			// Notes only move toward the player. If alvoZ is behind the current z, for example
			// after the clock steps back, the note waits.
			if(notas[i].position.z > alvoZ) { //Mover a nota
				float corrigeNota = alvoZ - notas[i].position.z;
				Vector3 vTemp = new Vector3 (notas[i].position.x, notas[i].position.y, alvoZ);
				notas[i].position = vTemp;
				if(notas[i].position.z<-12&&leitor.GetNote(numeroOBJ,1)>0) {
					Vector3 scaleTempGM = rastrosNota[i].localPosition;
					// Past z -12 the trail's near end stays pinned where it crossed. The center
					// shifts back half the step and the length shrinks by the step, so the trail
					// looks eaten at that line.
					rastrosNota[i].localPosition = new Vector3 (scaleTempGM.x, scaleTempGM.y, scaleTempGM.z - corrigeNota / 2);

					Vector3 scaleTemp = rastrosNota[i].localScale;
					rastrosNota[i].localScale = new Vector3 (scaleTemp.x, scaleTemp.y + corrigeNota, scaleTemp.z);
				}
			}

			// A note can be hit only while its z is inside the window and it is not yet hit. A
			// press edge on its lane (forteNota) decides the hit.
			if(notas[i].position.z < pos && notas[i].position.z > inicio && dadosNota.acertada != 1) { //Nota dentro da area de acerto
				// The first note in list order inside the window on that lane takes the press
				// edge, so one press hits at most one note.
				if(forteNota[mnota]) {
					// sorteio 2 or 3 (two chances in three) feeds sequenciaA and sorteio 1 feeds
					// sequenciaB.
					sorteio = UnityEngine.Random.Range (1, 4);
					particles[mnota].Play();
					forteNota[mnota] = false;
					// Hides the note's cube by moving it off to x 100. Reinicia and the delete step
					// set it back to zero before the note returns to the pool.
					cubos[i].localPosition = new Vector3(100f, 0f,0f);
					
					//Acertou
					dadosNota.acertada = 1;
					sequencia=sequencia+1;
					if(sorteio>1){
						sequenciaA=sequenciaA+1;
					}else {
						sequenciaB=sequenciaB+1;
					}

					//Mensagens de combo
					if(sequencia==50) {
						// Milestone text at a combo of 50 and at every multiple of 100, in one of
						// two languages chosen by idioma.
						if(idioma == ResourceStringProvider.LookupString(15284)) {
							msgCombo.GetComponent<TextMesh>().text = ResourceStringProvider.LookupString(15281);
						} else {
							msgCombo.GetComponent<TextMesh>().text = ResourceStringProvider.LookupString(15265);
						}
						msgCombo.animation.Play();
					}
					if(sequencia%100==0) {
						if(idioma == ResourceStringProvider.LookupString(15284)) {
							msgCombo.GetComponent<TextMesh>().text = sequencia + ResourceStringProvider.LookupString(15262);
						} else {
							msgCombo.GetComponent<TextMesh>().text = sequencia + ResourceStringProvider.LookupString(15232);
						}
						msgCombo.animation.Play();
					}
					
					//Pontua baseado na sequencia
					if(sequencia<11 && sequenciaA+sequenciaB < 11) {
						// Tiers are counted after the increment. Hits 1–10 add 5, 11–20 add 10,
						// 21–30 add 15 and 31 on add 20, while sorteio spreads extra points over
						// the side tallies. For example, the 15th hit in a row adds 10 to score.
						if(sorteio==1) {
							scoreTime=scoreTime+2;
							totalPforte=totalPforte+3;
						}else if(sorteio==2) {
							scoreTime=scoreTime+1;
							forteScore=forteScore+4;
						}else if(sorteio==3) {
							forteScore=forteScore+3;
							totalPforte=totalPforte+2;
						}
						score=score+5;
					}else if(sequencia<21 && sequenciaA+sequenciaB < 21) {
						if(sorteio==1) {
							scoreTime=scoreTime+4;
							totalPforte=totalPforte+6;
						}else if(sorteio==2) {
							scoreTime=scoreTime+7;
							forteScore=forteScore+3;
						}else if(sorteio==3) {
							forteScore=forteScore+5;
							totalPforte=totalPforte+5;
						}
						score=score+10;
					} else if(sequencia<31 && sequenciaA+sequenciaB < 31) {
						if(sorteio==1) {
							scoreTime=scoreTime+11;
							totalPforte=totalPforte+4;
						}else if(sorteio==2) {
							scoreTime=scoreTime+2;
							forteScore=forteScore+13;
						}else if(sorteio==3) {
							forteScore=forteScore+8;
							totalPforte=totalPforte+7;
						}
						score=score+15;
					}else if(sequencia>30 && sequenciaA+sequenciaB > 30) {
						if(sorteio==1) {
							scoreTime=scoreTime+8;
							totalPforte=totalPforte+12;
						}else if(sorteio==2) {
							scoreTime=scoreTime+9;
							forteScore=forteScore+11;
						}else if(sorteio==3) {
							forteScore=forteScore+4;
							totalPforte=totalPforte+16;
						}
						score=score+20;
					}
					//Salva a sequencia mais alta toda vez que sobe
					if(sequenciaMax<sequencia) {
						// The best combo is updated only while it grows. It is clamped to
						// sequenciaA + sequenciaB.
						if(sequencia==sequenciaA+sequenciaB) {
							sequenciaMax = sequencia;
						} else if(sequencia>sequenciaA+sequenciaB) {
							sequenciaMax = sequenciaA+sequenciaB;
						}
					}

					// Counts hits for the final screen, where percentual = acertos × 100 / note
					// count.
					acertos++;
					// vida is the life bar, from 0 to 60. A hit adds 1 up to the cap, and each
					// miss or empty press takes 2 in perdeVida. A stage starts at 31.
					if(vida<60) { 
						vida++;
					}	
					// Redraws the bar after the life change.
					atualizaBarra();
					
					// A hit after a miss switches the music back to the full mix.
					if(!acertando){
						acertando=true;
						som.SetFullMix(acertando);
					}
				}
			} else {
				// Trail length in world units. The delete step waits until the note plus this
				// length has passed z -19.
				float multPEXZ = leitor.GetNote(numeroOBJ,1) * multPEX; 
				// acertada: 0 means untouched, 1 hit, 2 missed.
				if(dadosNota.acertada==0) {
					// An unhit note that drops below inicio counts as missed. Its trail turns
					// gray, and combo, life and the music mix react.
					if(notas[i].position.z < inicio){
						if(leitor.GetNote(numeroOBJ,1)>0) {
							rastrosNota[i].renderer.material = cinza; //rastro-cinza
						}
						
						//Perda da nota (rastro e nota)
						dadosNota.acertada = 2;
						sequencia = 0;
						sequenciaA = 0;
						sequenciaB = 0;
						notasPerdidas++;
						perdeVida();
						
						if(acertando) {
							acertando=false;
							som.SetFullMix(acertando);
						}
					}
				} else if(dadosNota.acertada==1&&dadosNota.acertRastro!=2&&leitor.GetNote(numeroOBJ,1)>0) {
					// After a hit on a note with duration, the trail is followed only while that
					// lane stays held.
					if(IsFretHeld(dadosNota.qNota)) {
						// On the first held step, acertRastro goes to 1 and the lane's trail
						// effect turns on.
						if(dadosNota.acertRastro == 0) {
							dadosNota.acertRastro = 1;
							rastro[mnota].enabled=true;
						}else {
							// Distance moved since the last recorded z, rounded to 0.01.
							float distMovida = Mathf.Round ((dadosNota.rastroAnt - notas [i].position.z) * 100f) / 100f;
							int ticks = 0;
							// With no previous z recorded, the check below fails and this step
							// only records the position.
							if(dadosNota.rastroAnt==0) {
								distMovida=velocidade/50;
							}
							
							if(dadosNota.rastroAnt!=0&&distMovida>0) {
								// Points start only past z -12.5, while the trail is longer than
								// 0.7 and has ticks left.
								if(notas[i].position.z<-12.5) {
									if(rastrosNota[i].localScale.y>0.7f&&dadosNota.rastroQtd>0) {
										// One tick per fixed-step movement of velocidade / 50. At
										// speed 20 (step 0.4), moving 0.8 gives 2 ticks, capped by
										// what the trail has left.
										ticks=(int)Mathf.Round(distMovida/(velocidade/50));
										sorteio = UnityEngine.Random.Range (1, 4);
										if(ticks>dadosNota.rastroQtd) {
											ticks=dadosNota.rastroQtd;
										}
										dadosNota.rastroQtd=dadosNota.rastroQtd-ticks;
										// Each tick adds 0.01, 0.02, 0.03 or 0.04 by combo tier.
										// The same amount goes to one side tally picked by
										// sorteio.
										if(sequencia<11 && sequenciaA+sequenciaB < 11) {
											pontosRastro=ticks*0.01f;
											score=score+ticks*0.01f;
										}else if(sequencia<21 && sequenciaA+sequenciaB < 21) {
											pontosRastro=ticks*0.02f;
											score=score+ticks*0.02f;
										}else if(sequencia<31 && sequenciaA+sequenciaB < 31) {
											pontosRastro=ticks*0.03f;
											score=score+ticks*0.03f;
										}else if(sequencia>30 && sequenciaA+sequenciaB > 30) {
											pontosRastro=ticks*0.04f;
											score=score+ticks*0.04f;
										}
										if(sorteio==1) {
											scoreTime=scoreTime+pontosRastro;
										}else if(sorteio==2) {
											totalPforte=totalPforte+pontosRastro;
										}else if(sorteio==3){
											forteScore=forteScore+pontosRastro;
										}
									}
								}
							}
							// Stores the current z for the next step's distance.
							dadosNota.rastroAnt=notas[i].position.z;
						}
					}else if(dadosNota.acertRastro == 1) {
						// Letting go ends the trail for good. The effect turns off, the trail
						// turns gray, and acertRastro 2 stops further points.
						rastro[mnota].enabled=false;
						dadosNota.acertRastro = 2;
						rastrosNota[i].renderer.material = cinza;
					}
					
					//Acabou o Rastro
					if(rastrosNota[i].localScale.y<0.1f&&dadosNota.acertRastro!=2) {
						// A trail shorter than 0.1 counts as finished even while held.
						rastro[mnota].enabled=false;
						dadosNota.acertRastro = 2;
					}
				}
				
				//Delete
				if(notas[i].transform.position.z + multPEXZ < -19) {
					// Cubes hidden at x 100 on hit are put back before the note returns to the
					// pool for reuse.
					cubos[i].localPosition=new Vector3(0,0,0);
					// The note returns to the pool, while the trail below is destroyed.
					PoolManager.Pools[ResourceStringProvider.LookupString(15446)].Despawn(notas[i]);//Os filhos serão todos despawned juntos
					if(multPEXZ>0) {
						Destroy(rastrosNota[i].gameObject);
					}
					//Também temos que destruir da lista
					notas.RemoveAt(i);
					cubos.RemoveAt(i);
					rastrosNota.RemoveAt(i);
					// The same index is removed from all three lists to keep them aligned, and i
					// is stepped back so the next note is not skipped.
					i--;
				}
			}
			
			//Texto do combo
			if(sequencia!=contaContador) {
				// These HUD updates sit inside the note loop. contaContador, multS and
				// scoreMostrado record what was last shown, so later passes in the same step
				// change nothing. The combo shown never exceeds sequenciaA + sequenciaB.
				if(sequencia==sequenciaA+sequenciaB) {
					combo.text = ResourceStringProvider.LookupString(15359)+sequencia;
				} else if(sequencia>sequenciaA+sequenciaB) {
					combo.text = ResourceStringProvider.LookupString(15359)+(sequenciaA+sequenciaB);
				}
			}	
			contaContador = sequencia;

			// Multiplier sprite by tier. Combo 0–10 uses multTxtr[combo]. 11–20 uses multTxtr[20 −
			// combo], counting 9 down to 0. 21–30 uses multTxtr[combo − 20]. 31 and over set
			// multTxtr[10] once. multZera steps up at 10, 20 and 30.
			if(sequencia<11&&sequenciaA+sequenciaB<11) {
				multImagem.sprite = multTxtr[sequencia];
				multZera=1;
				if(sequencia==10) {
					multZera=2;
				}
			}else if(sequencia<21 && sequenciaA+sequenciaB < 21) {
				// For example, a combo of 15 shows multTxtr[5] with multiplier 2.
				multImagem.sprite = multTxtr[20-sequencia];
				multZera=2;
				if(sequencia==20) {
					multZera=3;
				}
			}else if(sequencia<31 && sequenciaA+sequenciaB < 31) {
				multImagem.sprite = multTxtr[sequencia-20];
				multZera=3;
				if(sequencia==30) {
					multZera=4;
				}
			}else if(sequencia>30 && sequenciaA+sequenciaB > 30 && multZera != 4) {
				multImagem.sprite = multTxtr[10];
				multZera=4;
			}

			//Texto do multiplicador
			if(multS!=multZera) {
				if(multZera!=1) {
					multiplicador.text = ResourceStringProvider.LookupString(15601)+multZera;
				} else {
					multiplicador.text = ResourceStringProvider.LookupString(15601);
				}
			} 
			multS=multZera;	

			//Texto do ponto
			if(scoreMostrado!=Mathf.Round(score)) {
				if(Mathf.Round(score)>Mathf.Round(scoreTime+totalPforte+forteScore)) {
					pontos.text = string.Empty + Mathf.Round(scoreTime+totalPforte+forteScore);
				} else {
					pontos.text = string.Empty + Mathf.Round(score);
				}
			} 
			scoreMostrado=(int)Mathf.Round(score); 
		}
				
		//Verificacao do toque sem nota
		for(int i=0;i<nFrets;i++){
			// A press edge not used by a hit within 0.07 s counts as an empty press. It resets the
			// combo, costs life, plays the error sound and drops the full mix.
			if(forteTimer [i] < Time.time) {
				if(forteNota [i]) {
					sequencia=0;
					sequenciaA=0;
					sequenciaB=0;
					marcaErrada++;
					perdeVida();
					tocaErro();
					if(acertando) {
						acertando=false;
						som.SetFullMix(acertando);
					}
				}
				// Expired edges are cleared whether or not they counted.
				forteNota [i] = false;
			}
		}
	}
	
	/// <summary>
	/// Takes 2 life while vida is above 0. From the starting 31 and no hits, 16 misses reach -1,
	/// and the next one starts DefeatRoutine.
	/// </summary>
	void perdeVida() {
		if (vida > 0) {
			vida = vida - 2;
		} else {
			StartCoroutine (DefeatRoutine ());
			derrota = true;
		}
		atualizaBarra ();
	}
	
	void atualizaBarra() {
		// At vida 0 or below no branch matches, so the icon keeps its last index.
		if (vida > 40) {
			marcaVida = 1;
		} else if (vida > 20) {
			marcaVida = 0;
		} else if (vida > 0) {
			marcaVida = 2;
		}
		// Bar height follows life: y = -61 + vida * 3.5. At the starting 31 that is 47.5; full at
		// 60 it is 149.
		barra.localPosition=new Vector3(barra.localPosition.x,-61f+ vida*3.5f,0);
		// The sprite is swapped only when the index changes.
		if(marcaMostrada != marcaVida) {
			multMarca.sprite = marcaTxtr[marcaVida];
		}
		marcaMostrada = marcaVida;
	}

	/// <summary>
	/// Runs every frame. It reads keys and touches into Bpressed while play is live, handles
	/// end-screen and pause-menu buttons on touch release, and finally applies Bpressed through
	/// setFret.
	/// </summary>
	void Update() {
		//Teclado
		if (!isPaused && contagem == 4 && !isGameOver) {
			// Five key names, one per lane, from ResourceStringProvider. Key down or up sets or
			// clears that lane's flag.
			int[] teclas = { 15827, 15357, 15355, 15353, 15335 };
			for (int i = 0; i < teclas.Length; i++) {
				string tecla = ResourceStringProvider.LookupString(teclas[i]);
				if (Input.GetKeyDown(tecla)) {
					clickSense = true;
					Bpressed[i] = true;
				} else if (Input.GetKeyUp(tecla)) {
					Bpressed[i] = false;
				}
			}
		}
		// In touch mode the flags are wiped each frame and rebuilt only from touches currently
		// down.
		if (!clickSense) {
			for (int i = 0; i < nFrets; i++) {
				Bpressed[i] = false;
			}
		}

		//Toque
		toqueAtual = new Vector3(3000f, 3000f, 0f);
		// toqueAtual ends up as the position of the last touch in the list this frame.
		for (int t = 0; t < Input.touchCount; t++) {
			// Any touch switches back to touch mode, so keyboard flags are cleared from the next
			// frame.
			clickSense = false;
			Touch toque = Input.GetTouch(t);
			toqueAtual = toque.position;
			if (toque.phase == TouchPhase.Began || toque.phase == TouchPhase.Moved || toque.phase == TouchPhase.Stationary) {
				if (!isPaused && contagem == 4 && !isGameOver) {
					// Touches map to world space at depth 10. Only the lower half (y below 0)
					// inside the mode's width counts as a lane press.
					Vector3 mundo = Camera.main.ScreenToWorldPoint(new Vector3(toque.position.x, toque.position.y, 10f));
					// The lane test does not use r, so each pass sets the same flag.
					for (int r = 0; r < nFrets; r++) {
						// Three-lane bands: x below -2.2, below 2.6, else lane 2. Four lanes split
						// at -4.4, 0 and 4.4. Five lanes split at -5.5, -1.85, 1.85 and 5.5, so x
						// = 3 presses lane 3.
						if (gamemode == ResourceStringProvider.LookupString(15827)) {
							if (mundo.y < 0f && mundo.x > -9f && mundo.x < 9f) {
								if (mundo.x < -2.2f) {
									Bpressed[0] = true;
								} else if (mundo.x < 2.6f) {
									Bpressed[1] = true;
								} else {
									Bpressed[2] = true;
								}
							}
						} else if (gamemode == ResourceStringProvider.LookupString(15603)) {
							if (mundo.y < 0f && mundo.x > -11f && mundo.x < 11f) {
								if (mundo.x < -4.4f) {
									Bpressed[0] = true;
								} else if (mundo.x < 0f) {
									Bpressed[1] = true;
								} else if (mundo.x < 4.4f) {
									Bpressed[2] = true;
								} else {
									Bpressed[3] = true;
								}
							}
						} else if (mundo.y < 0f && mundo.x > -12f && mundo.x < 12f) {
							if (mundo.x < -5.5f) {
								Bpressed[0] = true;
							} else if (mundo.x < -1.85f) {
								Bpressed[1] = true;
							} else if (mundo.x < 1.85f) {
								Bpressed[2] = true;
							} else if (mundo.x < 5.5f) {
								Bpressed[3] = true;
							} else {
								Bpressed[4] = true;
							}
						}
					}
				}
			}
			// While paused or in game over, the begin position and a release flag are recorded for
			// botaoSolto.
			if (isPaused || isGameOver) {
				if (toque.phase == TouchPhase.Began) {
					toqueInicio = toqueAtual;
				}
				toqueSolto = false;
				if (toque.phase == TouchPhase.Ended) {
					toqueSolto = true;
				}
			}
		}

		// End-screen buttons work only after EndSequenceRoutine re-enables the control.
		if (!isPaused && botaoAtivo) {
			if (isGameOver) {
				// Continue with an ad adds 5 to the stored counter when an ad is ready and shows
				// it, or adds 1 when none is ready. Either way the replay and menu buttons slide
				// in.
				if (botaoSolto(15333, false)) { //Continuar com anuncio
					GameObject.Find(ResourceStringProvider.LookupString(15333)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
					GameObject.Find(ResourceStringProvider.LookupString(15339)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
					int valor = Codec.LoadInt(ResourceStringProvider.LookupString(15314));
					if (Advertisement.IsReady()) {
						Codec.SetValue(ResourceStringProvider.LookupString(15314), valor + 5);
						ShowOptions opcoes = new ShowOptions();
						// The callback delegate is created once and reused by every ad request.
						if (handleShowResult == null) {
							handleShowResult = HandleShowResult;
						}
						opcoes.resultCallback = handleShowResult;
						Advertisement.Show(null, opcoes);
						bannerAtivo = true;
					} else {
						Codec.SetValue(ResourceStringProvider.LookupString(15314), valor + 1);
					}
					mostraBotoesFinais();
				}
				if (botaoSolto(15339, false)) {
					GameObject.Find(ResourceStringProvider.LookupString(15333)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
					GameObject.Find(ResourceStringProvider.LookupString(15339)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
					int valor = Codec.LoadInt(ResourceStringProvider.LookupString(15314));
					Codec.SetValue(ResourceStringProvider.LookupString(15314), valor + 1);
					mostraBotoesFinais();
				}
				if (botaoSolto(15373, true)) { //Jogar de novo
					// Replay hides the banner and runs the reset branch of EndSequenceRoutine,
					// which ends in Reinicia.
					StartCoroutine(BannerRoutine(false));
					GameObject.Find(ResourceStringProvider.LookupString(15373)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15307));
					StartCoroutine(EndSequenceRoutine(false));
				}
				// Menu hides the banner only if one is flagged as shown, then fades to the menu
				// scene.
				if (botaoSolto(15472, true)) { //Menu
					if (bannerAtivo) {
						StartCoroutine(BannerRoutine(false));
					}
					GameObject.Find(ResourceStringProvider.LookupString(15472)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15307));
					openFade.FadeToLevel(ResourceStringProvider.LookupString(15155));
				}
			}
		} else if (isPaused) {
			// Pause-menu buttons only work while the pause panel is active.
			if (pauseControlGO.activeSelf) {
				// Resume closes the menu, dims the control, and counts down again before the music
				// resumes.
				if (botaoSolto(15399, true)) { //Continuar
					StartCoroutine(BannerRoutine(false));
					fechaPausa();
					ativaControle(0);
					StartCoroutine(CountdownRoutine(false));
				}
				if (botaoSolto(15557, true)) { //Reiniciar
					StartCoroutine(BannerRoutine(false));
					isPaused = false;
					fechaPausa();
					// parado stops note motion until the countdown started by Reinicia clears it.
					parado = true;
					Reinicia();
				}
				if (botaoSolto(15408, true)) { //Menu
					GameObject.Find(ResourceStringProvider.LookupString(15408)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15307));
					openFade.FadeToLevel(ResourceStringProvider.LookupString(15155));
				}
				if (botaoSolto(15402, true)) { //Ajustes
					tocaSom(6);
					GameObject.Find(ResourceStringProvider.LookupString(15557)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
					GameObject.Find(ResourceStringProvider.LookupString(15408)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
					GameObject.Find(ResourceStringProvider.LookupString(15399)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
					GameObject.Find(ResourceStringProvider.LookupString(15402)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
					StartCoroutine(MenuTransitionRoutine());
				}
				// Saving calibration stores SyncOffset, applies it to posicInstancia, closes the
				// menu and counts down to resume.
				if (botaoSolto(15163, true)) { //Salva a calibracao e continua
					GameObject.Find(ResourceStringProvider.LookupString(15163)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
					GameObject.Find(ResourceStringProvider.LookupString(15136)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15367));
					GameObject.Find(ResourceStringProvider.LookupString(15391)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15367));
					GameObject.Find(ResourceStringProvider.LookupString(15145)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15367));
					Codec.SetValue(ResourceStringProvider.LookupString(15718), SyncOffset);
					// Recomputes the spawn lead from the saved SyncOffset, the same formula as in
					// Start, so the new calibration works at once.
					posicInstancia = postemp - SyncOffset * 0.02083f;
					StartCoroutine(BannerRoutine(false));
					fechaPausa();
					ativaControle(0);
					StartCoroutine(CountdownRoutine(false));
				}
				// Plays the menu sound and swaps the settings panel animations back.
				if (botaoSolto(15135, true)) {
					tocaSom(6);
					GameObject.Find(ResourceStringProvider.LookupString(15145)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15367));
					GameObject.Find(ResourceStringProvider.LookupString(15391)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15104));
				}
				// Fades to another scene picked by name.
				if (botaoSolto(15221, true)) {
					GameObject.Find(ResourceStringProvider.LookupString(15221)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15307));
					openFade.FadeToLevel(ResourceStringProvider.LookupString(15225));
				}
			}
			// Once toqueLiberado is set, a tap below the menu area or beyond x ±14 in world space
			// shows the banner, unless one is already flagged.
			if (isPaused && toqueLiberado && toqueAtual.x < 2900f) {
				Vector3 mundo = Camera.main.ScreenToWorldPoint(new Vector3(toqueAtual.x, toqueAtual.y, 10f));
				if ((mundo.y < -0.35f || mundo.x < -14f || mundo.x > 14f) && !bannerAtivo) {
					StartCoroutine(BannerRoutine(true));
				}
			}
		}

		// setFret ignores calls that do not change a lane's held state, so this runs cheaply every
		// frame.
		for (int i = 0; i < nFrets; i++) {
			setFret(i, Bpressed[i]);
		}
	}

	/// <summary>
	/// Reports one release for a GUI button. The touch must have started on it. Moving off it
	/// clears toqueInicio, and the release frame must have toqueSolto set. comEspera adds a 0.3 s
	/// real-time debounce. Success resets toqueInicio, so later checks in the same frame see the
	/// sentinel.
	/// </summary>
	bool botaoSolto(int nomeId, bool comEspera) { //Verifica se o toque comecou e terminou sobre o botao
		GUITexture botao = GameObject.Find(ResourceStringProvider.LookupString(nomeId)).guiTexture;
		// Covers the frames with no touch, where toqueInicio holds the (3000, 3000) sentinel.
		if (!botao.HitTest(toqueInicio)) {
			return false;
		}
		if (!botao.HitTest(toqueAtual)) {
			toqueInicio = new Vector3(3000f, 3000f, 0f);
		}
		if (!toqueSolto) {
			return false;
		}
		// realtimeSinceStartup is used because it is unaffected by Time.timeScale.
		if (comEspera) {
			if (delayTouch >= Time.realtimeSinceStartup) {
				return false;
			}
			delayTouch = Time.realtimeSinceStartup + 0.3f;
		}
		toqueInicio = new Vector3(3000f, 3000f, 0f);
		return true;
	}

	/// <summary>
	/// Shows replay and menu at viewport x 0.73 and moves the 15324 object to x 1.73, past the
	/// right edge of the 0–1 viewport.
	/// </summary>
	void mostraBotoesFinais() {
		GameObject.Find(ResourceStringProvider.LookupString(15373)).transform.position = new Vector3(0.73f, 0.65f, 0.6f);
		GameObject.Find(ResourceStringProvider.LookupString(15472)).transform.position = new Vector3(0.73f, 0.35f, 0.6f);
		GameObject.Find(ResourceStringProvider.LookupString(15324)).transform.position = new Vector3(1.73f, 0.8f, 0.6f);
		GameObject.Find(ResourceStringProvider.LookupString(15373)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15301));
		GameObject.Find(ResourceStringProvider.LookupString(15472)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15301));
	}

	/// <summary>
	/// True while the lane is held after setFret.
	/// </summary>
	public bool IsFretHeld(int fret) {
		return acertaNota[fret];
	}

	/// <summary>
	/// Applies the frame's pressed flag to a lane. Only a change of state does anything: a press
	/// arms the edge flag for 0.07 s and raises the key, and a release lowers it.
	/// </summary>
	void setFret(int fret, bool pressionado) {
		if (pressionado == IsFretHeld(fret)) {
			return;
		}
		if (pressionado) {
			acertaNota[fret] = true;
			forteNota[fret] = true;
			// For a press at Time.time 10.00, the edge expires at 10.07. A hit must claim it
			// before then or it counts as empty.
			forteTimer[fret] = Time.time + 0.07f;
			keyTrans[fret].localPosition = new Vector3(-4f, 0.2f, -13.5f);
		} else {
			acertaNota[fret] = false;
			keyTrans[fret].localPosition = new Vector3(-4f, 0f, -13.5f);
		}
	}

	/// <summary>
	/// Floors to a multiple of noteSize. 0.05 gives 2 × 0.020833 ≈ 0.0417, and -0.01 gives -0.0208.
	/// </summary>
	float Round(float valor) {
		return Mathf.Floor(valor / noteSize) * noteSize;
	}

	/// <summary>
	/// Clears the stage for a replay. It stops the track, returns every note to the pool, zeroes
	/// the counters and HUD, and resets life to 31. The countdown restarts the music. Callers set
	/// parado first so notes stay still until then.
	/// </summary>
	void Reinicia() {
		if (derrota) {
			Screen.sleepTimeout = -1;
			derrota = false;
		}
		som.StopTrack();
		while (notas.Count > 0) {
			// The trail child is found by name and destroyed before the note returns to the pool.
			if (notas[0].Find(ResourceStringProvider.LookupString(15428))) {
				Destroy(notas[0].Find(ResourceStringProvider.LookupString(15428)).gameObject);
			}
			// Hit notes had their cube moved to x 100, so it is put back before reuse.
			if (cubos[0].localPosition.x == 100) {
				cubos[0].localPosition = new Vector3(0, 0, 0);
			}
			PoolManager.Pools[ResourceStringProvider.LookupString(15446)].Despawn(notas[0]);
			notas.RemoveAt(0);
			cubos.RemoveAt(0);
			rastrosNota.RemoveAt(0);
		}
		// Spawning restarts from the first chart note.
		indiceNota=0;
		sequencia=0;
		sequenciaA=0;
		sequenciaB=0;
		multZera=0;
		score=0;
		scoreTime=0;
		totalPforte=0;
		forteScore=0;
		
		acertando=true;
		som.SetFullMix(acertando);
		
		sequenciaMax=0;
		percentual=0;
		acertos=0;
		marcaErrada=0;
		notasPerdidas=0;
		
		multImagem.sprite = multTxtr[0];
		multiplicador.text = ResourceStringProvider.LookupString(15601);
		
		combo.text = "0";
		pontos.text = "0";
		
		// Back to the starting life of 31, with the bar redrawn to match.
		vida = 31;
		atualizaBarra();

		isGameOver = false;
		ativaControle(0);
		// Counting down from the resume path waits 0.3 s first, then StartPlayback begins the
		// restarted track.
		StartCoroutine (CountdownRoutine (false));
	}

	/// <summary>
	/// Switches from the HUD to the result screen, stops gameplay with playing = false, and fills
	/// in the result texts.
	/// </summary>
	void mostraFinal() {
		if (!finalScreenGO.activeSelf) {
			finalScreenGO.SetActive(true);
		}
		if (canvasGO.activeSelf) {
			canvasGO.SetActive(false);
		}
		playing = false;
		// Integer percent, rounded down. leitor.NoteCount() must be nonzero or the division throws.
		percentual = acertos * 100 / leitor.NoteCount();
		
		// x 100 moves these objects far outside their normal position. coHideResult puts them back
		// to 0.
		GameObject.Find(ResourceStringProvider.LookupString(15213)).transform.localPosition=new Vector3(100,0,0); 
		GameObject.Find(ResourceStringProvider.LookupString(15184)).transform.localPosition=new Vector3(100,0,0);
		GameObject.Find(ResourceStringProvider.LookupString(15173)).transform.localPosition=new Vector3(0,0,0);
		
		GameObject.Find(ResourceStringProvider.LookupString(15177)).guiText.text = leitor.GetTitle();
		
		// The score shown is capped by the rounded side-tally sum, the same rule as the HUD and
		// Final.
		if(score <= Mathf.Round(scoreTime+totalPforte+forteScore)) {
			GameObject.Find (ResourceStringProvider.LookupString(15024)).guiText.text = string.Empty + Mathf.Round (score);
		}else {
			GameObject.Find (ResourceStringProvider.LookupString(15024)).guiText.text = string.Empty + Mathf.Round (scoreTime+totalPforte+forteScore);
		}
		GameObject.Find (ResourceStringProvider.LookupString(15015)).guiText.text = string.Empty + sequenciaMax;
		GameObject.Find (ResourceStringProvider.LookupString(15023)).guiText.text = string.Empty + percentual;
		GameObject.Find (ResourceStringProvider.LookupString(14996)).guiText.text = string.Empty + acertos;
		GameObject.Find (ResourceStringProvider.LookupString(15000)).guiText.text = string.Empty + marcaErrada;
		GameObject.Find (ResourceStringProvider.LookupString(14990)).guiText.text = string.Empty + notasPerdidas;
		
		GameObject.Find (ResourceStringProvider.LookupString(15324)).transform.position = new Vector3(0.73f, 0.8f, 0.6f);
		GameObject.Find (ResourceStringProvider.LookupString(15373)).transform.position = new Vector3(1.73f, 0.65f, 0.6f);
		GameObject.Find (ResourceStringProvider.LookupString(15472)).transform.position = new Vector3(1.73f, 0.65f, 0.6f);
		GameObject.Find (ResourceStringProvider.LookupString(15333)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15301));
		GameObject.Find (ResourceStringProvider.LookupString(15339)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15301));
		
		// With an ad ready, both continue buttons are placed on screen. Without one, the 15333
		// button goes to x 1.73, past the right edge of the viewport.
		if(Advertisement.IsReady()) {
			GameObject.Find(ResourceStringProvider.LookupString(15333)).transform.position = new Vector3(0.73f, 0.58f, 0.6f);
			GameObject.Find(ResourceStringProvider.LookupString(15339)).transform.position = new Vector3(0.73f, 0.35f, 0.6f);
		} else {
			GameObject.Find(ResourceStringProvider.LookupString(15333)).transform.position = new Vector3(1.73f, 0.58f, 0.6f);
			GameObject.Find(ResourceStringProvider.LookupString(15339)).transform.position = new Vector3(0.73f, 0.58f, 0.6f);
		}
	}

	/// <summary>
	/// Undoes mostraFinal's layout and hides the final screen if it is showing.
	/// </summary>
	void coHideResult() {
		GameObject.Find(ResourceStringProvider.LookupString(15213)).transform.localPosition=new Vector3(0,0,0); 
		GameObject.Find(ResourceStringProvider.LookupString(15184)).transform.localPosition=new Vector3(0,0,0);
		if(finalScreenGO.activeSelf) {
			GameObject.Find(ResourceStringProvider.LookupString(15173)).transform.localPosition=new Vector3(10,0,0);
			finalScreenGO.SetActive(false);
		}
	}

	/// <summary>
	/// terminou true plays the end sequence and shows results; false resets the scene for a replay
	/// through Reinicia.
	/// </summary>
	IEnumerator EndSequenceRoutine(bool terminou) {
		// With terminou, it shows the end message for 2 s, plays a second sound, waits 2 s, fades,
		// shows results, then after 1 s removes the message and re-enables the control for the
		// result buttons.
		if (terminou) {
			tocaSom(0);
			Vector3 posicao = new Vector3(0f, 0f, 0f);
			Quaternion rotacao = Quaternion.identity;
			GameObject mensagem = Instantiate(msgFinal, posicao, rotacao) as GameObject;
			// The end message text is replaced unless idioma equals the default language string.
			if (idioma != ResourceStringProvider.LookupString(15825)) {
				GameObject.Find(ResourceStringProvider.LookupString(14490)).guiText.text = ResourceStringProvider.LookupString(14465);
			}
			yield return new WaitForSeconds(2f);
			tocaSom(1);
			yield return new WaitForSeconds(2f);
			openFade.FadeToLevel(ResourceStringProvider.LookupString(14472));
			yield return new WaitForSeconds(0.3f);
			mostraFinal();
			yield return new WaitForSeconds(1f);
			Destroy(mensagem.gameObject);
			// The screen may sleep again after 60 s on the result screen. Play uses -1, which
			// keeps it awake.
			Screen.sleepTimeout = 60;
			ativaControle(1);
		} else {
			openFade.FadeToLevel(ResourceStringProvider.LookupString(14472));
			yield return new WaitForSeconds(0.3f);
			if (!canvasGO.activeSelf) {
				canvasGO.SetActive(true);
			}
			isPaused = false;
			coHideResult();
			playing = true;
			parado = true;
			Screen.sleepTimeout = -1;
			Reinicia();
		}
	}
	
	/// <summary>
	/// Saves a record only when the score beats the stored one for this level and mode, under a key
	/// of prefix + level + mode. The stored value is the score capped by the rounded side-tally
	/// sum.
	/// </summary>
	void Final(int scoreF,int nivelF, string opGamemode) { //Verifica se ha um novo recorde e salva
		int recorde = 0;
		string chave = ResourceStringProvider.LookupString(15944) + nivelF + opGamemode;
		// On a first play the stored value is 0, so any positive score counts as a record.
		if (scoreF > Codec.LoadInt(chave)) {
			if (scoreF <= Mathf.Round(scoreTime + totalPforte + forteScore)) {
				recorde = scoreF;
			} else {
				recorde = (int)Mathf.Round(scoreTime + totalPforte + forteScore);
			}
			Codec.SetValue(chave, recorde);
			RemoteSave.SetValue(chave, recorde);
		}
		// A random marker is written locally and remotely on every finish, record or not, then the
		// remote save runs.
		string marca = string.Empty + UnityEngine.Random.value;
		Codec.SetValue(ResourceStringProvider.LookupString(15091) + opGamemode, marca);
		RemoteSave.SetValue(ResourceStringProvider.LookupString(15091) + opGamemode, marca);
		RemoteSave.Save();
		// Only a new record is sent to the online ranking.
		if (recorde > 0) {
			StartCoroutine(SubmitScoreRoutine(recorde, nivelF, opGamemode));
		}
	}

	/// <summary>
	/// Posts the record with player id, name, unlocked count and a stored token. It then requests
	/// the ranking for this level and caches the reply in a local file.
	/// </summary>
	IEnumerator SubmitScoreRoutine(int score, int level, string gameMode) { //Envia o recorde para o ranking online
		// Player data comes from Codec. The stored token is sent as a field and replaced by the
		// server's reply.
		int playerId = Codec.LoadInt(ResourceStringProvider.LookupString(14581));
		string playerName = Codec.LoadString(ResourceStringProvider.LookupString(14576));
		int unlockedCount = Codec.LoadInt(ResourceStringProvider.LookupString(14567));
		string separador = ResourceStringProvider.LookupString(14385);
		WWWForm scoreForm = new WWWForm();
		scoreForm.AddField(ResourceStringProvider.LookupString(14581), playerId);
		scoreForm.AddField(ResourceStringProvider.LookupString(14570), playerName);
		scoreForm.AddField(ResourceStringProvider.LookupString(14547), score);
		scoreForm.AddField(ResourceStringProvider.LookupString(15944), level);
		scoreForm.AddField(ResourceStringProvider.LookupString(14559), gameMode);
		scoreForm.AddField(ResourceStringProvider.LookupString(14555), unlockedCount);
		scoreForm.AddField(ResourceStringProvider.LookupString(14532), Codec.LoadString(ResourceStringProvider.LookupString(14542)));
		// Last field is Codec.StringToMD5Hash over the same values joined by the separator, so changing any
		// field here means changing that string as well.
		scoreForm.AddField(ResourceStringProvider.LookupString(14389), Codec.StringToMD5Hash(string.Concat(new object[] { playerId, separador, playerName, separador, score, separador, level, separador, gameMode, separador, unlockedCount })));
		WWW scoreRequest = new WWW(urlServidor + ResourceStringProvider.LookupString(14399), scoreForm);
		yield return scoreRequest;

		// A failed post clears the stored token and skips the ranking request.
		if (!string.IsNullOrEmpty(scoreRequest.error)) {
			Debug.Log(scoreRequest.error);
			Codec.SetValue(ResourceStringProvider.LookupString(14542), string.Empty);
			yield break;
		}
		// The server's reply becomes the token for the next submission.
		Codec.SetValue(ResourceStringProvider.LookupString(14542), scoreRequest.text);
		// The ranking is requested for the friend keys, or for the player's own id when there are
		// none.
		string rankValue = GameStatus.JoinFriendKeys();
		if (rankValue == string.Empty) {
			rankValue = string.Empty + playerId;
		}
		WWWForm rankForm = new WWWForm();
		rankForm.AddField(ResourceStringProvider.LookupString(14336), level);
		rankForm.AddField(ResourceStringProvider.LookupString(14455), rankValue);
		WWW rankRequest = new WWW(urlServidor + ResourceStringProvider.LookupString(14461), rankForm);
		yield return rankRequest;

		if (!string.IsNullOrEmpty(rankRequest.error)) {
			Debug.Log(rankRequest.error);
			yield break;
		}
		// The cache file name is the MD5 of a prefix plus the level. It is written only if the
		// target directory already exists.
		string fileName = Codec.StringToMD5Hash(ResourceStringProvider.LookupString(14415) + level);
		string filePath = Application.persistentDataPath + ResourceStringProvider.LookupString(14412);
		if (DirectoryHelper.DirectoryExists(filePath)) {
			FileHelper.WriteAllText(filePath + fileName + ResourceStringProvider.LookupString(15780), rankRequest.text);
		}
	}

	/// <summary>
	/// Plays clip sons[indice] on the shared source. Indices 0, 1, 2, 4 and 6 are used here for
	/// end, defeat, countdown and menu sounds.
	/// </summary>
	void tocaSom(int indice) {
		audioSrc.audio.clip = sons[indice];
		audioSrc.audio.Play();
	}

	/// <summary>
	/// Uses its own source, so it can overlap the other sounds.
	/// </summary>
	void tocaErro() {
		audioErro.audio.Play();
	}

	/// <summary>
	/// Defeat screen: pauses, stops the music with som.PauseTrack, and waits 3 s before showing
	/// restart and menu.
	/// </summary>
	IEnumerator DefeatRoutine() { //Tela de derrota quando a barra esvazia
		// Clearing toqueSolto stops the release that may be in progress from pressing a defeat
		// button.
		toqueSolto = false;
		if (!pauseControlGO.activeSelf) {
			pauseControlGO.SetActive(true);
		}
		// isPaused stops lane input and switches Update to the pause-menu buttons.
		isPaused = true;
		GameObject.Find(ResourceStringProvider.LookupString(14258)).transform.localPosition = new Vector3(10f, 0f, 0f);
		GameObject.Find(ResourceStringProvider.LookupString(15399)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
		GameObject.Find(ResourceStringProvider.LookupString(15557)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
		GameObject.Find(ResourceStringProvider.LookupString(15408)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
		GameObject.Find(ResourceStringProvider.LookupString(15402)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
		tocaSom(2);
		GameObject.Find(ResourceStringProvider.LookupString(15086)).guiText.enabled = true;
		GameObject.Find(ResourceStringProvider.LookupString(15086)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15086));
		GameObject.Find(ResourceStringProvider.LookupString(15593)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15618));
		GameObject.Find(ResourceStringProvider.LookupString(15099)).transform.localPosition = new Vector3(0f, 0f, 0f);
		som.PauseTrack();
		// During these 3 s the menu buttons stay in their hidden state, and then restart and menu
		// appear.
		yield return new WaitForSeconds(3f);
		GameObject.Find(ResourceStringProvider.LookupString(14258)).transform.localPosition = new Vector3(0f, 0f, 0f);
		GameObject.Find(ResourceStringProvider.LookupString(15557)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15301));
		GameObject.Find(ResourceStringProvider.LookupString(15408)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15301));
		// The screen may sleep again after 60 s while the defeat menu waits.
		Screen.sleepTimeout = 60;
	}
	
	/// <summary>
	/// Opens the pause menu and pauses the track. It does nothing if already paused or if the
	/// control is disabled, which covers the first second of music and the countdown.
	/// </summary>
	void Pausar() {
		if (isPaused || !botaoAtivo) {
			return;
		}
		tocaSom(6);
		if(!pauseControlGO.activeSelf) {
			pauseControlGO.SetActive(true);
		}
		isPaused = true;
		// Rotation is allowed only while paused. fechaPausa disables it again.
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.sleepTimeout = 60;

		GameObject.Find (ResourceStringProvider.LookupString(15593)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15618));
		GameObject.Find (ResourceStringProvider.LookupString(15557)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15301));
		GameObject.Find (ResourceStringProvider.LookupString(15408)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15301));
		GameObject.Find (ResourceStringProvider.LookupString(15399)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15301));
		GameObject.Find (ResourceStringProvider.LookupString(15402)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15301));
		GameObject.Find (ResourceStringProvider.LookupString(15099)).transform.localPosition = new Vector3(0f, 0f, 0f);
		GameObject.Find (ResourceStringProvider.LookupString(15391)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15367));
		som.PauseTrack();
		// Taps to open the banner are accepted only after 0.5 s.
		StartCoroutine(PauseTapDelayRoutine());
	}

	/// <summary>
	/// Closes the pause or defeat menu. It restores no-rotation and no-sleep, plays the defeat
	/// text's exit animation if needed, and resets the menu animators. Callers then start a
	/// countdown or Reinicia.
	/// </summary>
	void fechaPausa() {
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.sleepTimeout = -1;
		if (derrota) {
			GameObject.Find(ResourceStringProvider.LookupString(15086)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15063));
			derrota = false;
		}
		toqueLiberado = false;
		GameObject.Find (ResourceStringProvider.LookupString(15593)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15582));
		GameObject.Find (ResourceStringProvider.LookupString(15557)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
		GameObject.Find (ResourceStringProvider.LookupString(15408)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
		GameObject.Find (ResourceStringProvider.LookupString(15399)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
		GameObject.Find (ResourceStringProvider.LookupString(15402)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
	}

	/// <summary>
	/// Delays toqueLiberado so the tap that paused cannot also open the banner.
	/// </summary>
	IEnumerator PauseTapDelayRoutine() {
		yield return new WaitForSeconds(0.5f);
		toqueLiberado = true;
	}

	/// <summary>
	/// The flag changes at once. The ad call follows 0.3 s later and is skipped in the Windows
	/// editor.
	/// </summary>
	IEnumerator BannerRoutine(bool mostrar) {
		bannerAtivo = mostrar;
		if (Application.platform != RuntimePlatform.WindowsEditor) {
			yield return new WaitForSeconds(0.3f);
			AdBanner.Initialize(mostrar);
		}
	}

	/// <summary>
	/// After 0.5 s, moves the pause panel aside and animates the calibration controls into view.
	/// </summary>
	IEnumerator MenuTransitionRoutine() {
		yield return new WaitForSeconds(0.5f);
		GameObject.Find(ResourceStringProvider.LookupString(15099)).transform.localPosition = new Vector3(-1f, 0f, 0f);
		GameObject.Find(ResourceStringProvider.LookupString(15136)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15104));
		GameObject.Find(ResourceStringProvider.LookupString(15163)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15301));
		GameObject.Find(ResourceStringProvider.LookupString(15145)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15104));
	}

	/// <summary>
	/// Sets the screen texts for two languages. Any other value leaves the scene's own texts.
	/// </summary>
	void carregaTextos(string lingua) { //Textos da tela conforme o idioma
		if (lingua == ResourceStringProvider.LookupString(15069)) {
			GameObject.Find (ResourceStringProvider.LookupString(15066)).guiText.text = ResourceStringProvider.LookupString(15041);
			GameObject.Find (ResourceStringProvider.LookupString(14901)).guiText.text = ResourceStringProvider.LookupString(14909);
			GameObject.Find (ResourceStringProvider.LookupString(14895)).guiText.text = ResourceStringProvider.LookupString(14868);
			GameObject.Find (ResourceStringProvider.LookupString(14873)).guiText.text = ResourceStringProvider.LookupString(14861);
			GameObject.Find (ResourceStringProvider.LookupString(14963)).guiText.text = ResourceStringProvider.LookupString(14969);
			GameObject.Find (ResourceStringProvider.LookupString(14945)).guiText.text = ResourceStringProvider.LookupString(14934);
			GameObject.Find (ResourceStringProvider.LookupString(15324)).guiText.text = ResourceStringProvider.LookupString(14941);
			GameObject.Find (ResourceStringProvider.LookupString(14912)).guiText.text = ResourceStringProvider.LookupString(14772);
			GameObject.Find (ResourceStringProvider.LookupString(14777)).guiText.text = ResourceStringProvider.LookupString(14752);
			GameObject.Find (ResourceStringProvider.LookupString(14725)).guiText.text = ResourceStringProvider.LookupString(14729);
			GameObject.Find (ResourceStringProvider.LookupString(14823)).guiText.text = ResourceStringProvider.LookupString(14826);
			GameObject.Find (ResourceStringProvider.LookupString(15086)).guiText.text = ResourceStringProvider.LookupString(14796);
		} else if (lingua == ResourceStringProvider.LookupString(15284)) {
			GameObject.Find (ResourceStringProvider.LookupString(15066)).guiText.text = ResourceStringProvider.LookupString(14655);
			GameObject.Find (ResourceStringProvider.LookupString(14901)).guiText.text = ResourceStringProvider.LookupString(14649);
			GameObject.Find (ResourceStringProvider.LookupString(14895)).guiText.text = ResourceStringProvider.LookupString(14639);
			GameObject.Find (ResourceStringProvider.LookupString(14873)).guiText.text = ResourceStringProvider.LookupString(14612);
			GameObject.Find (ResourceStringProvider.LookupString(14963)).guiText.text = ResourceStringProvider.LookupString(14618);
			GameObject.Find (ResourceStringProvider.LookupString(14945)).guiText.text = ResourceStringProvider.LookupString(14607);
			GameObject.Find (ResourceStringProvider.LookupString(15324)).guiText.text = ResourceStringProvider.LookupString(14706);
			GameObject.Find (ResourceStringProvider.LookupString(14912)).guiText.text = ResourceStringProvider.LookupString(14695);
			GameObject.Find (ResourceStringProvider.LookupString(14777)).guiText.text = ResourceStringProvider.LookupString(14701);
			GameObject.Find (ResourceStringProvider.LookupString(14725)).guiText.text = ResourceStringProvider.LookupString(14662);
			GameObject.Find (ResourceStringProvider.LookupString(14823)).guiText.text = ResourceStringProvider.LookupString(14516);
			GameObject.Find (ResourceStringProvider.LookupString(15086)).guiText.text = ResourceStringProvider.LookupString(14485);
		}
	}
	
	/// <summary>
	/// The UI button callback, routed through Pausar and its guards.
	/// </summary>
	void playPauseGC() {
		Pausar();
	}

	/// <summary>
	/// Ad result callback. It only logs the outcome, so any reward is handled in Update.
	/// </summary>
	private static void HandleShowResult(ShowResult resultado) {
		Debug.Log(resultado.ToString());
	}
}
