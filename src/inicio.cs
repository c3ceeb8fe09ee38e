/*
 * Runs the title screen. On start it creates the storage folders, estimates the physical screen
 * diagonal, chooses and saves a render resolution, and applies the saved or system language to the
 * labels. Each frame, Update turns touches into presses on the settings button, the back button,
 * three language buttons and a two-button prompt, chosen by the static SettingsOpen and
 * QuitPromptOpen flags. The prompt serves both the Escape exit question and the update notice
 * raised by the checkVersion coroutine, and QuitAction tells its Yes button which one it is
 * answering.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using System;

public class inicio : MonoBehaviour {

	/// <summary>
	/// While true, Update sends touches to the back and language buttons instead of the settings
	/// button.
	/// </summary>
	public static bool QuitPromptOpen;
	public static bool SettingsOpen;
	private Vector3 touchPosition;
	private Vector3 touchStart;
	private bool touchEnded;
	private int lastCheckDay;
	/// <summary>
	/// Compared with the integer that checkVersion downloads; a larger remote number raises the
	/// update prompt.
	/// </summary>
	private int currentVersion = 43;
	private string versionLabel = ResourceStringProvider.LookupString(13711);
	private string versionSuffix = ResourceStringProvider.LookupString(13705);
	/// <summary>
	/// Starts as pt-BR and is overwritten by Start and IdiomaAtual; Update and checkVersion use it
	/// to pick the prompt text.
	/// </summary>
	public static string LanguageCode = "pt-BR";
	string message = string.Empty;
	private string basePath;
	private bool useAmazonStore;
	private float y1;
	private float x1;
	/// <summary>
	/// Diagonal in inches, built from the squared width and height in inches held in x1 and y1.
	/// </summary>
	private float screenInches;
	/// <summary>
	/// Debounce for the settings and back buttons: a press is ignored until realtimeSinceStartup
	/// passes this value, which is set half a second ahead after each accepted press.
	/// </summary>
	private float nextTouchTime;
	public GameObject audioSrc;
	/// <summary>
	/// 0 makes Yes quit and 1 makes it open the store page; 2 is only checked by the No button,
	/// which then restores its label.
	/// </summary>
	public static int QuitAction;

	/// <summary>
	/// Any exception from the ad setup is logged, so the rest of the scene still loads.
	/// </summary>
	void Awake(){
		try
		{
			if (Advertisement.isSupported)
			{

				// The second argument, false, turns test mode off.
				Advertisement.Initialize("632097462", false);

			}
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}	
	}
		
	void Start () {
		basePath = PathProvider.GetDataPath();
		// Removing "/files" gives the parent folder, so Backup and files are created side by side
		// there; a path without "/files" stays unchanged.
		basePath = basePath.Replace("/files","");
		if(!DirectoryHelper.DirectoryExists(basePath + "/Backup"))
		{
			DirectoryHelper.CreateDirectory(basePath + "/Backup");
			// The files folder is only checked when Backup had to be created.
			if(!DirectoryHelper.DirectoryExists(basePath + "/files"))
			{
				DirectoryHelper.CreateDirectory(basePath + "/files");
			}
		}
		if(!DirectoryHelper.DirectoryExists(Application.persistentDataPath + "/music"))
		{
			DirectoryHelper.CreateDirectory(Application.persistentDataPath + "/music");
		}
		if(!DirectoryHelper.DirectoryExists(Application.persistentDataPath + "/data/fb"))
		{
			DirectoryHelper.CreateDirectory(Application.persistentDataPath + "/data/fb");
		}
		if(!DirectoryHelper.DirectoryExists(Application.persistentDataPath + "/data"))
		{
			DirectoryHelper.CreateDirectory(Application.persistentDataPath + "/data");
		}
		
		
		int processadores = SystemInfo.processorCount;
		x1=0f;
		y1 =0f;
		screenInches = 0f;
		int resWidth = 0;
		int resHeight = 0;
		// In the Windows editor none of the device queries run, so screenInches stays 0 and the
		// resolution depends on Screen.width alone.
		if(Application.platform != RuntimePlatform.WindowsEditor)
		{
			string AndroidVER = SystemInfo.operatingSystem;
			int AndroidVer;
			// Reads the two characters after "API-" in the OS string; for example "...API-19..."
			// gives 19, and if they are not digits TryParse leaves 0.
			int v1 = AndroidVER.IndexOf("API-");
			int.TryParse(AndroidVER.Substring(v1+4,2), out AndroidVer);
			PlayerPrefs.SetInt("apiVersion", AndroidVer);
			
			if(AndroidVer>18)
			{
				AdBanner.Initialize(false);
			}
			float density = AndroidReflection.DensityDPI;
			float dispDensity = (AndroidReflection.XDPI + AndroidReflection.YDPI)/2;
			// When the density value is within 20 of the mean of the measured x and y DPI, each
			// axis uses its own DPI; otherwise both axes divide by the density. Example: 1080x1920
			// pixels at 480 dpi gives sqrt(2.25² + 4²) ≈ 4.59 inches.
			if (Mathf.Abs (density - dispDensity) < 20)
			{
				y1 = Mathf.Pow(AndroidReflection.HeightPixels / AndroidReflection.YDPI, 2);
				x1 = Mathf.Pow(AndroidReflection.WidthPixels / AndroidReflection.XDPI, 2);
				screenInches = Mathf.Sqrt(y1 + x1);
			}
			else
			{
				y1 = Mathf.Pow((float) AndroidReflection.HeightPixels / AndroidReflection.DensityDPI, 2);
				x1 = Mathf.Pow((float) AndroidReflection.WidthPixels / AndroidReflection.DensityDPI, 2);
				screenInches = Mathf.Sqrt(y1 + x1);
			}
		}

		// A failed measurement can produce NaN, so 0 is stored instead.
		if (float.IsNaN(screenInches))
		{
			screenInches = 0;
		}
		PlayerPrefs.SetFloat("IAMAYO",screenInches);

		// A saved width of 0 means no choice has been made yet. The table maps screen width to a
		// 16:9 size once and saves it, so later launches reuse it; for example, a 720-pixel-wide
		// screen gets 864x486.
		if(PlayerPrefs.GetInt("resWidth") == 0)
		{
			if(Screen.width < 321)	{	resWidth = 432;		resHeight = 243;	}
			else if(Screen.width < 481)	{ resWidth = 576;		resHeight = 324;	}
			else if(Screen.width < 801)	{ resWidth = 864;		resHeight = 486;	}
			else if(Screen.width < 961)	{ resWidth = 960;		resHeight = 540;	}
			else if(Screen.width < 1281)	{
				// Widths from 961 to 1280 get 1280x720 only when the diagonal is over 6 inches and
				// there is more than one core.
				if(screenInches > 6 && processadores > 1)	{	resWidth = 1280;		resHeight = 720;	}
				else	{	resWidth = 960;		resHeight = 540;	}
			}
			else	{	resWidth = 1280;		resHeight = 720;	}

			PlayerPrefs.SetInt("resWidth", resWidth);
			PlayerPrefs.SetInt("resHeight", resHeight);
		}
		else
		{
			resWidth = PlayerPrefs.GetInt("resWidth");
			resHeight = PlayerPrefs.GetInt("resHeight");
		}


		// false keeps the game windowed rather than fullscreen.
		Screen.SetResolution(resWidth, resHeight, false);

		GameObject.Find("logod51d").GetComponent<Animator>().Play("logoShow");
		GameObject.Find("botaoNao").GetComponent<Animator>().Play("idle");

		// lastCheckDay must be loaded before the coroutine starts, because checkVersion compares
		// it with today's day of the month.
		if(Application.internetReachability.ToString() != "NotReachable")
		{
			lastCheckDay = PlayerPrefs.GetInt("DiaComecou");
			StartCoroutine(checkVersion());

		}

		// For pt-BR, Botoes stays where the scene placed it; es and en move it to the x position
		// their language buttons also use.
		if(PlayerPrefs.GetString("Language") != string.Empty)
		{
			LanguageCode = PlayerPrefs.GetString("Language");
			IdiomaAtual(LanguageCode);
			if(LanguageCode == "es")
			{
				GameObject.Find("Botoes").transform.localPosition = new Vector3(0.83f,0.647f,1.21f);
			}
			else if(LanguageCode == "en")
			{
				GameObject.Find("Botoes").transform.localPosition = new Vector3(0.63f,0.647f,1.21f);
			}
		}
		else
		{
			// On first launch the system language decides: Portuguese keeps the default pt-BR,
			// Spanish maps to es, and every other language maps to en.
			if(Application.systemLanguage == SystemLanguage.Portuguese)
			{
				PlayerPrefs.SetString("Language", "pt-BR");
			}
			else if(Application.systemLanguage == SystemLanguage.Spanish)
			{
				PlayerPrefs.SetString("Language", "es");
				LanguageCode = "es";
				GameObject.Find("Botoes").transform.localPosition = new Vector3(0.83f,0.647f,1.21f);
			}
			else
			{
				PlayerPrefs.SetString("Language", "en");
				LanguageCode = "en";
				GameObject.Find("Botoes").transform.localPosition = new Vector3(0.63f,0.647f,1.21f);
			}
			IdiomaAtual(LanguageCode);
		}
	}
	/// <summary>
	/// A press counts only when a touch begins on a button and ends while touchStart is still on
	/// it. Sliding off moves touchStart to (3000,3000), away from every button, which cancels the
	/// press.
	/// </summary>
	void Update () {

		int i = 0;
		Touch touch;

		touchEnded = false;

		// With several touches the last one wins, because each pass overwrites touchPosition and
		// touchEnded.
		for(i = 0; i < Input.touchCount; i++)
		{
			touch = Input.GetTouch(i);
			touchPosition = touch.position;
			if (touch.phase == TouchPhase.Began)
			{
				touchStart = touchPosition;
			}

			touchEnded = false;

			if (touch.phase == TouchPhase.Ended)
			{
				touchEnded = true;
			}

		}

		if(!SettingsOpen && !QuitPromptOpen)
		{
			if(GameObject.Find("botaoNao").guiTexture.HitTest(touchStart))
			{
				if(!GameObject.Find("botaoNao").guiTexture.HitTest(touchPosition)) 
				{	touchStart = new Vector3(3000,3000,0);	}

				if((touchEnded == true) && Time.realtimeSinceStartup > nextTouchTime)
				{
					audioSrc.audio.Play();
					SettingsOpen = true;
					nextTouchTime = Time.realtimeSinceStartup + 0.5f;
					// Panel is shown by moving it to the origin; the back button later sends it
					// away through moveAwayAfter.
					GameObject.Find("Panel").transform.position = new Vector3(0,0,0);
					GameObject.Find("botaoNao").GetComponent<Animator>().Play("idle");
					GameObject.Find("logod51d").GetComponent<Animator>().Play("logoHide");
					GameObject.Find("botoesIdioma").GetComponent<Animator>().Play("botoesIdiomaShow");
				}
			}
		}
		else if(SettingsOpen || QuitPromptOpen)
		{
			// The back button also reacts while the prompt is open, but it clears only
			// SettingsOpen.
			if(GameObject.Find("botaoVoltar").guiTexture.HitTest(touchStart))
			{
				if(!GameObject.Find("botaoVoltar").guiTexture.HitTest(touchPosition)) 
				{	touchStart = new Vector3(3000,3000,0);	}
				if(touchEnded == true && Time.realtimeSinceStartup > nextTouchTime)
				{
					audioSrc.audio.Play();
					SettingsOpen = false;
					StartCoroutine(moveAwayAfter("Panel", 0.3f));
					nextTouchTime = Time.realtimeSinceStartup + 0.5f;
					GameObject.Find("botaoNao").GetComponent<Animator>().Play("botaoShow");
					GameObject.Find("logod51d").GetComponent<Animator>().Play("logoShow");
					GameObject.Find("botoesIdioma").GetComponent<Animator>().Play("botoesIdiomaHide");
				}
			}
			


			// The language buttons have no debounce. Each one saves the choice, relabels through
			// IdiomaAtual and moves Botoes to that language's x position.
			if(GameObject.Find("botPT").guiTexture.HitTest(touchStart))
			{
				if(!GameObject.Find("botPT").guiTexture.HitTest(touchPosition)) 
				{	touchStart = new Vector3(3000,3000,0);	}
				if(touchEnded == true)
				{
					audioSrc.audio.Play();
					PlayerPrefs.SetString("Language", "pt-BR");
					IdiomaAtual("pt-BR");
					GameObject.Find("Botoes").transform.localPosition = new Vector3(0.43f,0.647f,1.21f);
				}
			}
			
			if(GameObject.Find("botEN").guiTexture.HitTest(touchStart))
			{
				if(!GameObject.Find("botEN").guiTexture.HitTest(touchPosition)) 
				{	touchStart = new Vector3(3000,3000,0);	}
				if(touchEnded == true)
				{
					audioSrc.audio.Play();
					PlayerPrefs.SetString("Language", "en");
					IdiomaAtual("en");
					GameObject.Find("Botoes").transform.localPosition = new Vector3(0.63f,0.647f,1.21f);
				}
			}
			
			if(GameObject.Find("botES").guiTexture.HitTest(touchStart))
			{
				if(!GameObject.Find("botES").guiTexture.HitTest(touchPosition)) 
				{	touchStart = new Vector3(3000,3000,0);	}
				if(touchEnded == true)
				{
					audioSrc.audio.Play();
					PlayerPrefs.SetString("Language", "es");
					IdiomaAtual("es");
					GameObject.Find("Botoes").transform.localPosition = new Vector3(0.83f,0.647f,1.21f);
				}
			}
			
		}
		// Escape opens the exit prompt only when neither overlay is open, and QuitAction 0 makes
		// Yes quit.
		if(!QuitPromptOpen && !SettingsOpen)
		{
			if(SettingsOpen == false && Input.GetKeyDown(KeyCode.Escape))
			{
				QuitPromptOpen = true;
				QuitAction = 0;
				// The prompt parts are moved into view before their show animations play.
				GameObject.Find("sair").transform.localPosition = new Vector3(0,0,0);
				GameObject.Find("sairSim").transform.localPosition = new Vector3(0.28f,0.5f,1.1f);
				GameObject.Find("sairNao").transform.localPosition = new Vector3(0.72f,0.5f,1.1f);
				message = "Você deseja sair do aplicativo?";
				if(LanguageCode == "es")
				{	message = "¿Quiere salir de la aplicación?";	}
				else if(LanguageCode == "en")
				{	message = "Do you want to exit of this application?";	}
				GameObject.Find("sairMsg").guiText.text = message;
				GameObject.Find("sairFundo").GetComponent<Animator>().Play("pauseEsc");
				GameObject.Find("sairSim").GetComponent<Animator>().Play("botaoShow");
				GameObject.Find("sairNao").GetComponent<Animator>().Play("botaoShow");
				GameObject.Find("sairMsg").GetComponent<Animator>().Play("sairShow");
			}
		}
		else
		{
			// The prompt buttons play no sound and skip the nextTouchTime debounce.
			if(GameObject.Find("sairSim").guiTexture.HitTest(touchStart))
			{
				if(!GameObject.Find("sairSim").guiTexture.HitTest(touchPosition)) 
				{	touchStart = new Vector3(3000,3000,0);	}
				
				if(touchEnded == true)
				{
					if(QuitAction == 0)
					{
						Application.Quit();
					}
					else if(QuitAction == 1)
					{
						if(useAmazonStore==false)
						{
							Application.OpenURL("https://play.google.com/store/apps/details?id=com.LorvoFen2.PalavraCompleta");
						}
						else
						{
							Application.OpenURL("amzn://apps/android?asin=B00KD6WH7W");
						}
						QuitPromptOpen = false;
						// Parking touchStart keeps the No check below, which runs in the same
						// frame, from firing on the same release.
						touchStart = new Vector3(3000,3000,0);
						GameObject.Find("sairFundo").GetComponent<Animator>().Play("botaoHide");
						GameObject.Find("sairSim").GetComponent<Animator>().Play("idle");
						GameObject.Find("sairNao").GetComponent<Animator>().Play("idle");
						GameObject.Find("sairMsg").GetComponent<Animator>().Play("sairOff");
					}
				}
			}
			if(GameObject.Find("sairNao").guiTexture.HitTest(touchStart))
			{
				if(!GameObject.Find("sairNao").guiTexture.HitTest(touchPosition)) 
				{	touchStart = new Vector3(3000,3000,0);	}
				
				if(touchEnded == true)
				{
					QuitPromptOpen = false;
					touchStart = new Vector3(3000,3000,0);
					GameObject.Find("sairFundo").GetComponent<Animator>().Play("botaoHide");
					GameObject.Find("sairSim").GetComponent<Animator>().Play("idle");
					GameObject.Find("sairNao").GetComponent<Animator>().Play("idle");
					GameObject.Find("sairMsg").GetComponent<Animator>().Play("sairOff");
					// After a QuitAction 2 prompt, the No label is reset to the current language's
					// back word.
					if(QuitAction == 2)
					{
						if(LanguageCode == "pt-BR")
						{
							GameObject.Find("sairNao/nomeBotao").guiText.text = "VOLTAR";
						}
						else if(LanguageCode == "es")
						{
							GameObject.Find("sairNao/nomeBotao").guiText.text = "ATRÁS";
						}
						else
						{
							GameObject.Find("sairNao/nomeBotao").guiText.text = "BACK";
						}
					}
				}
			}
			
		}
		
		
	}
	/// <summary>
	/// Rewrites every fixed menu label for the given code and stores the code in LanguageCode. An
	/// unknown code changes no text but is still stored.
	/// </summary>
	void IdiomaAtual(string IDIOM)
	{
		if(IDIOM == "pt-BR"){
			GameObject.Find("botaoPlay/nomeBotao").guiText.text = "INICIAR";
			GameObject.Find("botaoFB/nomeBotao").guiText.text = "Conectar";
			// The version text joins two resource strings with a localized connector on a second
			// line.
			GameObject.Find("botaoNao").guiText.text = versionLabel+"\n de "+versionSuffix;
			GameObject.Find("nomeNao/nomeBotao").guiText.text = "SAIR";
			GameObject.Find("nomeVoltar/nomeBotao").guiText.text = "VOLTAR";
			GameObject.Find("botaoFecharInfo/nomeBotao").guiText.text = "VOLTAR";
			GameObject.Find("sairNao/nomeBotao").guiText.text = "VOLTAR";
			GameObject.Find("sairMsg").guiText.text = "Você deseja sair do aplicativo?";
			GameObject.Find("carregandoTxt").guiText.text = "Carregando...";
		}
		else if( IDIOM == "en")
		{
			GameObject.Find("botaoPlay/nomeBotao").guiText.text = "START";
			GameObject.Find("botaoFB/nomeBotao").guiText.text = "Connect";
			GameObject.Find("botaoNao").guiText.text = versionLabel+"\n of "+versionSuffix;
			GameObject.Find("nomeNao/nomeBotao").guiText.text = "EXIT";
			GameObject.Find("nomeVoltar/nomeBotao").guiText.text = "BACK";
			GameObject.Find("botaoFecharInfo/nomeBotao").guiText.text = "BACK";
			GameObject.Find("sairNao/nomeBotao").guiText.text = "BACK";
			GameObject.Find("sairMsg").guiText.text = "Do you want to exit of this application?";
			GameObject.Find("carregandoTxt").guiText.text = "Loading...";
		}
		else if( IDIOM == "es")
		{
			GameObject.Find("botaoPlay/nomeBotao").guiText.text = "INICIO";
			GameObject.Find("botaoFB/nomeBotao").guiText.text = "Conectar";
			GameObject.Find("botaoNao").guiText.text = versionLabel+"\n de "+versionSuffix;
			GameObject.Find("nomeNao/nomeBotao").guiText.text = "SALIR";
			GameObject.Find("nomeVoltar/nomeBotao").guiText.text = "ATRÁS";
			GameObject.Find("botaoFecharInfo/nomeBotao").guiText.text = "ATRÁS";
			GameObject.Find("sairNao/nomeBotao").guiText.text = "ATRÁS";
			GameObject.Find("sairMsg").guiText.text = "¿Quiere salir de la aplicación?";
			GameObject.Find("carregandoTxt").guiText.text = "Cargando...";
		}
		LanguageCode = IDIOM;
	}

	/// <summary>
	/// The move waits Delay seconds, so animations started in the same frame can run first.
	/// </summary>
	IEnumerator moveAwayAfter( string TargetName, float Delay)
	{
		yield return new WaitForSeconds(Delay);
		GameObject.Find(TargetName).transform.position = new Vector3(10,0,0);
	}
	/// <summary>
	/// Does nothing when the saved DiaComecou equals today's day of the month. Otherwise it
	/// downloads an integer and, if that is above currentVersion, saves today and shows the update
	/// prompt. The day is saved only when an update is found, so if none is found the check repeats
	/// on every launch.
	/// </summary>
	IEnumerator checkVersion()
	{	
		int parsedValue =0;
		int remoteValue;
		int Day = DateTime.Now.Day;
		if(lastCheckDay != Day)
		{
		WWW Request =new WWW("http://lorvofen.net/apps/palavracompleta/checkVersion.php");
		while(!Request.isDone)
			yield return null;
		// A network error ends the check silently and saves nothing.
		if(!String.IsNullOrEmpty(Request.error))
		{
			yield break;
		}
			// Text that is not a number becomes 0, which never exceeds currentVersion.
			if(int.TryParse(Request.text, out parsedValue))
			{	remoteValue = int.Parse(Request.text);	}
			else
			{	remoteValue =0;	}
				
			
			if(remoteValue > currentVersion)
			{
				PlayerPrefs.SetInt("DiaComecou", Day);
				// The value 1000 switches the Yes button to the alternate store link.
				if(remoteValue == 1000)
				{
					useAmazonStore = true;
				}
				// If settings are open, no prompt appears, but the day was already saved, so the
				// notice waits for a different day.
				if(SettingsOpen == false)
				{
					QuitPromptOpen = true;
					QuitAction =1;
					GameObject.Find("sair").transform.localPosition = new Vector3(0,0,0);
					// These rows sit at 0.4, lower than the 0.5 used by the exit prompt.
					GameObject.Find("sairSim").transform.localPosition = new Vector3(0.28f,0.4f,1.1f);
					GameObject.Find("sairNao").transform.localPosition = new Vector3(0.72f,0.4f,1.1f);
					
					message = "Atualização! Compre a nova versão na Play Store.";
					if(LanguageCode == "es")
					{
						message = "Actualización! Compre la nueva versión en PlayStore.";
					}
					else if(LanguageCode == "en")
					{
						message = "Update! Please, buy the new version on Play Store.";
					}
					GameObject.Find("sairMsg").guiText.text = message;
					GameObject.Find("sairFundo").GetComponent<Animator>().Play("pauseEsc");	
					GameObject.Find("sairSim").GetComponent<Animator>().Play("botaoShow");
					GameObject.Find("sairNao").GetComponent<Animator>().Play("botaoShow");
					GameObject.Find("sairMsg").GetComponent<Animator>().Play("sairShow");
				}
			}	
		}
		else
		{
			yield break;
		}
	}
}
