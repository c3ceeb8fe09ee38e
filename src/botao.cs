/*
 * Drives a menu button that shows a label localized from the "Language" preference. While neither
 * the quit prompt nor the settings panel is open, touches on its GUITexture are handled. A press
 * plays the click animation and sound. A release after a press fades to "inicio_scr", and further
 * input is ignored from then on. If the touch leaves the button, the idle animation comes back.
 */
using UnityEngine;

public class botao : MonoBehaviour {
	public string nome;
	public string nomeEN;
	public string nomeES;
	public GUIText nomeBotao;
	bool touchBotao = false;
	bool touchAnim = false;
	protected ScreenFader clFade;
	bool startClick = false;
	Animator animator;
	public GameObject audioSrc;
	
	void Start () {
		// Expected on the same GameObject. The click path calls FadeToLevel on it.
		clFade = GetComponent<ScreenFader>();
		
		nomeBotao.text = nome;
		
		// The label follows "Language": "es" or "en" pick the translation, and any other value keeps
		// nome.
		if (PlayerPrefs.GetString ("Language") == "es") {
			nomeBotao.text = nomeES;
		} else if (PlayerPrefs.GetString ("Language") == "en") {
			nomeBotao.text = nomeEN;
		}
		
		animator = GetComponent<Animator>();
		
		touchBotao = false;
		touchAnim = false;
		
		startClick = false;
		
		animator.Play ("botao_anim");
	}
	
	void Update () {
		if (inicio.QuitPromptOpen == false && inicio.SettingsOpen == false && startClick == false)
		{
			//Testa clique no botão
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch (i);
				if ((guiTexture.HitTest (touch.position)))
				{
					// Each touch overwrites touchBotao, so the last touch in the loop decides
					// whether the button counts as held.
					touchBotao = true;
					if (touch.phase == TouchPhase.Began)
					{						
						//Anima se tocou no botão
						animator.Play ("botaoClick_anim");
						touchAnim = true;
						
						audioSrc.audio.Play();
					}
					else if (touch.phase == TouchPhase.Ended)
					{
						animator.Play ("botao_anim");
						
						// A release only counts if this button saw the press, so a finger sliding
						// on from elsewhere does nothing.
						if (touchAnim)
						{
							startClick = true;
							
							clFade.FadeToLevel( "inicio_scr" );
						}
						touchAnim = false;
					}
				}
				else
				{
					touchBotao = false;
				}
			}
			
			//Se perdeu o Touch anima "Botão normal"
			if (! touchBotao)
			{
				if (touchAnim) animator.Play ("botao_anim");
				touchAnim = false;
			}
		}
	}
}
