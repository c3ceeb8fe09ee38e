/*
 * Loads a sound file through WWW, draws its waveform across three side-by-side textures, and lets
 * the player pick a time offset by dragging a bar before writing a setup file and changing scene.
 * Start builds the textures and then either starts LoadTrack or, when a saved flag shows an
 * earlier load never finished, shows a panel first. LoadTrack hands the decoded clip to
 * PlotAudioDataPreview, which reads range settings from a setup file and paints the textures.
 * Update turns single touches into button presses and bar drags, and cntEstado steps through
 * stages 0, 1 and 2, with solveData advancing it and re-plotting at stage 2.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class AudioWaveFormVisualizer : MonoBehaviour {
	/// <summary>
	/// When set, the track comes from a fixed local WAV, the setup file is not read, even samples
	/// are lifted into the upper half of the image, and the middle texture is written out as a PNG.
	/// </summary>
	public bool geraImg = false;
	/// <summary>
	/// When set, LoadTrack plots at once in final mode, where the centre position is tmpFinal moved
	/// back by posInicio seconds and the duration comes from the "duracao" key.
	/// </summary>
	public bool geraImgF = false;
	
	/// <summary>
	/// Start and end positions in interleaved samples, measured at plot_sample_rate and
	/// plot_channels; PlotAudioDataPreview overwrites them from the setup file and rescales them to
	/// the clip.
	/// </summary>
	public int tmpInicio = 0;
	public int tmpFinal = 0;
	
	/// <summary>
	/// Rate and channel count that tmpInicio and tmpFinal were measured in; the setup file can
	/// replace these defaults.
	/// </summary>
	private int plot_sample_rate = 44100;
	private int plot_channels = 2;
	private int imageWidth = 400;
	private int imageHeight = 225;
	/// <summary>
	/// Seconds shown across one texture's width; it also sets the bar's range, which runs from
	/// -duracao to +duracao seconds.
	/// </summary>
	public int duracao = 15;
	public Color backgroundColor = Color.black;
	public Color waveformColor = Color.red;

	/// <summary>
	/// One backgroundColor entry per texel, used to wipe all three textures before each plot.
	/// </summary>
	private Color[] transparentTexture;
	
	private Texture2D tex;
	private Texture2D tex2;
	private Texture2D tex3;
	
	/// <summary>
	/// Interleaved sample count of the clip; positions at or past it are drawn as a flat line.
	/// </summary>
	private int plot_size = 2048;

	private float[] samples;

	private string superPath;
	
	private ScreenFader fadeScript;
	
	/// <summary>
	/// firstPress is the current touch position and lastPress the one where the touch began;
	/// lastPress is moved to (3000,3000) when the finger leaves the button it began on, so a
	/// release no longer counts as a press.
	/// </summary>
	private Vector3 firstPress;
	private Vector3 lastPress;
	private bool isSwipe;
	/// <summary>
	/// faz blocks the action buttons after one fires until LoadTrack clears it; isSwipe is true
	/// only in the frame a touch ends.
	/// </summary>
	private bool faz;
	/// <summary>
	/// Stage of the range selection: 0 before the first confirm, 1 while choosing posInicio, 2
	/// while choosing posFim.
	/// </summary>
	private int cntEstado = 0;
	/// <summary>
	/// Set when confirmNavDone fires so a stage's confirm runs once; solveData clears it on
	/// entering the next stage.
	/// </summary>
	private bool setaVerde;
	
	private Vector3 verificadorDragWave;
	/// <summary>
	/// Time of the last bar drag; the confirm controls stay hidden until three seconds after it.
	/// </summary>
	private float delaySwipeBar;
	/// <summary>
	/// Records whether the shown state has been applied, so the animations play only when the state
	/// changes.
	/// </summary>
	private bool setaBool;
	
	/// <summary>
	/// Bar positions in seconds relative to the centre, from -duracao to +duracao.
	/// </summary>
	private float posInicio;
	private float posFim;
	
	/// <summary>
	/// Ten chunk start positions, tamanhoArea apart, with index 3 at tempStart; allocated only at
	/// stage 0 and reused afterwards.
	/// </summary>
	private int[] areaPosicoes;
	
	private int tempStart;
	/// <summary>
	/// Offset added to a chunk's index into samples: 0 when the chunk was read at its own start, or
	/// the chunk start itself when the data was read from position 0.
	/// </summary>
	private int tmpPosChanger2;
	
	private float amostraInicio;
	
	/// <summary>
	/// Samples per chunk, one third of a texture, so three chunks fill each texture.
	/// </summary>
	private int tamanhoArea;
	
	/// <summary>
	/// Set when tmpFinal lies past the clip's end; keeps Update from re-enabling the range
	/// controls.
	/// </summary>
	private bool tempoMaximo;
	
	/// <summary>
	/// Plain file path of the loaded track, kept so Update can delete the file.
	/// </summary>
	private string caminhoMusica;
	
	/// <summary>
	/// What the rsArrowSeta button does: 0 deletes the track and returns to firstScene, 1 closes
	/// the panel and loads the track.
	/// </summary>
	private int estadoApp;
	
	private string idioma = ResourceStringProvider.LookupString(15825);
	
	/// <summary>
	/// Invariant formatting, so numbers in the setup file are parsed and written the same way on
	/// any device culture.
	/// </summary>
	private NumberFormatInfo numberFormat = CultureInfo.InvariantCulture.NumberFormat;
	
	/// <summary>
	/// Runs the faceFB flag handshake: the flag is set to 1 just before loading and to 2 once the
	/// first plot finishes or the range proves too long, so finding 1 here means a previous load
	/// never got that far.
	/// </summary>
	void Start () {
		
		// Replaces the field initializer's value with the saved choice; "en" and "es" pick English
		// and Spanish texts, anything else keeps the Portuguese ones.
		idioma = PlayerPrefs.GetString("Language");
		
		setTextForMen(idioma);
		
		fadeScript = GetComponent<ScreenFader>();
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		/* Creates the textures */
		tex = new Texture2D(imageWidth, imageHeight);
		tex2 = new Texture2D(imageWidth, imageHeight);
		tex3 = new Texture2D(imageWidth, imageHeight);

		
		// waveR shows the chunks before the start position, this object's own texture the chunks
		// from it, and waveD the chunks after.
		GameObject.Find("waveR").guiTexture.texture = tex;
		
		guiTexture.texture = tex2;
		
		GameObject.Find("waveD").guiTexture.texture = tex3;
		
		
		/* Resets all of the textures colors to whatever color was applied */
		transparentTexture = new Color[imageWidth *imageHeight];
		for (int i = 0; i < transparentTexture.Length; i++){
			transparentTexture[i] = backgroundColor;
		}
		
		string texto = "Carregando";
		if(idioma == "en") {
			texto = "Loading";
		}
		else if(idioma == "es") {
			texto = "Cargando";
		}
		
		GameObject.Find("tex_loading").guiText.text = texto;
		
		// Instead of loading, this warns on devices under 550 MB and shows a panel whose button,
		// with estadoApp 1, starts LoadTrack.
		if(PlayerPrefs.GetInt("faceFB") == 1) {
			
			if(SystemInfo.systemMemorySize < 550) {
			
				texto = "Sua memória pode não ser suficiente para exibir a forma de onda. Caso exiba erros, utilize a versão Full.";
				if(idioma == "en") {
					texto = "Your device memory is not enough for waveform. เหay presents error. Use the Full version if you are having any issue.";
				}
				else if(idioma == "es") {
					texto = "Su memoria del dispositivo no es suficiente para la forma de onda. Uso de versión Full podría presentar errores. Si tienes algún problema no olvides utilizar la versión completa.";
				}
				
				GameObject.Find("AnyInt").guiText.text = texto + " | Memoria: " + SystemInfo.systemMemorySize + "MB";
			}
			
			texto = "Você gosta do nosso jogo? Considere comprar a versão Full para ser ainda melhor! É de graça!";
			if(idioma == "en") {
				texto = "If you like this game please consider purchasing the Full version. It's for free!";
			}
			else if(idioma == "es") {
				texto = "Si te gusta nuestro juego considera comprar la versión completa que es más divertida! Es gratis!";
			}
			
			GameObject.Find("tex_compreAgora").guiText.text = texto;
			
			estadoApp = 1;
			
			texto = "Remover Anúncios";
			if(idioma == "en") {
				texto = "Remove Ads";
			}
			else if(idioma == "es") {
				texto = "Remover Anuncios";
			}
			
			GameObject.Find("tex_estadoSair").guiText.text = texto;
		
			GameObject.Find("QuadNavFull").transform.position = new Vector3(0, 0, 0);
			GameObject.Find("ButtonFullPause").GetComponent<Animator>().Play("pauseEsc");
			GameObject.Find("tex_compreAgora").GetComponent<Animator>().Play("sairShow");
			
			GameObject.Find("rsArrowSeta").GetComponent<Animator>().Play("donotShow");
		}
		else {
			// Saved before the load starts, so if the scene ends before the plot finishes, the
			// next Start still sees 1.
			PlayerPrefs.SetInt("faceFB", 1);
			PlayerPrefs.Save();
			StartCoroutine(LoadTrack());
		}
	}
	
	/// <summary>
	/// Clears faz and isSwipe so the buttons respond again, waits for the WWW download, then
	/// decodes the clip and plots it in preview or final mode depending on geraImgF.
	/// </summary>
	IEnumerator LoadTrack(){
		
		isSwipe = false;
		faz = false;
		
		WWW music;
		
		if(!geraImg) {
			superPath = Application.persistentDataPath;
			// Strips the app's own folder from persistentDataPath to get the storage root, which
			// is then joined back with that folder and the saved file name.
			superPath = superPath.Replace("/Android/data/syvilia.alphabeatbox.bright/files", string.Empty);
			
			string nameFile = Codec.LoadString(ResourceStringProvider.LookupString(14294));
			
			caminhoMusica = ResourceStringProvider.LookupString(15796) + superPath + "/Android/data/syvilia.alphabeatbox.bright/files/" + nameFile;
			
			music = new WWW(caminhoMusica);
			
			// WWW got the prefixed URL form; the field is reset to the plain path that the delete
			// in Update needs.
			caminhoMusica = superPath + "/Android/data/syvilia.alphabeatbox.bright/files/" + nameFile;
			
		}
		else {
			music = new WWW("file:///D://FFOutput//teste.wav");
			GameObject.Find("System").transform.position = new Vector3(100, 100, 0);
			GameObject.Find(ResourceStringProvider.LookupString(13204)).transform.position = new Vector3(100, 100, 0);
		}
		
		yield return music;
		
		// The player's tracks are MPEG; image generation loads a test WAV.
		audio.clip = music.GetAudioClip(false, false, geraImg ? AudioType.WAV : AudioType.MPEG);
		
		string texto = "Gerando Visualização";
		if(idioma == "en") {
			texto = "Buiding Visualization";
		}
		else if(idioma == "es") {
			texto = "Generando Visualizacion";
		}
		
		GameObject.Find("tex_loading").guiText.text = texto;
		
		if(!geraImgF) {
			PlotAudioDataPreview(audio.clip, false);
		}
		else {
			GameObject.Find("System").GetComponent<musSincText>().ReloadImage();
			PlotAudioDataPreview(audio.clip, true);
		}
	}

	/// <summary>
	/// Reads the range settings, rescales them to the clip, paints nine chunks of samples across
	/// three textures and uploads them; if the end position lies past the clip, it shows the
	/// reduce-time panel instead and draws nothing.
	/// </summary>
	void PlotAudioDataPreview (AudioClip clip, bool geraFinal){
		
		if(!geraImg) {

			string nomeSetup = Codec.Decode(ResourceStringProvider.LookupString(15944) + Codec.Encode(ResourceStringProvider.LookupString(15462)) + ResourceStringProvider.LookupString(11896));
			
			// The file holds ';'-separated key=value entries; an entry is used only when its key
			// matches, and its value must parse as an int or int.Parse throws.
			string[] preSetTemp = FileHelper.ReadAllText(Application.persistentDataPath + ResourceStringProvider.LookupString(15803) + nomeSetup + ResourceStringProvider.LookupString(15780)).Split(';');
			
			foreach (string item in preSetTemp)
			{	
				string[] retiraAddr = item.Split('=');
				
				if(retiraAddr[0] == "tempFinal") {
					tmpFinal = int.Parse(retiraAddr[1], numberFormat);
				}
				
				if(retiraAddr[0] == ResourceStringProvider.LookupString(12779)) {
					tmpInicio = int.Parse(retiraAddr[1], numberFormat);
				}
				
				if(retiraAddr[0] == ResourceStringProvider.LookupString(7403)) {
					plot_sample_rate = int.Parse(retiraAddr[1], numberFormat);
				}
				
				if(retiraAddr[0] == ResourceStringProvider.LookupString(7382)) {
					plot_channels = int.Parse(retiraAddr[1], numberFormat);
				}
				
				// Final mode reads the duration from "duracao", preview mode from
				// "duracaoMusSinc".
				if(geraFinal) {
					if(retiraAddr[0] == "duracao") {
						duracao = int.Parse(retiraAddr[1], numberFormat);
					}
				}
				else {
					if(retiraAddr[0] == "duracaoMusSinc") {
						duracao = int.Parse(retiraAddr[1], numberFormat);
					}
				}
			}
			
		}
		
		// Interleaved count: a 10 s stereo clip at 44100 Hz gives 882000.
		plot_size = clip.samples * clip.channels;
		
		// Samples covered by one texture width: 15 s of stereo at 44100 Hz is 1323000. The x
		// formula multiplies imageWidth by up to this value, so it stays within int only while dur
		// is at most about 5.36 million, around 60 s of stereo at 44100 Hz.
		int dur = duracao * clip.channels * clip.frequency;
		
		if(geraImg) Debug.Log("tempoAud: " + plot_size + " tempoWave: " + dur + " freq: " + clip.frequency);
		
		/* Resets the color of the textures to the background color */
		tex.SetPixels(transparentTexture, 0);
		// SetPixel only adds waveform pixels, so without this wipe a stage 2 re-plot would draw
		// over the earlier one.
		tex2.SetPixels(transparentTexture, 0);
		tex3.SetPixels(transparentTexture, 0);
		
		/* Appling current frequency and channel of clip if it's not the default one */
		if(clip.channels != plot_channels || clip.frequency != plot_sample_rate) {
			// Converts via seconds: a start of 88200 measured at 2 channels and 44100 Hz is 1 s,
			// which becomes 22050 for a mono 22050 Hz clip; results are truncated to int.
			float tfConversion = 0;
			
			tfConversion = (float)tmpInicio / plot_channels / plot_sample_rate;
			tfConversion = tfConversion * clip.channels * clip.frequency;
			
			tmpInicio = (int)tfConversion;
			
			tfConversion = 0;
			
			tfConversion = (float)tmpFinal / plot_channels / plot_sample_rate;
			tfConversion = tfConversion * clip.channels * clip.frequency;
			
			tmpFinal = (int)tfConversion;
		}
		
		if(geraFinal) {
			// posInicio is in seconds, so this turns it into interleaved samples; it can be
			// negative.
			amostraInicio = posInicio * clip.frequency * clip.channels;
		}
		
		// Takes this path instead of drawing and also sets faceFB to 2, so the next Start loads
		// normally.
		if(tmpFinal > plot_size) {
			
			GameObject.Find("System").SetActive(false);
			GameObject.Find("confirmNavDone").GetComponent<Animator>().Play("fadeAg");
			GameObject.Find(ResourceStringProvider.LookupString(7186)).guiText.text = string.Empty;
			GameObject.Find(ResourceStringProvider.LookupString(7196)).SetActive(false);
			GameObject.Find(ResourceStringProvider.LookupString(13204)).SetActive(false);
			tempoMaximo = true;
			estadoApp = 0;
		
			string texto = "Diminuir tempo do audio";
			
			if(idioma == "en") {
				texto = "Reduce audio time";
			}
			else if(idioma == "es") {
				texto = "Reducir tiempo de audio";
			}
			
			GameObject.Find("tex_compreAgora").guiText.text = texto;
			
			texto = "Ok, pode gerar.";
			
			if(idioma == "en") {
				texto = "Ok, Done.";
			}
			else if(idioma == "es") {
				texto = "Ok, hecho.";
			}
			
			GameObject.Find("tex_estadoSair").guiText.text = texto;
			
			GameObject.Find("QuadNavFull").transform.position = new Vector3(0, 0, 0);
			GameObject.Find("ButtonFullPause").GetComponent<Animator>().Play("pauseEsc");
			GameObject.Find("tex_compreAgora").GetComponent<Animator>().Play("sairShow");
			GameObject.Find("rsArrowSeta").GetComponent<Animator>().Play("donotShow");
			
			PlayerPrefs.SetInt("faceFB", 2);
			PlayerPrefs.Save();
			
			return;
		}
		// With duracao 15 and stereo 44100 Hz this is 441000, or 5 s per chunk; integer division
		// drops any remainder.
		tamanhoArea = duracao * clip.frequency * clip.channels / 3;
		
		if (cntEstado == 0) areaPosicoes = new int[10];
		
		// Preview centres the middle texture on tmpInicio; final mode uses tmpFinal moved back by
		// posInicio seconds, so a positive posInicio shifts the view earlier.
		if(!geraFinal) 	tempStart = tmpInicio;
		else tempStart = tmpFinal - (int)amostraInicio;
		
		// Chunk starts run from three chunks before tempStart to six after: with tempStart 100000
		// and tamanhoArea 441000 the first is -1223000 and index 3 is 100000. Entry 9 only marks
		// where chunk 8 ends.
		for(int i = -3; i < 7; i++) {
			areaPosicoes[i + 3] = tamanhoArea * i + tempStart;
		}
		
		samples = new float[tamanhoArea];
		
		/* Loops through the current audio clip and plots the data to the tex2D */
		
		int limitArPos = areaPosicoes.Length - 1;
		int areaTextura;
		Texture2D texAtual;
		int metadeImg = imageHeight / 2;
		
		// Added to the y of even samples when geraImg is set, lifting them into the upper half of
		// the image.
		int tmpPosChanger = 0;
		
		bool achouFim = false;
		
		int estabiliza = 0;
		
		// 0.1 s worth of near-zero samples ends real drawing; estabilizaValor2 limits that check
		// to the last 2 s of the clip.
		int estabilizaValor = (int)(0.1f * clip.frequency * clip.channels);
		
		int estabilizaValor2 = 2 * clip.frequency * clip.channels;
		
		if(geraImg) tmpPosChanger = metadeImg;

		// A chunk starting below 0 is read from position 0 with an offset equal to its start, so
		// its buffer index equals the absolute sample. A chunk starting past the end is not read,
		// since all its samples fall into the flat branch.
		for (int curChunk = 0; curChunk < areaPosicoes.Length; curChunk++){
			
			if(areaPosicoes[curChunk] < 0 || areaPosicoes[curChunk] > plot_size) {
				tmpPosChanger2 = areaPosicoes[curChunk];
				
				if(areaPosicoes[curChunk] < plot_size) clip.GetData(samples, 0);
			}
			else {
				tmpPosChanger2 = 0;
				
				// GetData takes its offset in per-channel frames, so dividing by the channel count
				// maps an interleaved position to a frame.
				clip.GetData(samples, areaPosicoes[curChunk] / clip.channels);
			}
			
			/* Processing the real "wave form" for each pixel in the graph */
			if(curChunk < limitArPos) {
				// Chunks 0 to 2, 3 to 5 and 6 to 8 go to tex, tex2 and tex3, and areaTextura
				// places each third within its texture's width.
				if(curChunk < 3) {
					areaTextura = curChunk * tamanhoArea;
				}
				else if(curChunk < 6) {
					areaTextura = (curChunk - 3) * tamanhoArea;
				}
				else {
					areaTextura = (curChunk - 6) * tamanhoArea;
				}
				
				if(curChunk < 3) {
					texAtual = tex;
				}
				else if(curChunk < 6) {
					texAtual = tex2;
				}
				else {
					texAtual = tex3;
				}
				
				// x is the chunk offset plus areaTextura, scaled by imageWidth over dur: with the
				// numbers above, offset 0 of chunk 4 maps to 400 * 441000 / 1323000 = 133.
				for (int sample = areaPosicoes[curChunk]; sample < areaPosicoes[curChunk + 1]; sample++){
					
					// Only positions inside the clip and before detected trailing silence plot
					// real data; the rest draw the flat line.
					if(sample > 0 && sample < plot_size && !achouFim) {
						
						// Counts consecutive values within 0.01 of zero. Once the count passes
						// estabilizaValor, every later sample is drawn flat, which hides the
						// trailing silence.
						if(sample > plot_size - estabilizaValor2) {
							if(Mathf.Abs(samples[sample - areaPosicoes[curChunk] + tmpPosChanger2]) < 0.01f ) {
								estabiliza++;
								if(estabiliza > estabilizaValor) achouFim = true;
							}
							else estabiliza = 0;
						}

						// Even positions take this branch, and the extra increment skips the next
						// odd one, so drawing advances two at a time and in interleaved stereo
						// shows one channel. Only the first drawn position of a run can be odd.
						if(sample % 2 == 0) {
							// y maps a value in -1..1 to 0..metadeImg: 0 lands on row 56 and 1 on
							// row 112.
							texAtual.SetPixel(
								(imageWidth * (sample - areaPosicoes[curChunk] + areaTextura)) / dur, 
								
								(int)(metadeImg * (samples[sample - areaPosicoes[curChunk] + tmpPosChanger2] + 1f) / 2f) + tmpPosChanger, 
							
								waveformColor
							);
							sample++;
						}
						else {
							texAtual.SetPixel(
								(imageWidth * (sample - areaPosicoes[curChunk] + areaTextura)) / dur, 
								
								(int)(metadeImg * (samples[sample - areaPosicoes[curChunk] + tmpPosChanger2] + 1f) / 2f), 
								
								waveformColor
							);
						}
						
					}
					else {
						// metadeImg / 2 truncates to 56, the same row a zero sample gets, so the
						// flat line lines up with silence.
						texAtual.SetPixel(
							(imageWidth * (sample - areaPosicoes[curChunk] + areaTextura)) / dur, 
							
							(int)(metadeImg / 2f), 
							
							waveformColor
						);
					}
				}
			}
		}

		// SetPixel changes only the CPU copy; Apply uploads all three textures.
		tex.Apply();
		tex2.Apply();
		tex3.Apply();
		
		if(geraImg) FileHelper.WriteAllBytes("AcrobaticPatternForGame.png", tex2.EncodeToPNG());
		
		// Only the first plot ends the faceFB handshake and starts the fade-in; stage 2 re-plots
		// skip it.
		if(cntEstado == 0) {
			PlayerPrefs.SetInt("faceFB", 2);
			PlayerPrefs.Save();
			
			fadeScript.BeginFadeIn();
		}
	}
	
	/// <summary>
	/// Handles only frames with exactly one touch. A button fires when a touch begins on it, stays
	/// on it and ends there; at stages 1 and 2, dragging in the lower part of the screen moves the
	/// bar and records the chosen time.
	/// </summary>
	void Update () {
		//input movement
		
		var count = Input.touchCount;
		if(count == 1){
			Touch t =  Input.GetTouch(0);
			firstPress = t.position;
			if(t.phase == TouchPhase.Began){
				lastPress = firstPress;
			}
			if(t.phase == TouchPhase.Ended){
				isSwipe = true;
			}
			
			if(!faz && GameObject.Find("rsArrowSeta").guiTexture.HitTest(lastPress)){
				// Leaving the button cancels the press for the rest of this touch, since lastPress
				// is reset only on a new Began.
				if(!GameObject.Find("rsArrowSeta").guiTexture.HitTest(firstPress)) lastPress = new Vector3(3000,3000,0);
				
				if (isSwipe){
					faz = true;
					if(estadoApp == 0) {
						FileHelper.DeleteFile(caminhoMusica);
						
						GameObject.Find("rsArrowSeta").GetComponent<Animator>().Play("nextBnt");
						fadeScript.FadeToLevel("firstScene");
					}
					else if(estadoApp == 1) {
						GameObject.Find("AnyInt").guiText.text = string.Empty;
						GameObject.Find("QuadNavFull").transform.position = new Vector3(1, 0, 0);
						GameObject.Find("ButtonFullPause").GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15582));
						GameObject.Find("tex_compreAgora").GetComponent<Animator>().Play(ResourceStringProvider.LookupString(13386));
						GameObject.Find("rsArrowSeta").GetComponent<Animator>().Play("fadeAg");
						// faz stays true until LoadTrack clears it at its start.
						StartCoroutine(LoadTrack());
					}
				}
			}
			
			if(cntEstado == 0) {
				if(!faz && GameObject.Find("btnConfirmRangeData").guiTexture.HitTest(lastPress)){
					if(!GameObject.Find("btnConfirmRangeData").guiTexture.HitTest(firstPress)) lastPress = new Vector3(3000,3000,0);
					
					if (isSwipe){
						faz = true;
						GameObject.Find("btnConfirmRangeData").GetComponent<Animator>().Play("nextBnt");
						StartCoroutine(solveData());
					}
				}
			}
			else if(cntEstado == 1 || cntEstado == 2) {
				// A world y below 0 is the drag area; above it the confirm button is checked
				// instead.
				var posm = Camera.main.ScreenToWorldPoint (new Vector3 (firstPress.x, firstPress.y, 10));

				if (posm.y < 0)	{
					delaySwipeBar = Time.realtimeSinceStartup;
					
					float dragX = (t.deltaPosition.x);
					
					float tmpValue = GameObject.Find("baranca").transform.position.x;
					
					// The screen-pixel delta is scaled by 0.0005, and the bar is then held between
					// -0.5 and 1.5.
					GameObject.Find("baranca").transform.position = new Vector3(tmpValue + dragX * 0.0005f, 0, 0);
					
					if(GameObject.Find("baranca").transform.position.x < -0.5) GameObject.Find("baranca").transform.position = new Vector3(-0.5f, 0, 0);
					else if(GameObject.Find("baranca").transform.position.x > 1.5) GameObject.Find("baranca").transform.position = new Vector3(1.5f, 0, 0);

					// Simplifies to duracao * x - duracao / 2: with duracao 15, x = -0.5 gives
					// -15, 0.5 gives 0 and 1.5 gives 15.
					float tempNumb = (float)duracao / 2 * (GameObject.Find("baranca").transform.position.x * 100 / 0.5f) / 100 - (float)duracao / 2;
					
					if (cntEstado == 1) {
						posInicio = tempNumb;
					}
					else if (cntEstado == 2) {
						posFim = tempNumb;
					}
				}
				else {
					if(!setaVerde && GameObject.Find("confirmNavDone").guiTexture.HitTest(lastPress)){
						if(!GameObject.Find("confirmNavDone").guiTexture.HitTest(firstPress)) lastPress = new Vector3(3000,3000,0);
						
						if (isSwipe){
							if(cntEstado == 1) {
								setaVerde = true;
								GameObject.Find("confirmNavDone").GetComponent<Animator>().Play("nextBnt");
								StartCoroutine(solveData());
							}
							else if(cntEstado == 2) {
								setaVerde = true;
								GameObject.Find("confirmNavDone").GetComponent<Animator>().Play("nextBnt");
								
								// Stage 2 saves both positions, in seconds, to Codec values and to
								// the setup text file, then leaves the scene.
								Codec.SetValue("customDuracaoRange", posInicio);
								Codec.SetValue("customDuracaoRange_Pos2", posFim);
								string conteudoSetup = "tempInicio=" + posInicio.ToString(numberFormat) + ";" + "tempFinal=" + posFim.ToString(numberFormat) + ";" + "duracaoMusSinc=" + Codec.LoadString(ResourceStringProvider.LookupString(11373));
								
								FileHelper.WriteAllText(superPath + "/Android/data/syvilia.alphabeatbox.bright/files/" + Codec.LoadString(ResourceStringProvider.LookupString(11345)) + ResourceStringProvider.LookupString(12464), conteudoSetup);
								fadeScript.FadeToLevel("bandTempe");
							}
						}
					}
					// A new touch in the upper area zeroes the drag time, so the controls show at
					// once.
					if(t.phase == TouchPhase.Began){
					
						delaySwipeBar = 0;
					}
				}
				
			}
			
			// Cleared in every single-touch frame, so a release is acted on only in the frame it
			// happens.
			isSwipe = false;
		}
		
		// Shows the controls once three seconds pass without a drag and hides them on a new drag,
		// with setaBool making each transition play once; after the too-long case the show step is
		// skipped.
		if(cntEstado == 1 || cntEstado == 2) {
			if((delaySwipeBar + 3f) < Time.realtimeSinceStartup) {
				if(!setaBool) {
					if(!tempoMaximo) {
						GameObject.Find("confirmNavDone").GetComponent<Animator>().Play("donotShow");
						GameObject.Find(ResourceStringProvider.LookupString(7186)).guiText.enabled = true;
						GameObject.Find(ResourceStringProvider.LookupString(7196)).guiTexture.enabled = true;
					}
					setaBool = true;
				}
			}
			else if(setaBool) {
				GameObject.Find("confirmNavDone").GetComponent<Animator>().Play("fadeAg");
				
				GameObject.Find(ResourceStringProvider.LookupString(7186)).guiText.enabled = false;
				GameObject.Find(ResourceStringProvider.LookupString(7196)).guiTexture.enabled = false;
		
				setaBool = false;
			}
		}
	}

	/// <summary>
	/// Shows a loading text and starts a fade, then after 0.3 s advances the stage: 0 to 1 hides an
	/// object and lets Update handle bar drags, 1 to 2 recentres the bar and re-plots in final mode
	/// with the posInicio just chosen.
	/// </summary>
	IEnumerator solveData(){
		string texto = ResourceStringProvider.LookupString(6426);
		
		if(idioma == "en") {
			texto = ResourceStringProvider.LookupString(6415);
		}
		else if(idioma == "es") {
			texto = ResourceStringProvider.LookupString(6517);
		}
		
		GameObject.Find("tex_loading").guiText.text = texto;
		fadeScript.FadeToLevel(ResourceStringProvider.LookupString(14472));
		
		yield return new WaitForSeconds(0.3f);
		
		if(cntEstado == 0) {
			GameObject.Find(ResourceStringProvider.LookupString(13204)).SetActive(false);
			cntEstado = 1;
			setaVerde = false;
		}
		else if(cntEstado == 1) {
			
			texto = "Atualizando preview";
			
			if(idioma == "en") {
				texto = "Updating Preview";
			}
			else if(idioma == "es") {
				texto = "Actualizando Preview";
			}
			
			cntEstado = 2;
			setaVerde = false;
			
			GameObject.Find(ResourceStringProvider.LookupString(7186)).guiText.enabled = true;
			GameObject.Find(ResourceStringProvider.LookupString(7196)).guiTexture.enabled = true;
			GameObject.Find(ResourceStringProvider.LookupString(7186)).guiText.text = texto;
			// 0.5 is the bar position that maps to 0 s.
			GameObject.Find("baranca").transform.position = new Vector3(0.5f, 0, 0);
			GameObject.Find("System").GetComponent<musSincText>().ReloadImage();
			
			PlotAudioDataPreview(audio.clip, true);
		}
	}
	
	/// <summary>
	/// Sets three texts for English or Spanish; any other language leaves the scene's texts as they
	/// are.
	/// </summary>
	void setTextForMen(string lang) {
		if(lang == "en") {
			GameObject.Find(ResourceStringProvider.LookupString(6910)).guiText.text = ResourceStringProvider.LookupString(6905);
			GameObject.Find(ResourceStringProvider.LookupString(7186)).guiText.text = ResourceStringProvider.LookupString(6662);
			GameObject.Find("tex_compreAgora").guiText.text = "Reduce audio time";
		}
		else if(lang == "es") {
			GameObject.Find(ResourceStringProvider.LookupString(6910)).guiText.text = ResourceStringProvider.LookupString(6758);
			GameObject.Find(ResourceStringProvider.LookupString(7186)).guiText.text = ResourceStringProvider.LookupString(6556);
			GameObject.Find("tex_compreAgora").guiText.text = "Reducir tiempo de audio";
		}
	}
}
