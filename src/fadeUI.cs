/*
 * Applies the same fade state machine to a uGUI RawImage and Text. The alpha amountu starts opaque
 * and falls to clear after Start. FadeToLevel raises it again, then either loads levelu once fully
 * black or turns back for the special name. After that round trip the screen also stays black in
 * one more scene.
 */
using UnityEngine;
using UnityEngine.UI;
public class fadeUI : MonoBehaviour
{
	/// <summary>
	/// Overlay alpha: 1 is opaque and 0 is clear.
	/// </summary>
	private float amountu = 1f;
	private bool hideu = false;
	private bool showu = false;
	private bool showTextu = false;
	private RawImage blackbgu;
	private Text loadingTextu;
	/// <summary>
	/// Both FadeToLevel branches keep this at 2, so each full fade lasts about half a second.
	/// </summary>
	private float fadeSpeedu = 2f;
	private string levelu = string.Empty;
	private bool fromLateru = false;
	private string languageu = ResourceStringProvider.LookupString(15825);

	private void Start()
	{
		amountu = 1f;
		hideu = false;
		showu = true;
		blackbgu = GameObject.Find(ResourceStringProvider.LookupString(13736)).GetComponent<RawImage>();
		loadingTextu = GameObject.Find(ResourceStringProvider.LookupString(13713)).GetComponent<Text>();
		blackbgu.enabled = true;
		languageu = PlayerPrefs.GetString(ResourceStringProvider.LookupString(15812));
		if (Application.loadedLevelName == ResourceStringProvider.LookupString(13918) || Application.loadedLevelName == ResourceStringProvider.LookupString(13728) || Application.loadedLevelName == ResourceStringProvider.LookupString(15155))
		{
			loadingTextu.enabled = true;
			// Only two language values change the label text; any other value keeps the existing
			// text.
			if (languageu == ResourceStringProvider.LookupString(15069))
			{
				loadingTextu.text = "Cargando...";
			}
			else if (languageu == ResourceStringProvider.LookupString(15284))
			{
				loadingTextu.text = "Loading...";
			}
		}
	}

	private void Update()
	{
		if (!showu)
		{
			return;
		}
		if (hideu)
		{
			if (amountu > 1f)
			{
				amountu = 1f;
				showu = false;
				if (!showTextu)
				{
					// Shows the loading label only for this one scene-to-level transition, just
					// before the load blocks the frame.
					if (Application.loadedLevelName == ResourceStringProvider.LookupString(15155) && levelu == ResourceStringProvider.LookupString(13918))
					{
						loadingTextu.enabled = true;
						if (languageu == ResourceStringProvider.LookupString(15069))
						{
							loadingTextu.text = "Cargando...";
						}
						else if (languageu == ResourceStringProvider.LookupString(15284))
						{
							loadingTextu.text = "Loading...";
						}
					}
					Application.LoadLevel(levelu);
				}
				else
				{
					hideu = false;
					// Unlike the GUITexture fader, this scene also stays black after the special
					// round trip.
					if (Application.loadedLevelName != ResourceStringProvider.LookupString(15155))
					{
						if (Application.loadedLevelName != ResourceStringProvider.LookupString(13728) || fromLateru)
						{
							showu = true;
						}
					}
				}
			}
			else
			{
				// For example, at speed 2 with a 0.02-second frame, alpha rises by 0.04 per frame.
				amountu += Time.deltaTime * fadeSpeedu;
			}
		}
		else if (Application.loadedLevelName != ResourceStringProvider.LookupString(13728) || fromLateru)
		{
			// The label disappears once the overlay is half transparent.
			if (loadingTextu.enabled && amountu < 0.5f)
			{
				loadingTextu.enabled = false;
			}
			// Below 0.1 the fade ends: alpha snaps to 0 and the image is disabled, so later
			// Updates skip the colour write.
			if (amountu < 0.1)
			{
				amountu = 0f;
				showu = false;
				blackbgu.enabled = false;
			}
			else
			{
				amountu -= Time.deltaTime * fadeSpeedu;
			}
		}
		if (blackbgu.enabled)
		{
			blackbgu.color = new Color(1f, 1f, 1f, amountu);
		}
	}

	/// <summary>
	/// Restarts the reveal from the current alpha and sets fromLateru so it also runs in the
	/// held-back scene.
	/// </summary>
	public void BeginFadeIn()
	{
		blackbgu.enabled = true;
		hideu = false;
		showu = true;
		fromLateru = true;
	}

	public void FadeToLevel(string levelName)
	{
		blackbgu.enabled = true;
		// This name triggers the round trip without a load; any other name is kept in levelu for
		// loading.
		if (levelName == ResourceStringProvider.LookupString(14472))
		{
			loadingTextu.enabled = false;
			showTextu = true;
			fadeSpeedu = 2f;
		}
		else
		{
			showTextu = false;
			levelu = levelName;
			fadeSpeedu = 2f;
		}
		hideu = true;
		showu = true;
	}
}
