/*
 * Keeps an Android app in full-screen mode by changing the system UI flags of its window's decor
 * view. Initialize must run first: it reads the API level from SystemInfo.operatingSystem, keeps
 * the current activity, window and decor view, and queues ApplyImmersiveMode on the Android UI
 * thread. ApplyImmersiveMode picks flags from that API level and the stored sticky choice. It does
 * nothing until Initialize has found a view, so off Android it has no effect.
 */
using UnityEngine;

public class AdBanner
{
	/// <summary>
	/// These are Android View system-UI bits, joined with bitwise OR when passed to
	/// setSystemUiVisibility.
	/// </summary>
	private const int SYSTEM_UI_FLAG_HIDE_NAVIGATION = 2;
	private const int SYSTEM_UI_FLAG_LAYOUT_STABLE = 256;
	private const int SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION = 512;
	private const int SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN = 1024;
	private const int SYSTEM_UI_FLAG_IMMERSIVE = 2048;
	private const int SYSTEM_UI_FLAG_IMMERSIVE_STICKY = 4096;
	private const int SYSTEM_UI_FLAG_FULLSCREEN = 4;
	private const int SYSTEM_UI_FLAG_LEGACY_HIDE = 8;
	private const int SYSTEM_UI_FLAG_VISIBLE = 0;

	private static int androidSdk = 0;
	private static string OSversion = "";
	private static int OSpos = 0;
	private static bool immersive = false;
	private static AndroidJavaObject activity;
	private static AndroidJavaObject window;
	private static AndroidJavaObject view;
	
	public static void ApplyImmersiveMode()
	{
		if (view != null)
		{
			if (androidSdk >= 19)
			{
				// The combined value is 4096|1024|512|256|4|2 = 5894. It applies on API 19 or
				// later whatever stickyImmersive was.
				view.Call("setSystemUiVisibility", SYSTEM_UI_FLAG_IMMERSIVE_STICKY | SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN | SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION | SYSTEM_UI_FLAG_LAYOUT_STABLE | SYSTEM_UI_FLAG_FULLSCREEN | SYSTEM_UI_FLAG_HIDE_NAVIGATION);
			}
			else
			{
                // Below API 19 the stored choice decides: true shows the bars (0), false passes
                // the legacy flag 8.
                if (immersive)
                {
				    view.Call("setSystemUiVisibility", SYSTEM_UI_FLAG_VISIBLE);
                }
                else
                {
                    view.Call("setSystemUiVisibility", SYSTEM_UI_FLAG_LEGACY_HIDE);
                }
			}
		}
	}	
	
	public static void Initialize(bool stickyImmersive)
	{
		// Reset on every call, so a string without "API-" leaves 0 and not an earlier call's
		// level.
		androidSdk = 0;
		OSversion = SystemInfo.operatingSystem;
				
		OSpos = OSversion.IndexOf("API-");
		// Takes the two characters after "API-", e.g. "API-19" gives 19. Without "API-" (off
		// Android) it stays 0.
		if (OSpos >= 0)
		{
			androidSdk = int.Parse(OSversion.Substring(OSpos + 4,2));
		}
		
		immersive = stickyImmersive;
		
		//SET the View object
		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass playerjavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				activity = playerjavaClass.GetStatic<AndroidJavaObject>("currentActivity");
				window = activity.Call<AndroidJavaObject>("getWindow");
				view = window.Call<AndroidJavaObject>("getDecorView");
				// setSystemUiVisibility is a View call, so it is posted to the activity's UI
				// thread and not run on Unity's thread.
				activity.Call("runOnUiThread", new AndroidJavaRunnable(ApplyImmersiveMode) );
			}
		}
	}
}
