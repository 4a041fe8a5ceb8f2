/*
 * Fetches a URL with WWW in a coroutine hosted by Coroutiner, writes the bytes to a fresh temp
 * file, and reports through the Option's callbacks. The shared Instance is created on first use.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using TelmeVan.Core;

/// <summary>Downloads a URL to a temporary file, retrying as the option says, and reports on the main thread.</summary>
public class Downloader
{
	public class Result
	{
		public string Url;
		public string TempPath;
		public Exception Exception;
	}

	public class Option
	{
		/// <summary>Delete the temporary file once downloadSuccess has run.</summary>
		public bool autoDispose;
		public int retryCount;
		public Action<Result> downloadSuccess;
		public Action<Result> downloadFailed;
	}

	private static Downloader instance;

	public static Downloader Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new Downloader();
			}
			return instance;
		}
	}

	public void StartDownload(string url, Option option)
	{
		Coroutiner.StartCoroutine(Download(url, option));
	}

	private IEnumerator Download(string url, Option option)
	{
		Result result = new Result { Url = url };
		// retryCount counts extra tries: 2 gives three attempts, run back to back with no delay
		// between them.
		for (int attempt = 0; attempt <= option.retryCount; attempt++)
		{
			using (WWW www = new WWW(url))
			{
				yield return www;
				if (string.IsNullOrEmpty(www.error))
				{
					Directory.CreateDirectory(Application.temporaryCachePath);
					// Each success gets a new GUID file name, so concurrent downloads don't share
					// a file.
					result.TempPath = Path.Combine(Application.temporaryCachePath, Guid.NewGuid().ToString("N"));
					File.WriteAllBytes(result.TempPath, www.bytes);
					result.Exception = null;
					if (option.downloadSuccess != null)
					{
						option.downloadSuccess(result);
					}
					// The file is deleted as soon as the callback returns, so downloadSuccess must
					// read or copy it before returning.
					if (option.autoDispose)
					{
						File.Delete(result.TempPath);
					}
					yield break;
				}
				result.Exception = new Exception(www.error);
			}
		}
		// Reached only when every attempt failed. TempPath is then null, and Exception holds the
		// last attempt's error.
		if (option.downloadFailed != null)
		{
			option.downloadFailed(result);
		}
	}
}
