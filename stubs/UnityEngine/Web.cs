// Stand-in for the Unity engine: WWW and WWWForm, real HTTP through one static HttpClient (file:// URLs read the file).
// A request runs on the thread pool; isDone turns true when it ends, and a coroutine that yields the WWW waits
// for it (the player loop checks keepWaiting each frame).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	/// <summary>
	/// Fakes Unity's WWW and WWWForm: form fields become a URL-encoded body, and each WWW starts
	/// its request on the thread pool in its constructor, filling body, headers and error before it
	/// marks itself done.
	/// </summary>
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		/// <summary>The fields as application/x-www-form-urlencoded.</summary>
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
		}
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] body = new byte[0];
		string errorText;
		Dictionary<string, string> headersReceived = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string>()) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Interlocked.Increment(ref inFlight);
			Task.Run(() => send(url, postData, headers));
		}

		// Requests in flight: the player loop lets them finish before it runs a frame (the network is faster than a frame).
		static int inFlight;
		internal static void WaitForPending()
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			while (Volatile.Read(ref inFlight) > 0 && clock.ElapsedMilliseconds < 10000) Thread.Sleep(1);
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : 0f; } }
		public override bool keepWaiting { get { return !done; } }
		/// <summary>null on success; "code reason" for an HTTP error; the exception's message when the request failed.</summary>
		public string error { get { return done ? errorText : null; } }
		public byte[] bytes { get { return done ? body : new byte[0]; } }
		public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }
		/// <summary>
		/// Always a new blank 1x1 texture in this stub, unlike Unity, which decodes the downloaded
		/// image.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(1, 1, TextureFormat.RGBA32, false); } }
		/// <summary>
		/// An empty bundle in this stub, unlike Unity, which loads one from the downloaded bytes.
		/// </summary>
		public AssetBundle assetBundle { get { return new AssetBundle(); } }
		public Dictionary<string, string> responseHeaders { get { return done ? headersReceived : new Dictionary<string, string>(); } }

		/// <summary>
		/// Ignores version and keeps no cache, unlike Unity, which reuses a cached copy of that
		/// version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static string EscapeURL(string s) { return HttpUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return HttpUtility.UrlDecode(s); }

		public void Dispose() { cancel.Cancel(); }

		async Task send(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					body = File.ReadAllBytes(new Uri(url).LocalPath);
					return;
				}
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) request.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (request.Content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
							request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
						else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
				{
					body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
					var received = new Dictionary<string, string>();
					received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
						received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					headersReceived = received;
					if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				errorText = e.Message;
			}
			finally
			{
				done = true;
				Interlocked.Decrement(ref inFlight);
			}
		}
	}
}
