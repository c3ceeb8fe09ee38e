/*
 * Runs the difficulty-choice screen. Start shows the title texture for the saved language and
 * resets the saved totalPart to 0, and Update fades back to the main menu through ScreenFader on
 * Escape or on a tap of the back button.
 */
using UnityEngine;

public class menuDif : MonoBehaviour {
	protected ScreenFader clFade;
	public Texture escolhaES;
	public Texture escolhaEN;
	bool  flagSSound;
	public GameObject audioSrc;
	bool goNext;
	bool tchVoltar;

	// Use this for initialization
	void Start () {
	
		if(PlayerPrefs.GetString("Language") == "es")
		{
			GameObject.Find("escolhaNome").guiTexture.texture = escolhaES;
		}
		else if(PlayerPrefs.GetString("Language") == "en")
		{
			GameObject.Find("FundoEscolhaDif").transform.localScale = new Vector3(1.2f,1.3f,0);
			GameObject.Find("escolhaNome").guiTexture.texture = escolhaEN;
		}
		
		clFade = GetComponent<ScreenFader>();
		PlayerPrefs.SetFloat("totalPart", 0);
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			clFade.FadeToLevel("menuPrincipal");
		}
		// Once a fade has started, touches are ignored so the back press cannot repeat.
		if(goNext == true)
		{
		return;
		}


		int i = 0;
		
		for(i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if(GameObject.Find("botaoVoltarMenu").guiTexture.HitTest(touch.position))
			{
					tchVoltar = true;
					// The sound plays on touch-down and marks flagSSound; leaving the screen needs
					// that same press to end over the button.
					if (touch.phase == TouchPhase.Began)
					{
				audioSrc.audio.Play();
						flagSSound = true;	
					}
					if (touch.phase == TouchPhase.Ended)
					{
						if ( flagSSound)
						{
							goNext = true;
							clFade.FadeToLevel("menuPrincipal");
						}
						flagSSound = false;
					}
					
			}
			else
			{
				tchVoltar = false;
			}
		}
		// When the last touch examined is off the button, flagSSound is cleared, so lifting a
		// finger that slid away does nothing.
		if(tchVoltar)
		{
			return;
		}
		if(flagSSound){
			flagSSound = false;
		}
		
	}

}
