// Stand-in for the Unity engine: the Android bridge (no device here: a Java call answers as on a device without
// the feature, with default values, and a Java object it hands back is a blank one), Caching and AssetBundle.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		static T answer<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T); }
		public T Call<T>(string methodName, params object[] args) { return answer<T>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return answer<T>(); }
		public T GetStatic<T>(string fieldName) { return answer<T>(); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNI
	{
		public static void ExceptionClear() { }
		public static void ExceptionDescribe() { }
		public static IntPtr ExceptionOccurred() { return IntPtr.Zero; }
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
	}

	/// <summary>A bundle with no assets in it (no art here).</summary>
	public class AssetBundle : Object
	{
		public Object mainAsset { get { return null; } }
		public Object LoadAsset(string name) { return null; }
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}
}
