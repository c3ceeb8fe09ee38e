/*
 * Moves the cube along x at height 0.5 from 1 down to -0.4, then jumps back to 1. It pulses the
 * cube's scale and plays the audio once per pass, at a point shifted by a button-adjusted offset.
 * The bll button pauses or resumes the motion, and btn1 and btn2 change the offset count in
 * txtActualDalay.
 */
using UnityEngine;

public class verifSinc2 : MonoBehaviour {
	Transform cubo;
	float freq = 1;
	float timeSum;
	float t;
	int dalayTime;
	float dalayTimeFinal;
	float max;
	Vector3 posicaoToque;
	Vector3 padraoV;
	bool buttonUp;
	GUITexture btnGUI;
	GUITexture btnGUI1;
	GUITexture btnGUI2;
	GUIText txt;
	
	bool final;
	bool pf;
	bool pf2;
	bool pf3;
	bool pf4;
	
	// Use this for initialization
	void Start () {
		cubo = GameObject.Find("cubo").transform;
		btnGUI = GameObject.Find ("bll").guiTexture;
		btnGUI1 = GameObject.Find ("btn1").guiTexture;
		btnGUI2 = GameObject.Find ("btn2").guiTexture;
		txt = GameObject.Find("txtActualDalay").guiText;

		max = 0.020833334f;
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
			
		// With no buttonUp check, bll toggles on the frame a press begins on it. Parking padraoV
		// keeps it to one toggle per press.
		if(btnGUI.HitTest(padraoV)){
			if(!btnGUI.HitTest(posicaoToque)){					
				padraoV = new Vector3(1000,1000,0);
			} else {
				padraoV = new Vector3(1000,1000,0);
				if(final == false){
					final = true;
				} else {
					final = false;
				}
			}
		}
		if(btnGUI1.HitTest(padraoV)){
			if(!btnGUI1.HitTest(posicaoToque)){
				padraoV = new Vector3(1000,1000,0);
			} else if(buttonUp){
				padraoV = new Vector3(1000,1000,0);
				txt.text = "" + (int.Parse(txt.text) + 1);
				dalayTime = int.Parse(txt.text);
				dalayTimeFinal = max * float.Parse(txt.text);
			}
		}
		if(btnGUI2.HitTest(padraoV)){
			if(!btnGUI2.HitTest(posicaoToque)){
				padraoV = new Vector3(1000,1000,0);
			} else if(buttonUp){
				padraoV = new Vector3(1000,1000,0);
				txt.text = "" + (int.Parse(txt.text) - 1);
				dalayTime = int.Parse(txt.text);
				dalayTimeFinal = max * float.Parse(txt.text);
			}
		}

		if(final == false){
			t -= Time.deltaTime;
			
			// Below -0.4, t wraps to 1 and the once-per-pass flags clear, so a pass lasts about
			// 1.4 s. The scale pulse spans t from 0.27 to 0.23.
			if(t < -0.4f){
				t = 1;
				pf = false;
				pf3 = false;
				pf4 = false;
				
			}
			if(t < 0.27f && pf3 == false){
				Debug.Log("333333333333333333333333");
				cubo.localScale = new Vector3(1.2f, 1.2f, 1);
				pf3 = true;
				
			}
			
			if(t < 0.23f && pf4 == false){
				Debug.Log("4444444444444444444444");
				cubo.localScale = new Vector3(1, 1, 1);
				pf4 = true;
				
			}
			// dalayTimeFinal is max times the shown count. Example: count 3 gives 0.0625, so the
			// sound plays once t drops below 0.1875, which is 0.0625 s later than with count 0.
			if(t + dalayTimeFinal < 0.25f){
				
				if(pf == false){
					audio.Play();
					pf = true;
				}
			}
			timeSum = t / freq;

			cubo.position = new Vector3(timeSum,0.5f,0);
		}
		
	}
}
