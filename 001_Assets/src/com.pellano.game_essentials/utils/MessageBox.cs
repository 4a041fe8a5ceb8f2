using UnityEngine;
using System;
using System.Runtime.CompilerServices;


namespace com.pellano.utils
{
	[Obsolete("Use MobileNativeMessage instead")]
	class MessageBox
	{
		public static void Show( string title, string message )
		{
	#if UNITY_ANDROID && FINAL

			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			
			AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			
			using (var productCls = new AndroidJavaClass("com.pellano.slingo.SlingoAndroidHelper"))
			{
				productCls.CallStatic("NativeMessageBox", currentActivity, title, message );
			}

	#endif
		}
	}
}
