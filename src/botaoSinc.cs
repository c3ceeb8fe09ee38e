/*
 * Applies the step on release rather than on press. A touch that begins on the button arms
 * somaTempo and plays a press animation and a click sound. The value changes only if that touch
 * ends on the button while still armed.
 */
using UnityEngine;

/// <summary>
/// Plus or minus button that changes GameController.SyncOffset by one while the game is paused,
/// clamped to the range -13 to 13.
/// </summary>
public class botaoSinc : MonoBehaviour {

	bool toqueNaTela;
	bool soma;
	bool somaTempo;
	Animator anim;
	public bool mais;
	public GameObject audioSrc;
	public AudioClip soundClip;
	GUIText valorSinc;
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();
		toqueNaTela = false;
		soma = false;
		somaTempo = false;
		valorSinc = GameObject.Find ("valorSinc").guiText;
		
	}
	
	// Update is called once per frame
	void Update () {
		if(GameController.isPaused){
			if(!soma){
				// toqueNaTela ends up reflecting only the last touch examined, since each
				// iteration overwrites it.
				for (int i = 0 ; i < Input.touchCount ; i++){
					Touch touch = Input.GetTouch(i);
					
					if(guiTexture.HitTest(touch.position)){
						toqueNaTela = true;
						if(touch.phase == TouchPhase.Began){
							anim.Play (ResourceStringProvider.LookupString(13934));
							somaTempo = true;
							audioSrc.audio.clip = soundClip;
							audioSrc.audio.Play();
							
						}
						
						if(touch.phase == TouchPhase.Ended){
							if(somaTempo){
								if(mais){
									if(GameController.SyncOffset < 13){
										GameController.SyncOffset = GameController.SyncOffset + 1;
									}
								} else {
									if(GameController.SyncOffset > -13){
										GameController.SyncOffset = GameController.SyncOffset - 1;
									}
								}
								valorSinc.text = "" + GameController.SyncOffset;
							} else {
								anim.Play (ResourceStringProvider.LookupString(15307));
							}
							
							somaTempo = false;
						}
					} else {
						toqueNaTela = false;
					}
					
				}
				// If the last touch examined is not over the button, a pending press is cancelled
				// and the other animation plays, so sliding off never changes the offset.
				if(!toqueNaTela){
					if(somaTempo){
						anim.Play (ResourceStringProvider.LookupString(15307));
						
						somaTempo = false;
					}
				}
			}
		}
	}

	

}
