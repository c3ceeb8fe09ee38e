/*
 * Reads display metrics of the current Android activity. Each property calls Metric, which goes
 * from the UnityPlayer class to currentActivity, its Resources and their DisplayMetrics through
 * JNI, then reads one field by name. Every read makes fresh Java calls and disposes each proxy
 * when done.
 */
using UnityEngine;

/// <summary>
/// The current activity's display metrics, read through the Android bridge.
/// </summary>
public static class AndroidReflection
{
	public static int DensityDPI { get { return Metric<int>("densityDpi"); } }

	public static float XDPI { get { return Metric<float>("xdpi"); } }

	public static float YDPI { get { return Metric<float>("ydpi"); } }

	public static int WidthPixels { get { return Metric<int>("widthPixels"); } }

	public static int HeightPixels { get { return Metric<int>("heightPixels"); } }

	private static T Metric<T>(string field)
	{
		using (AndroidJavaClass playerjavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject activity = playerjavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
		using (AndroidJavaObject resources = activity.Call<AndroidJavaObject>("getResources"))
		using (AndroidJavaObject metrics = resources.Call<AndroidJavaObject>("getDisplayMetrics"))
		{
			return metrics.Get<T>(field);
		}
	}
}
