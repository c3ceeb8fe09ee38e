using UnityEngine;

/// <summary>
/// Asks the current Android activity for four directory objects and calls the same looked-up method
/// on each for a path string, but returns only the third. If that path is empty, it returns
/// Application.persistentDataPath instead. That happens off Android, or when any call before the
/// third throws, because the exception is logged and not rethrown.
/// </summary>
public class PathProvider
{
	public static string GetDataPath()
	{
		string firstPath = string.Empty;
		string secondPath = string.Empty;
		string devicePath = string.Empty;
		string lastPath = string.Empty;

		try
		{
			using (AndroidJavaClass playerjavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject activity = playerjavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					using (AndroidJavaObject firstDir = activity.Call<AndroidJavaObject>(ResourceStringProvider.LookupString(13887)))
					{
						firstPath = firstDir.Call<string>(ResourceStringProvider.LookupString(13859));
					}
					using (AndroidJavaObject secondDir = activity.Call<AndroidJavaObject>(ResourceStringProvider.LookupString(13842)))
					{
						secondPath = secondDir.Call<string>(ResourceStringProvider.LookupString(13859));
					}
					// Unlike the other three, this call passes one null argument.
					using (AndroidJavaObject deviceDir = activity.Call<AndroidJavaObject>(ResourceStringProvider.LookupString(13830), null))
					{
						devicePath = deviceDir.Call<string>(ResourceStringProvider.LookupString(13859));
					}
					using (AndroidJavaObject lastDir = activity.Call<AndroidJavaObject>(ResourceStringProvider.LookupString(13938)))
					{
						lastPath = lastDir.Call<string>(ResourceStringProvider.LookupString(13859));
					}
				}
			}
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}

		// The fallback applies only when the third call gave nothing. A failure on the fourth call
		// keeps a path that was already read.
		if (devicePath == string.Empty)
		{
			devicePath = Application.persistentDataPath;
		}

		return devicePath;
	}
}
