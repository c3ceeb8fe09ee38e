/*
 * Measures the delay between a repeated click sound and the player's taps on the drum button, then
 * turns it into a rounded latency value. Update drives everything from accumulated time. The first
 * tap on the drum button starts a click every 0.8 s, and a text countdown runs on the first
 * clicks. After that, 39 slots each hold one click time and the first tap time. After the last
 * slot the paired delays are clustered, and the result is stored through Codec.SetValue and shown;
 * only then do the restart and exit buttons respond.
 */
using UnityEngine;
using System.Collections;

public class ajustaAudio : MonoBehaviour {
	
	/// <summary>
	/// Position where the current or last touch began. It is parked off-screen at (1000,1000) or
	/// (3000,3000) once used, so a held or old touch does not hit a button again.
	/// </summary>
	Vector3 primeiroToque;
	Vector3 segundoToque;
	bool toqueNaTela;
	bool batida;
	bool nota;
	public GameObject audioSrc;
	/// <summary>
	/// Per slot, the first tap time; tempoNota holds the click time of the same slot and tempoDelay
	/// their difference. Zero means empty, and NaN marks a slot missing either time.
	/// </summary>
	float [] tempoBatida;
	float [] tempoNota;
	float [] tempoDelay;
	bool terminou;
	int numeroDeBatidas;
	int c;
	int b;
	int maiorB;
	private string tipoMusica = "Zoukeira";
	private GUIText textDelay;
	ScreenFader fd;
	string s;
	string dalayFinal;
	/// <summary>
	/// Clicks fall at proximaBatida and slot boundaries at proximoPasso, both 0.8 s apart, with
	/// each click 0.2 s after a boundary. A slot therefore takes taps from about 0.2 s before its
	/// click to 0.6 s after it.
	/// </summary>
	float proximaBatida;
	float proximoPasso;
	float variacao;
	float variacaoFinal;
	float somaChute;
	float somaChuteFinal;
	Animator anim;
	Transform icon;

	
	
	bool saindo;
	// Use this for initialization
	void Start () {

		tipoMusica = PlayerPrefs.GetString("tipoMusica");

		fd = GetComponent<ScreenFader>();
		textDelay = GameObject.Find ("TextDelay").guiText;
		anim = GameObject.Find ("btBateria").GetComponent<Animator>();
		icon = GameObject.Find ("icon_metronomo").transform;

	 
		tempoNota = new float[40];
		tempoBatida = new float[40];
		tempoDelay = new float[40];

		ajustarTextInst (tipoMusica);

		GameObject.Find ("sair").GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));

		GameObject.Find(ResourceStringProvider.LookupString(6053)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
	}
	
	void Update () {
		
		
		if(saindo){
			return;
		}
		
		// Reset every frame so a release counts only in the frame the touch ended.
		toqueNaTela = false;
		
		// Only single-finger input is tracked; with two or more touches the stored positions keep
		// their last values.
		if(Input.touchCount == 1)  {
			Touch touch = Input.GetTouch(0);
			
			segundoToque = touch.position;
			
			if(touch.phase == TouchPhase.Began){
				primeiroToque = touch.position;
			}
			
			if(touch.phase == TouchPhase.Ended){
				toqueNaTela = true;
			}
			
			
		}
		variacao += Time.deltaTime;
		if(terminou == false){
			// Tests where the press began, then parks that position so one touch registers one
			// tap.
			if(GameObject.Find ("btBateria").guiTexture.HitTest(primeiroToque)){
				primeiroToque = new Vector3(1000,1000,0);
				// The first tap only starts the click schedule and is not recorded.
				if(batida == false){
					batida = true;
					GameObject.Find ("focus").transform.position = new Vector3(1.5f,0.1f,0);
					
					proximaBatida = variacao + 0.2f;
					proximoPasso = variacao + 0.8f;
					
				} else if(nota == true){
					// Only the first tap in a slot is kept.
					if(tempoBatida[c] == 0){
						tempoBatida[c] = variacao;
					} else {
						
						Debug.Log ("Sobrescreveu batida");
						
					}
					
				}
				
			}
			if(batida == true){
				if(variacao > proximaBatida){
					audio.Play();
					tempoNota[c] = variacao;
					
					// Each click advances the countdown by one text. The click that empties it
					// sets nota, so tap recording starts with c still 0.
					if(textDelay.text != string.Empty){
						if(textDelay.text == "OK"){
							GameObject.Find ("sair").GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
							GameObject.Find(ResourceStringProvider.LookupString(6053)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
							
							textDelay.text = ResourceStringProvider.LookupString(9162);
							
						} else if(textDelay.text == ResourceStringProvider.LookupString(9162)){
							
							textDelay.text = ResourceStringProvider.LookupString(6045);
							
							
						} else if(textDelay.text == ResourceStringProvider.LookupString(6045)){
							textDelay.text = "3";
							
							
						} else if(textDelay.text == "3"){
							textDelay.text = "2";
							
							
						} else if(textDelay.text == "2"){
							textDelay.text = "1";
							
							
						} else if(textDelay.text == "1"){
							textDelay.text = string.Empty;
							
							nota = true;
							GameObject.Find ("relatorio").transform.position = new Vector3 (1.5f,0.8f,0);
							GameObject.Find ("cubo").transform.position = new Vector3 (0, 0, 0);
							variacaoFinal = 0;
						}
						
						if(nota == true){
							// Runs only on the click that ends the countdown, with c = 0, starting
							// the progress clock at 1.0 s; afterwards it grows by frame time
							// between clicks.
							variacaoFinal = (c+1)*0.8f + 0.2f;
						}
					}

					proximaBatida = variacao + 0.8f;
					
				} else {
					if(nota == true){
						variacaoFinal += Time.deltaTime;
					}
				}
				if(nota == true){
					// Width is variacaoFinal × 0.8 / 31.8, so 31.8 s of progress gives 0.8, the
					// width set when the run finishes.
					icon.localScale = new Vector3(variacaoFinal*100f/31.8f*0.8f/100f, 0.06f, 1);
				}
				

				if(variacao > proximoPasso){
					
					// While the countdown text is showing, c stays 0, so countdown clicks keep
					// overwriting slot 0's click time.
					if(textDelay.text == string.Empty){
						c++;
					}
					
					if(c < 39){
						proximoPasso = variacao + 0.8f;
					} else {
						terminou = true;
						icon.localScale = new Vector3(0.8f,0.06f,1);
						GameObject.Find ("BG").transform.position = new Vector3 (1,0,0);
						GameObject.Find ("metronomo").transform.position = new Vector3 (0,0,0);
						StartCoroutine(ExitSequence());
						
						// Delay is tap minus click, so a late tap gives a positive value.
						for(int i = 0 ; i < 39 ; i++){
							if(tempoNota[i] != 0 && tempoBatida[i] != 0){
								tempoDelay[i] = tempoBatida[i] - tempoNota[i];
								numeroDeBatidas++;
							} else {
								
								tempoDelay[i] = float.NaN;
								
							}
						}
						string mensagem = string.Empty;
						if(numeroDeBatidas > 20){
							// For each delay, count the other delays within 0.05 s of it and sum
							// them; the delay with the most neighbours defines the cluster used.
							// Unpaired slots hold NaN, which is never within 0.05 s of any delay.
							for(int cB = 0; cB < 39; cB++){
								for(int eB = 0; eB < 39; eB++){				
									if(cB != eB){						
										if(Mathf.Abs(tempoDelay[eB] - tempoDelay[cB]) < 0.05f){
											
											dalayFinal = dalayFinal + ResourceStringProvider.LookupString(6028) + tempoDelay[eB];
											somaChute += tempoDelay[eB];
											
											b++;
											if((b%3) == 0){
												
												dalayFinal = dalayFinal + ResourceStringProvider.LookupString(6024);
											}
											
											
										}
									}
								}
								// Strict comparison keeps the earliest slot on ties. b counts
								// neighbours only, not the slot itself, and somaChuteFinal is
								// their sum.
								if(b > maiorB){
									s = s + "c = " + cB + ResourceStringProvider.LookupString(6129) + b + ResourceStringProvider.LookupString(6129) + somaChute + "//";
									maiorB = b;
									somaChuteFinal = somaChute;
								}
								b = 0;
								somaChute = 0;
								dalayFinal = string.Empty;
							}
							// The densest cluster must exceed a third of the paired slots, using
							// integer division. Example: 25 paired slots give 8, so at least 9
							// neighbours are needed.
							if(maiorB > numeroDeBatidas/3){

								// Example: a neighbour average of 0.25 s gives (0.25 − 0.166) /
								// 0.020833334 ≈ 4.03, which is stored as 4.
								float latencia = (somaChuteFinal/maiorB - 0.166f)/0.020833334f;
								
								int verife = (int)Mathf.Round(latencia);
								Codec.SetValue("latencia", verife);

								mensagem = "Sua latencia é ";
								if(tipoMusica == "Samba"){
									mensagem = ResourceStringProvider.LookupString(6102);
								} else if(tipoMusica == "Pagode"){
									mensagem = ResourceStringProvider.LookupString(6095);
								}
								GameObject.Find (ResourceStringProvider.LookupString(5949)).guiText.text = mensagem + ResourceStringProvider.LookupString(6024) + somaChuteFinal/maiorB + " segundos, " + verife + "ms";
							} else {

								mensagem = "Não fo possível detectar \num delay confiável";
								if(tipoMusica == "Samba"){
									mensagem = ResourceStringProvider.LookupString(5968);
								} else if(tipoMusica == "Pagode"){
									mensagem = ResourceStringProvider.LookupString(5762);
								}
								GameObject.Find (ResourceStringProvider.LookupString(5949)).guiText.text = mensagem;
							}
						} else {
							mensagem = "Não fo possível detectar \num delay confiável";
							if(tipoMusica == "Samba"){
								mensagem = ResourceStringProvider.LookupString(5968);
							} else if(tipoMusica == "Pagode"){
								mensagem = ResourceStringProvider.LookupString(5762);
							}
							GameObject.Find (ResourceStringProvider.LookupString(5949)).guiText.text = mensagem;
						}
					}
				}
			}
			return;
		}
		
		// Reached only once terminou is set, because the branch above returns until then. A press
		// counts only if it began and ended on the button; sliding off parks the press position.
		if(GameObject.Find (ResourceStringProvider.LookupString(6053)).guiTexture.HitTest(primeiroToque)){
			
			if(!GameObject.Find (ResourceStringProvider.LookupString(6053)).guiTexture.HitTest(segundoToque)){
				primeiroToque = new Vector3(3000,3000,0);
			}
			
			if(toqueNaTela){
				GameObject.Find ("sair").GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
				GameObject.Find (ResourceStringProvider.LookupString(6053)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15561));
				
				GameObject.Find ("BG").transform.position = new Vector3 (0,0,0);
				GameObject.Find ("metronomo").transform.position = new Vector3 (1,0,0);
				
				
				GameObject.Find ("relatorio").transform.position = new Vector3 (0.5f,0.8f,0);
				GameObject.Find ("cubo").transform.position = new Vector3 (1, 0, 0);
				
				GameObject.Find ("focus").transform.position = new Vector3 (0.5f,0.1f,0);
				// Setting OK lets the countdown chain start again on the next clicks.
				textDelay.text = "OK";
				
				
				
				
				batida = false;
				nota = false;
				c = 0;
				terminou = false;
				numeroDeBatidas = 0;
				b = 0;
				proximaBatida = 0;
				proximoPasso = 0;
				variacao = 0;
				maiorB = 0;
				somaChuteFinal = 0;
				s = string.Empty;
				dalayFinal = string.Empty;
				
				for(int i=0 ; i < 40 ; i++){
					tempoBatida[i] = 0;
					
					tempoNota[i] = 0;
					
					tempoDelay[i] = 0;
					
				}
				primeiroToque = new Vector3(1000,1000,0);
			}
		}
		
		if(GameObject.Find ("sair").guiTexture.HitTest(primeiroToque)){
			
			if(!GameObject.Find ("sair").guiTexture.HitTest(segundoToque)){
				primeiroToque = new Vector3(3000,3000,0);
			}
			
			if(toqueNaTela){
				
				// saindo makes every later Update return at once, so no input is handled during
				// the fade.
				saindo = true;
				
				fd.FadeToLevel("_Darkness");
				
				primeiroToque = new Vector3(1000,1000,0);
			}
		}
		
		
	}

	/// <summary>
	/// Started when a run finishes; after 1.5 s it plays another animation on the exit and restart
	/// buttons.
	/// </summary>
	IEnumerator ExitSequence(){
		yield return new WaitForSeconds(1.5f);
		GameObject.Find ("sair").GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15301));
		GameObject.Find (ResourceStringProvider.LookupString(6053)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15301));
	}

	/// <summary>
	/// Only Samba and Pagode change the instruction, report and focus texts; any other value leaves
	/// the scene texts as they are.
	/// </summary>
	private void ajustarTextInst(string tipoMusica){
		if (tipoMusica == "Samba"){
			GameObject.Find ("textInst").guiText.text = "Desativar o ponto triplo";
			GameObject.Find ("relatorio").guiText.text = ResourceStringProvider.LookupString(5673);
			GameObject.Find ("focus").guiText.text = ResourceStringProvider.LookupString(5561);
		} else if (tipoMusica == "Pagode"){
			GameObject.Find ("textInst").guiText.text = "Desativar ponto triplo se o toque na bateria possuir triplinhas";
			GameObject.Find ("relatorio").guiText.text = ResourceStringProvider.LookupString(5512);
			GameObject.Find ("focus").guiText.text = ResourceStringProvider.LookupString(5376);
		}
	}

}
