/*
 * Decides whether the device is online in two steps: first the device's reachability, then, when a
 * URL is set, a fetch whose answer must contain the expected text. The result is kept for
 * IsCurrentlyOnline and pushed to listeners through ConnectionCheckedEvent.
 */
using System;
using System.Collections;
using UnityEngine;
using TelmeVan.Core;

namespace com.pellano.network
{
	/// <summary>
	/// Checks the internet connection: fetches the heartbeat URL and looks for the heartbeat text in the answer.
	/// </summary>
	public class InternetConnectionChecker
	{
		public event Action<bool> ConnectionCheckedEvent;

		private readonly string url;
		private readonly string text;
		private bool online;
		private bool checking;

		public InternetConnectionChecker(string url, string text)
		{
			this.url = url;
			this.text = text;
			online = Application.internetReachability != NetworkReachability.NotReachable;
		}

		public bool IsCurrentlyOnline()
		{
			return online;
		}

		public void CheckInternetConnection()
		{
			// The checking flag drops calls made while a check runs, so at most one fetch is in
			// flight and every caller gets the shared event.
			if (!checking)
			{
				Coroutiner.StartCoroutine(Check());
			}
		}

		private IEnumerator Check()
		{
			checking = true;
			online = Application.internetReachability != NetworkReachability.NotReachable;
			if (online && !string.IsNullOrEmpty(url))
			{
				WWW www = new WWW(url);
				yield return www;
				// A null text counts as empty, which any answer contains, so then a fetch without
				// error is enough.
				online = string.IsNullOrEmpty(www.error) && www.text.Contains(text ?? string.Empty);
			}
			checking = false;
			if (ConnectionCheckedEvent != null)
			{
				ConnectionCheckedEvent(online);
			}
		}
	}
}
