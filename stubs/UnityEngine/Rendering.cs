// Stand-in for the Unity engine: Camera, Renderer/SpriteRenderer, Sprite, Material, Shader, MeshFilter/Mesh,
// Texture/Texture2D, Screen and SystemInfo. Nothing is drawn; the device is a 1080x1920 Android phone.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		static ScreenOrientation orientationValue = ScreenOrientation.Portrait;
		static bool landscape { get { return orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight; } }

		public static int width { get { return landscape ? 1920 : 1080; } }
		public static int height { get { return landscape ? 1080 : 1920; } }
		public static float dpi { get { return 480f; } }
		/// <summary>The device's orientation; asked to rotate by itself, the phone stays upright.</summary>
		public static ScreenOrientation orientation
		{
			get { return orientationValue == ScreenOrientation.AutoRotation ? ScreenOrientation.Portrait : orientationValue; }
			set { orientationValue = value; }
		}
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Phone"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string operatingSystem { get { return "Android OS 6.0.1 / API-23"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static int maxTextureSize { get { return 4096; } }
	}

	public class Texture : Object
	{
		internal int w = 2, h = 2;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Texture2D() { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; }

		/// <summary>Takes a PNG or JPG file's bytes: the texture gets the image's size; false for other data.</summary>
		public bool LoadImage(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 24) return false;
			if (bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
			{
				w = bigEndian(bytes, 16, 4); h = bigEndian(bytes, 20, 4);
			}
			else if (bytes[0] == 0xFF && bytes[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < bytes.Length && bytes[i] == 0xFF && !(bytes[i + 1] >= 0xC0 && bytes[i + 1] <= 0xC3))
					i += 2 + bigEndian(bytes, i + 2, 2);
				if (i + 9 >= bytes.Length || bytes[i] != 0xFF) return false;
				h = bigEndian(bytes, i + 5, 2); w = bigEndian(bytes, i + 7, 2);
			}
			else return false;
			return true;
		}
		static int bigEndian(byte[] b, int at, int count) { int v = 0; for (int i = 0; i < count; i++) v = (v << 8) | b[at + i]; return v; }
	}

	public class Sprite : Object { }

	public class Shader : Object
	{
		static readonly HashSet<string> keywords = new HashSet<string>();
		/// <summary>Turns a global shader keyword on (kept; nothing is drawn).</summary>
		public static void EnableKeyword(string keyword) { keywords.Add(keyword); }
	}

	public class Material : Object
	{
		Material() { }
		public Material(Shader shader) { }
		public Material(Material source) { name = source.name; renderQueue = source.renderQueue; }
		public int renderQueue { get; set; } = 2000;
	}

	public class Mesh : Object { }

	public class MeshFilter : Component { }

	public class Renderer : Component
	{
		Renderer materialOwner;   // the instance material is made on first use, and anew for a clone
		Material materialValue;

		Material[] shared = new Material[0];

		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { shared = value != null ? new[] { value } : new Material[0]; } }
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); } }
		/// <summary>This renderer's own copy of its shared material, made on first use (as Unity does).</summary>
		public Material material
		{
			get
			{
				if (materialOwner != this) { materialValue = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null); materialOwner = this; }
				return materialValue;
			}
			set { materialValue = sharedMaterial = value; materialOwner = this; }
		}
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	public class SpriteRenderer : Renderer { }

	/// <summary>A camera that draws nothing; points convert with an orthographic projection over the screen.</summary>
	public class Camera : Behaviour
	{
		/// <summary>The first enabled camera tagged MainCamera, else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera[] all = FindObjectsOfType<Camera>();
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}

		public float orthographicSize { get; set; } = 5f;
		float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((local.x / (orthographicSize * aspect) + 1f) * 0.5f * Screen.width, (local.y / orthographicSize + 1f) * 0.5f * Screen.height, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var local = new Vector3((position.x / Screen.width * 2f - 1f) * orthographicSize * aspect, (position.y / Screen.height * 2f - 1f) * orthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward); }
	}
}
