/*
 * Runs a full-screen fade using a GUITexture whose alpha is amount, where 1 is opaque and 0 is
 * clear. Start makes the screen opaque and begins revealing the scene. FadeToLevel reverses the
 * direction, so Update raises alpha to 1 and then either loads the stored level or, for one
 * special name, fades back out. Update advances amount each frame only while show is true.
 */
using UnityEngine;
using UnityEngine.UI;
public class ScreenFader : MonoBehaviour
{
	/// <summary>
	/// Alpha of the overlay; starts opaque.
	/// </summary>
	private float amount = 1f;
	/// <summary>
	/// True while fading toward opaque, false while fading toward clear.
	/// </summary>
	private bool hide = false;
	private bool show = false;
	private bool showText = false;
	private GUITexture blackbg;
	private GUIText loadingText;
	private float fadeSpeed = 1f;
	private string level = string.Empty;
	/// <summary>
	/// Set by BeginFadeIn so the reveal also runs in the scene where it is otherwise held back.
	/// </summary>
	private bool fromLater = false;
	private string language = ResourceStringProvider.LookupString(15825);

	private void Start()
	{
		amount = 1f;
		hide = false;
		show = true;
		blackbg = GameObject.Find(ResourceStringProvider.LookupString(13747)).guiTexture;
		loadingText = GameObject.Find(ResourceStringProvider.LookupString(13758)).guiText;
		blackbg.enabled = true;
		language = PlayerPrefs.GetString(ResourceStringProvider.LookupString(15812));
		if (Application.loadedLevelName == ResourceStringProvider.LookupString(13918) || Application.loadedLevelName == ResourceStringProvider.LookupString(13728) || Application.loadedLevelName == ResourceStringProvider.LookupString(15155))
		{
			loadingText.enabled = true;
			// Only these two language values set the text; any other value leaves the text the
			// object already had.
			if (language == ResourceStringProvider.LookupString(15069))
			{
				loadingText.text = "Cargando...";
			}
			else if (language == ResourceStringProvider.LookupString(15284))
			{
				loadingText.text = "Loading...";
			}
		}
	}

	private void Update()
	{
		if (!show)
		{
			return;
		}
		if (hide)
		{
			if (amount > 1f)
			{
				amount = 1f;
				show = false;
				if (!showText)
				{
					if (Application.loadedLevelName == ResourceStringProvider.LookupString(15155) && level == ResourceStringProvider.LookupString(13918))
					{
						loadingText.enabled = true;
						if (language == ResourceStringProvider.LookupString(15069))
						{
							loadingText.text = "Cargando...";
						}
						else if (language == ResourceStringProvider.LookupString(15284))
						{
							loadingText.text = "Loading...";
						}
					}
					// The load is issued only after alpha passes 1, so the switch happens behind a
					// fully black screen.
					Application.LoadLevel(level);
				}
				else
				{
					// Special-name round trip: turn around and fade out, except in the held-back
					// scene before BeginFadeIn.
					hide = false;
					if (Application.loadedLevelName != ResourceStringProvider.LookupString(13728) || fromLater)
					{
						show = true;
					}
				}
			}
			else
			{
				// At fadeSpeed 1, going from 0 to past 1 takes about one second; at 2, about half
				// a second.
				amount += Time.deltaTime * fadeSpeed;
			}
		}
		else if (Application.loadedLevelName != ResourceStringProvider.LookupString(13728) || fromLater)
		{
			if (loadingText.enabled && amount < 0.5f)
			{
				loadingText.enabled = false;
			}
			// Once alpha drops below 0.1 it snaps to 0 and the overlay is turned off, which ends
			// the fade.
			if (amount < 0.1)
			{
				amount = 0f;
				show = false;
				blackbg.enabled = false;
			}
			else
			{
				amount -= Time.deltaTime * fadeSpeed;
			}
		}
		if (blackbg.enabled)
		{
			blackbg.color = new Color(1f, 1f, 1f, amount);
		}
	}

	public void BeginFadeIn()
	{
		blackbg.enabled = true;
		hide = false;
		show = true;
		fromLater = true;
	}

	public void FadeToLevel(string levelName)
	{
		blackbg.enabled = true;
		// This name means fade to black and back at double speed with no load; any other name is
		// stored and loaded once the screen is black.
		if (levelName == ResourceStringProvider.LookupString(14472))
		{
			loadingText.enabled = false;
			showText = true;
			fadeSpeed = 2f;
		}
		else
		{
			showText = false;
			level = levelName;
			fadeSpeed = 1f;
		}
		hide = true;
		show = true;
	}
}
