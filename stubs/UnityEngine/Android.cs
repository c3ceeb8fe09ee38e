// Stand-in for Unity's Android bridge: UnityPlayer's currentActivity answers getWindow,
// getDecorView, setSystemUiVisibility (logged), runOnUiThread (runs it) and getResources /
// getDisplayMetrics from Screen. Any other method throws, as a missing Java method does.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		private readonly string kind;

		internal AndroidJavaObject(string kind) { this.kind = kind; }

		public void Call(string method, params object[] args) { Call<object>(method, args); }

		public T Call<T>(string method, params object[] args)
		{
			switch (kind + "." + method)
			{
				case "activity.getWindow": return (T)(object)new AndroidJavaObject("window");
				case "window.getDecorView": return (T)(object)new AndroidJavaObject("view");
				case "activity.getResources": return (T)(object)new AndroidJavaObject("resources");
				case "resources.getDisplayMetrics": return (T)(object)new AndroidJavaObject("metrics");
				// The runnable runs at once on the calling thread before Call returns; on Android,
				// a call from Unity's thread is queued to the UI thread instead.
				case "activity.runOnUiThread":
					((AndroidJavaRunnable)args[0])();
					return default(T);
				case "view.setSystemUiVisibility":
					Engine.Output("[android] setSystemUiVisibility(" + args[0] + ")");
					return default(T);
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no method " + method + " in " + kind);
		}

		public T Get<T>(string field)
		{
			if (kind == "metrics")
			{
				switch (field)
				{
					case "densityDpi": return (T)Convert.ChangeType((int)Screen.dpi, typeof(T));
					case "xdpi":
					case "ydpi": return (T)Convert.ChangeType(Screen.dpi, typeof(T));
					case "widthPixels": return (T)Convert.ChangeType(Screen.width, typeof(T));
					case "heightPixels": return (T)Convert.ChangeType(Screen.height, typeof(T));
				}
			}
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no field " + field + " in " + kind);
		}

		/// <summary>
		/// Does nothing here; Unity's Dispose releases the Java reference.
		/// </summary>
		public void Dispose() { }
	}

	public sealed class AndroidJavaClass : AndroidJavaObject
	{
		private readonly string className;

		public AndroidJavaClass(string className) : base("class") { this.className = className; }

		public T GetStatic<T>(string field)
		{
			if (className == "com.unity3d.player.UnityPlayer" && field == "currentActivity") return (T)(object)new AndroidJavaObject("activity");
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field " + field + " in " + className);
		}
	}
}
