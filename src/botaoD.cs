/*
 * Drives a localized touch button whose press plays the click animation and its own sound clip. A
 * release after a press locks input for 0.3 s of real time and then unlocks it, without loading a
 * scene. In the "scene_restart" scene, the button is marked selected, and touchEnabled is set true
 * whenever GameController reports pause or game over. The idle animation returns when the touch
 * leaves the button or when a release follows no press.
 */
using UnityEngine;

public class botaoD : MonoBehaviour {
	public string nome;
	public string nomeEN;
	public string nomeES;
	public GUIText nomeBotao;
	bool touchBotao = false;
	bool touchAnim = false;
	bool startClick = false;
	Animator animator;
	public GameObject audioSrc;
	public AudioClip som;
	bool selected = false;
	private float timeTransition;
	private bool touchEnabled = true;

	void Start () {
		nomeBotao.text = nome;
		
		if (PlayerPrefs.GetString ("Language") == "es") {
			nomeBotao.text = nomeES;
		} else if (PlayerPrefs.GetString ("Language") == "en") {
			nomeBotao.text = nomeEN;
		}
		
		animator = GetComponent<Animator>();
		
		touchBotao = false;
		touchAnim = false;
		
		startClick = false;
		
		if (Application.loadedLevelName == "scene_restart")
		{
			selected = true;
		}
	}
	
	void Update () {
		if (selected)
		{
			if (GameController.isPaused || GameController.isGameOver)
			{
				touchEnabled = true;
			}
		}

		if (touchEnabled)
		{
			if (startClick == false)
			{
				//Testa clique no botão
				for (int i = 0; i < Input.touchCount; ++i)
				{
					Touch touch = Input.GetTouch (i);
					if ((guiTexture.HitTest (touch.position)))
					{
						touchBotao = true;
						if (touch.phase == TouchPhase.Began)
						{						
							//Anima se tocou no botão
							animator.Play ("botaoClick_anim");
							touchAnim = true;
							
							// The clip is assigned to the shared audio source on every press, so
							// the source plays whichever button was touched last.
							audioSrc.audio.clip = som;
							audioSrc.audio.Play();
						}
						else if (touch.phase == TouchPhase.Ended)
						{
							if (touchAnim)
							{
								startClick = true;
								// realtimeSinceStartup ignores Time.timeScale, so the 0.3 s lock
								// still ends while the game is paused.
								timeTransition = Time.realtimeSinceStartup + 0.3f;
							}
							else
							{
								// Only a release with no earlier press restores the idle animation
								// here. After a counted click the animator stays in its click
								// state.
								animator.Play ("botao_anim");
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
			else
			{
				if (timeTransition < Time.realtimeSinceStartup)
				{
					startClick = false;
				}
			}
		}
	}
}
