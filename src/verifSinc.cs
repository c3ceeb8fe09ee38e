/*
 * Swings the cube along x between -0.25 and 0.25 and plays the audio source at each end. Two
 * buttons add or subtract one from the integer shown in txtActualDalay.
 */
using UnityEngine;

public class verifSinc : MonoBehaviour {
	Transform cubo;
	float freq = 1;
	float timeSum;
	float t;
	Animator animCubo;
	Animator anim;
	int som = 0;
	Vector3 posicaoToque;
	Vector3 padraoV;
	bool buttonUp;
	GUITexture btnGUI1;
	GUITexture btnGUI2;
	GUIText txt;

	// Use this for initialization
	void Start () {
		cubo = GameObject.Find("cubo").transform;
		animCubo = GameObject.Find ("sincroniza").GetComponent<Animator>();
		anim = GameObject.Find("marquinho").GetComponent<Animator>();
		btnGUI1 = GameObject.Find ("btn1").guiTexture;
		btnGUI2 = GameObject.Find ("btn2").guiTexture;
		txt = GameObject.Find("txtActualDalay").guiText;
	}
	
	// Update is called once per frame
	void Update () {

		if(Input.touchCount == 1){ 
			Touch touch0 = Input.GetTouch(0);
			
			posicaoToque = touch0.position;
			buttonUp = false;
			if(touch0.phase == TouchPhase.Began){
				padraoV = posicaoToque;
			}
			if(touch0.phase == TouchPhase.Ended){
				buttonUp = true;
			}
		}

		// A press counts only if it began and ended on the button; sliding off cancels it by
		// parking padraoV at (1000,1000). int.Parse throws if the text is not an integer.
		if(btnGUI1.HitTest(padraoV)){
			if(!btnGUI1.HitTest(posicaoToque)){
				padraoV = new Vector3(1000,1000,0);
			} else if(buttonUp){
				padraoV = new Vector3(1000,1000,0);
				txt.text = "" + (int.Parse(txt.text) + 1);
			}
		}
		if(btnGUI2.HitTest(padraoV)){
			if(!btnGUI2.HitTest(posicaoToque)){					
				padraoV = new Vector3(1000,1000,0);
			} else if(buttonUp){
				padraoV = new Vector3(1000,1000,0);
				txt.text = "" + (int.Parse(txt.text) - 1);
			}
		}

		// With freq 1, t first rises from 0 to 1 in 1 s, then runs between 1 and -1, taking 2 s
		// per sweep; x is t × 0.25.
		if(som == 0){

			t += Time.deltaTime;
			if(t >= freq){
				timeSum = 0.25f;
				som = 1;
				audio.Play();
				anim.Play(ResourceStringProvider.LookupString(5455));
			} else {
				timeSum = t  * 0.25f / freq;
			}
		} else {

			t -= Time.deltaTime;
			if(t <= -freq){
				timeSum = -0.25f;
				som = 0;
				audio.Play();
				animCubo.Play(ResourceStringProvider.LookupString(5455));
			} else {
				timeSum = t  * 0.25f / freq;
			}
	    }

		cubo.position = new Vector3(timeSum,0,0);

		
	}
}
