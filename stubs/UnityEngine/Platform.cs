// Stand-in for the Unity engine: the Android bridge (no device and no Java VM here: creating a Java object throws,
// as in Unity off a device), Caching and AssetBundle.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		// No device and no Java VM here: creating a Java object fails, as it does in Unity off a device.
		public AndroidJavaObject(string className, params object[] args) { throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className); }
		static T answer<T>() { return default(T); }
		public T Call<T>(string methodName, params object[] args) { return answer<T>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return answer<T>(); }
		public T GetStatic<T>(string fieldName) { return answer<T>(); }
		public void Dispose() { }
	}

	public class AndroidJavaException : Exception { public AndroidJavaException(string message) : base(message) { } }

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
