/*
 * Drives the debug overlay: it owns a static table of keyboard hotkeys, polls them each frame, and
 * updates optional FPS and memory readouts. Per-frame work goes through the updateMethods event,
 * which the toggle methods add to and remove from. Update also refreshes the Android native heap
 * size every half second while the memory label is active. Calls to methods marked Conditional are
 * compiled out unless UNITY_EDITOR or DEBUG is defined; in that case no hotkeys are polled and the
 * table stays null. A TOGGLE_MENU cheat event shows or hides the panel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

using com.pellano.slingo.data;
using com.pellano.slingo.events;
using TelmeVan.Development.MCM;

public class DebugController : MonoBehaviour
{
	public GameObject debugPanel;
	public UIPanel ScrollViewPanel;
	public UILabel fpsLabel;
	public UILabel memUsageLabel;
	public DebugCanvas DebugCanvas;

	/// <summary>
	/// Shared by every instance; each Awake replaces it with a new empty table, and HotkeyPanel
	/// reads it through GetHotkeys.
	/// </summary>
	static Dictionary<KeyCode, Hotkey> hotkeys;

	delegate void UpdateMethods();
	/// <summary>
	/// Starts with an empty handler, so Update can invoke it without a null check.
	/// </summary>
	event UpdateMethods updateMethods = delegate { };

	int frameCounter = 0;
	float timeCounter = 0.0f;
	float lastFramerate = 0.0f;
	float refreshTime = 0.5f;
	float memUsageRefresh = 0;
	public static long LastMemUsage = 0;

	void Awake()
	{
		UIPanel image = (UIPanel) this.GetComponent(typeof(UIPanel));
		if (image != null){
			image.gameObject.SetActive(false);
			image.enabled = false;
		}
		// The order matters: the table must exist before AddHotkey registers F1.
		Initialize();
		AddListeners();
		InitializeHotkeys();
		AddHotkey(KeyCode.F1, ToggleDebugPanel, "Debug panel");
	}

	void OnDestroy()
	{
		RemoveListeners();
	}

	[Conditional("UNITY_EDITOR")][Conditional("DEBUG")]
	void Initialize()
	{
		debugPanel.gameObject.SetActive( false );
		ScrollViewPanel.clipping = UIDrawCall.Clipping.SoftClip;
	}

	[Conditional("UNITY_EDITOR")][Conditional("DEBUG")]
	void AddListeners()
	{
		updateMethods += CheckHotkeys;
		EventDispatcher.AddListener(SlingoEventType.CHEAT, OnCheatEvent);
	}

	[Conditional("DEBUG")][Conditional("UNITY_EDITOR")]
	void RemoveListeners()
	{
		updateMethods -= CheckHotkeys;
		EventDispatcher.RemoveListener(SlingoEventType.CHEAT, OnCheatEvent);
	}

	void OnCheatEvent(IEvent evt)
	{
		CheatEvent ce = ( CheatEvent ) evt;
		if (ce.CheatParams.cheatType == CheatType.TOGGLE_MENU){
			this.ToggleDebugPanel();
		}
	}

	[Conditional("UNITY_EDITOR")][Conditional("DEBUG")]
	void InitializeHotkeys()
	{
		hotkeys = new Dictionary<KeyCode, Hotkey>();
	}

	[Conditional("DEBUG")][Conditional("UNITY_EDITOR")]
	public static void AddHotkey ( KeyCode keyCode, Action callback, string description, string mcmId = "" )
	{
		// A key already present is ignored, so the first registration wins; the tweak trigger id
		// falls back to "Hotkey_" plus the key, e.g. "Hotkey_F1".
		if ( !hotkeys.ContainsKey( keyCode ) ) {
			hotkeys.Add ( keyCode, new Hotkey( keyCode, callback, description ) );
			string id = !String.IsNullOrEmpty( mcmId ) ? mcmId : "Hotkey_" + keyCode;
			Tweaks.RegisterTweakTrigger( id, delegate( string value ) { callback.Invoke(); } );
		}
	}

	[Conditional("DEBUG")][Conditional("UNITY_EDITOR")]
	public static void RemoveHotkey( KeyCode keyCode )
	{
		if ( hotkeys.ContainsKey( keyCode ) ) {
			hotkeys.Remove( keyCode );
		}
	}

	public static Dictionary<KeyCode, Hotkey> GetHotkeys ()
	{
		return hotkeys;
	}

	void Update ()
	{
		updateMethods();

		memUsageRefresh -= Time.deltaTime;
		// Memory is sampled only while the label is active, at most every 0.5 s; the countdown
		// keeps falling while the label is hidden.
		if (memUsageRefresh <= 0 && memUsageLabel.gameObject.activeSelf)
		{
			LastMemUsage = DebugGetMemoryCount();
			memUsageRefresh = 0.5f;
		}
	}

	void CheckHotkeys ()
	{
		if ( Input.anyKeyDown ) {
			// The break means only the first matching key in dictionary order fires in a given
			// frame.
			foreach ( KeyValuePair<KeyCode, Hotkey> item in hotkeys ) {
				if ( Input.GetKeyDown( item.Value.key ) ) {
					item.Value.Callback();
					break;
				}
			}
		}
	}

	void UpdateFps()
	{
		if ((fpsLabel.gameObject.activeSelf)&&
			(fpsLabel.enabled))
		{
			// Frames and time are summed until refreshTime is reached, then averaged: 30 frames
			// over 0.5 s gives 60.00.
			if (timeCounter < refreshTime)
			{
				timeCounter += Time.deltaTime;
				frameCounter++;
			}
			else
			{
				lastFramerate = (float)frameCounter/timeCounter;
				frameCounter = 0;
				timeCounter = 0.0f;
			}
		fpsLabel.text = "FPS: " + lastFramerate.ToString("f2");
		}
	}

	static long DebugGetMemoryCount()
	{
		// Any pending JNI exception is cleared first, so the later check reflects only this call;
		// an exception raised by the call is logged and cleared, and val is still returned.
		AndroidJNI.ExceptionClear();
		using (AndroidJavaObject debug = new AndroidJavaObject("android.os.Debug")) {
			long val = debug.CallStatic<long>("getNativeHeapAllocatedSize");
			if (AndroidJNI.ExceptionOccurred() != IntPtr.Zero){
				AndroidJNI.ExceptionDescribe();
				AndroidJNI.ExceptionClear();
			}
			return val;
		}
	}

	void UpdateMemUsage()
	{
		if ((memUsageLabel.gameObject.activeSelf)&&
			(memUsageLabel.enabled))
		{
			// Converts bytes to megabytes: 52428800 bytes shows as "MEM: 50.00MB".
			memUsageLabel.text = "MEM: " + (((float)LastMemUsage)/(1024.0*1024.0)).ToString("0.00") + "MB";
		}
	}

	public void ToggleDebugPanel(){
		debugPanel.SetActive(!debugPanel.activeSelf);
		string debugControllerMsg = "Setting Debug Panel to " + debugPanel.activeSelf;
	}

	public void ToggleFps(){
		fpsLabel.gameObject.SetActive(!fpsLabel.gameObject.activeSelf);
		// UpdateFps is subscribed only while the label is visible, which keeps it off the
		// per-frame path when the label is hidden.
		if (fpsLabel.gameObject.activeSelf)
		{
			updateMethods += UpdateFps;
		}
		else
		{
			updateMethods -= UpdateFps;
		}

		string debugControllerMsg = "Setting FPS Display to " + fpsLabel.gameObject.activeSelf;
	}

	public void ToggleMemUsage(){
		memUsageLabel.gameObject.SetActive(!memUsageLabel.gameObject.activeSelf);
		if (memUsageLabel.gameObject.activeSelf)
		{
			updateMethods += UpdateMemUsage;
		}
		else
		{
			updateMethods -= UpdateMemUsage;
		}

		string debugControllerMsg = "Setting Mem Usage Display to " + memUsageLabel.gameObject.activeSelf;
	}

	void InitiateFacebookLogin(){
		NetworkWrapper.Instance.CommenceFacebookLogin();
	}

	public void AutoDaub(){
		if (UIManager.instance.matrixController != null){
			StartCoroutine( UIManager.instance.matrixController.AutoDaub(0.0f));
		}
	}
}

public class Hotkey {
	public Hotkey ( KeyCode keyCode, Action callback, string description ) {
		this.key = keyCode;
		this.Callback = callback;
		this.Description = description;
	}

	public KeyCode key { get; private set; }
	public System.Action Callback { get; private set; }
	public string Description { get; private set; }
}
