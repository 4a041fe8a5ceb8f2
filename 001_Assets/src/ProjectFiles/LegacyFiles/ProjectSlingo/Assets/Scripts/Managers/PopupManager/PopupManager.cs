using System.Collections.Generic;
using UnityEngine;
using TelmeVan.Development;
using com.pellano.slingo.events;

public class PopupManager : MonoBehaviour{
	#region Constants
	const string LOG_TAG = "<b><color=#00aaffff>[POP]</color></b> ";
	const float DEFAULT_INPUT_BLOCKER_DEPTH = -10;
	#endregion

	#region Variables
	public static string inputBlockerPath = "Prefabs/InputBlocker";
    public Camera currentCamera;
	private GameObject activityDialog;
	private List<GameObject> popups;
	private List<PopupManagerRequest> requests;
	private Dictionary<DialogType, DialogProfile> dialogProfiles;
	private Dictionary<GameObject, DialogProfile> currentProfiles;
	private HeartsHappyHourModule HHHModule;
	#endregion

	#region Singleton
	private static PopupManager instance;
    public static PopupManager Instance {
		get{return instance;}
	}
	#endregion

    public List<DialogEntry> dialogEntryList = new List<DialogEntry>();
	#region Unity
	public void Awake(){
		if(instance != null){
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		
		popups = new List<GameObject>();
		requests = new List<PopupManagerRequest>();
		currentProfiles = new Dictionary<GameObject, DialogProfile>();

        dialogProfiles = new Dictionary<DialogType, DialogProfile>() {
            { DialogType.HEART_STORE, DialogProfileFactory.GetDialogProfile(DialogType.HEART_STORE) },
            { DialogType.SIGNIN, DialogProfileFactory.GetDialogProfile(DialogType.SIGNIN) },
            { DialogType.GET_MORE_COINS, DialogProfileFactory.GetDialogProfile(DialogType.GET_MORE_COINS) },
            { DialogType.GET_MORE_SPINNERS, DialogProfileFactory.GetDialogProfile(DialogType.GET_MORE_SPINNERS) },
            { DialogType.COIN_STORE, DialogProfileFactory.GetDialogProfile(DialogType.COIN_STORE) },
            { DialogType.STORE, DialogProfileFactory.GetDialogProfile(DialogType.STORE) },
            { DialogType.NOT_ONLINE, DialogProfileFactory.GetDialogProfile(DialogType.NOT_ONLINE) },
            { DialogType.ERROR, DialogProfileFactory.GetDialogProfile(DialogType.ERROR) },
            { DialogType.CONNECT_TO_FACEBOOK, DialogProfileFactory.GetDialogProfile(DialogType.CONNECT_TO_FACEBOOK) },
            { DialogType.CONNECT_TO_FACEBOOK_TO_SAVE, DialogProfileFactory.GetDialogProfile(DialogType.CONNECT_TO_FACEBOOK_TO_SAVE) },
            { DialogType.CONFIRM_QUIT, DialogProfileFactory.GetDialogProfile(DialogType.CONFIRM_QUIT) },
            { DialogType.WIFI_ASSET_DOWNLOAD, DialogProfileFactory.GetDialogProfile(DialogType.WIFI_ASSET_DOWNLOAD) },
            { DialogType.ACTIVITY_INDICATOR, DialogProfileFactory.GetDialogProfile(DialogType.ACTIVITY_INDICATOR) },
            { DialogType.CUSTOM_MESSAGE, DialogProfileFactory.GetDialogProfile(DialogType.CUSTOM_MESSAGE) },
            { DialogType.FACEBOOK_PERMISSIONS, DialogProfileFactory.GetDialogProfile(DialogType.FACEBOOK_PERMISSIONS) },
            { DialogType.INBOX_PERMISSIONS, DialogProfileFactory.GetDialogProfile(DialogType.INBOX_PERMISSIONS) },
            { DialogType.HEARTS_HAPPY_HOUR, DialogProfileFactory.GetDialogProfile(DialogType.HEARTS_HAPPY_HOUR) },
            { DialogType.DAILY_POWERUP, DialogProfileFactory.GetDialogProfile(DialogType.DAILY_POWERUP) },
            { DialogType.CLAIM_REWARD, DialogProfileFactory.GetDialogProfile(DialogType.CLAIM_REWARD) },
            { DialogType.PUP_STORE, DialogProfileFactory.GetDialogProfile(DialogType.PUP_STORE) },
            { DialogType.FINAL_SPINS, DialogProfileFactory.GetDialogProfile(DialogType.FINAL_SPINS) },
            { DialogType.POWERUP_PURCHASING, DialogProfileFactory.GetDialogProfile(DialogType.POWERUP_PURCHASING) },
        };
	}
	
	public void Start(){
		EventDispatcher.AddListener(SlingoEventType.SHOW_ACTIVITY_INDICATOR, OnShowActivityIndicator);
		EventDispatcher.AddListener(SlingoEventType.HIDE_ACTIVITY_INDICATOR, OnHideActivityIndicator);
		EventDispatcher.AddListener(SlingoEventType.CREATE_POPUP, OnCreatePopup);
		EventDispatcher.AddListener(SlingoEventType.CLOSE_POPUP, OnClosePopup);

        InitializeHeartsHappyHourModule();
	}

    private void InitializeHeartsHappyHourModule() {
        HHHModule = new HeartsHappyHourModule();

        CheckForDelayedHappyHourDialogs();
    }

	void OnDestroy(){
		EventDispatcher.RemoveListener(SlingoEventType.SHOW_ACTIVITY_INDICATOR, OnShowActivityIndicator);
		EventDispatcher.RemoveListener(SlingoEventType.HIDE_ACTIVITY_INDICATOR, OnHideActivityIndicator);
		EventDispatcher.RemoveListener(SlingoEventType.CREATE_POPUP, OnCreatePopup);
		EventDispatcher.RemoveListener(SlingoEventType.CLOSE_POPUP, OnClosePopup);

        if (HHHModule != null) {
            HHHModule.Dispose();
            HHHModule = null;
        }

		if(popups != null){
			popups.Clear();
		}
		
		if(requests != null){
			requests.Clear();
		}
		
		if(dialogProfiles != null){
			dialogProfiles.Clear();
		}
		
		if(currentProfiles != null){
			currentProfiles.Clear();
		}
		
		if (instance == this) { instance = null; }
	}
	
	/*
	 * Check popup states and act accordingly.
	 */
	public void Update(){
		//Keep track of the position of popups list so we can dispatch the change after processing the requests list.
		int originalPopupCount = popups.Count;		
		
		if (requests != null) {
			int requestCount = this.requests.Count;
			while(--requestCount >= 0){
	
				PopupManagerRequest request = requests[requestCount];
				
				//Check if this popup should wait for another to be pushed then wait.
				if (request.GetPopupManagerRequestType() == PopupManagerRequestType.PUSH)
				{	
					bool proceed = true;
					
					// IF WE ALREADY HAVE SOME POPUP OPEN, CHECK IF WE SHOULD PROCEED POPPING THE CURRENT POPUP
					if(this.popups.Count > 0 )
					{
						proceed = false;					
						
						PushRequest pushRequest = (PushRequest) request;
						GameObject popup = pushRequest.Popup;
						
						if (currentProfiles.ContainsKey(popup))
						{
							DialogProfile dialogProfile = currentProfiles[popup];	
							
							if (dialogProfile.Helper != null)   
							{ 
								int currentPopupPriority = dialogProfile.Helper.GetPriority();
								
								// IF THE CURRENT POPUP IS A DIALOG(PRIORITY > 1), WE CHECK IF IT HAS HIGHER PRIORITY THAN THE CURRENT TOP POPUP
								// IF IT IS NOT A DIALOG, LEAVE THE PROCEEDING STATUS AS FALSE AND THE POPUP IS UNABLE TO LOAD
								if (currentPopupPriority > 1) 
								{
									GameObject activePopup = popups[popups.Count-1];
									
									if (currentProfiles.ContainsKey(activePopup) && currentProfiles[activePopup].Helper != null)
									{
										DialogProfile activeProfile = currentProfiles[activePopup];
										
										// COMPARE PRIORITY LEVELS
										if (currentPopupPriority > activeProfile.Helper.GetPriority())
										{
											proceed = true;
										}
									}
									else
									{
										proceed = true;
									}		
								}	
							}
						}					
					}
					
					if (proceed == false){ continue; }
				}
				//Check if there's an issue and this popup (if there is any) should not close to remedy the issue.
				else if(request.GetPopupManagerRequestType() == PopupManagerRequestType.POP){
					
					PopRequest popRequest = request as PopRequest;
					if(popRequest.Popup != null){
						//If the popup to close is about to be pushed as well, remove the pending push to avoid bad stuff (push-then-pop then double pop).
						//Loop through the requests in reverse to remove any requests for opening this popup again.
						for(int i = requestCount; i >= 0; i--){
							PushRequest pushRequest = requests[i] as PushRequest;
							if(pushRequest != null && pushRequest.Popup == popRequest.Popup){
								requests.RemoveAt(i);
								requestCount--;
								Destroy(pushRequest.Popup);
							}
						}
					}
                    
                    if(popRequest.Popup != null && currentProfiles.ContainsKey(popRequest.Popup)) {
                        DialogProfile dialogProfile = currentProfiles[popRequest.Popup];

                        if(dialogProfile.Helper != null) {
                            dialogProfile.Helper.Destroy(popRequest.Popup);
                        }
                    }
				}
                else if(request.GetPopupManagerRequestType() == PopupManagerRequestType.POP_ALL) {
                    foreach (KeyValuePair<GameObject, DialogProfile> keyValuePair in currentProfiles) {
                        DialogProfile dialogProfile = keyValuePair.Value;

                        if (dialogProfile != null && dialogProfile.Helper != null) { 
                            dialogProfile.Helper.Destroy(keyValuePair.Key); 
                        }
                    }

                    currentProfiles = new Dictionary<GameObject, DialogProfile>();
	            }
				
				bool executed = this.ExecuteRequest(request);
				
				//Check if it is a push request.
				if(executed && request.GetPopupManagerRequestType() == PopupManagerRequestType.PUSH){
					PushRequest pushRequest = request as PushRequest;
					if(pushRequest.Popup != null && currentProfiles.ContainsKey(pushRequest.Popup)) {
                        DialogProfile dialogProfile = currentProfiles[pushRequest.Popup];

                        if(dialogProfile.Helper != null) {
                            dialogProfile.Helper.Initialize(pushRequest.Prefab, pushRequest.Popup);
                        }
					}
					//Turn the popup on after all push requests have been processed.
					pushRequest.Popup.SetActive(true);
				}
				
				this.requests.Remove(request);
				request = null;
			}
		}
		
		if(popups.Count != originalPopupCount){
			EventDispatcher.TriggerEvent(new PopupCountChangeEvent(popups.Count));
		}
	}
	#endregion
	
	public int PopupCount() {
		return popups.Count;
	}
	
	public string GetDialogResourceName(DialogType type)
	{
		DialogEntry dialogEntry = dialogEntryList.Find (delegate(DialogEntry x) { return x.dialogType == type; }); 
		return (dialogEntry == null)?null:dialogEntry.resourceName;
	}
	
	public GameObject RequestPushDialog(DialogType type, string levelId)
	{
		GameObject dialog = RequestPushDialog(type);
		DialogController dc = dialog.GetComponent<DialogController>();
		if(dc != null)
		{
			dc.Configure(levelId);
		}
		return dialog;
	}
	public void PreloadDialog (DialogType type)
	{
		string resourceName = GetDialogResourceName(type);
		PreloadDialog(resourceName);
	}
	
	public void PreloadDialog (string resourcePath)
	{
		Resources.LoadAsync(resourcePath);
	}
	
	public GameObject RequestPushDialog(DialogType type)
	{
		string resourceName = GetDialogResourceName(type);

		GameObject dialog = RequestPush(resourceName, true);
		
		if (dialogProfiles.ContainsKey(type))
		{			
			currentProfiles.Add(dialog, dialogProfiles[type]);
		}

		return dialog;
    }

    void OnCreatePopup(IEvent evt) {
        CreatePopupEvent createPopupEvent = (CreatePopupEvent)evt;
        RequestPushDialog(createPopupEvent.DialogType, createPopupEvent.PopupData);
    }

    private GameObject RequestPushDialog(DialogType type, IPopupData popupData)
    {
        GameObject dialog = RequestPushDialog(type);

		BasePopup basePopup = dialog.GetComponent<BasePopup>();
		basePopup.Configure(popupData);
		
		return dialog;
    }
	
	/*
	 * Request to open a new popup.
	 */
	public GameObject RequestPush(string resourceName, bool addInputBlocker = true){
		//Load the resource.
        Object prefab = Resources.Load(resourceName);
		//Instantiate a new gameObject.
		GameObject popup = (GameObject)Instantiate(prefab);
		
		RequestPush(prefab, popup, addInputBlocker);
		
		return popup;
	}
	
	/*
	 * Request to open the instantiated popup.
	 */
	public void RequestPush(Object prefab, GameObject popup, bool addInputBlocker = true){
		popup.transform.parent = transform;
		popup.transform.position = currentCamera.transform.position;
		popup.transform.localScale = Vector3.one;
		popup.SetActive(false);
		//Add a push request.
		this.requests.Add(new PushRequest(prefab, popup, addInputBlocker));
	}
	
	void OnClosePopup(IEvent evt)
	{
		RequestPop(null);
	}
	
	/*
	 * Request to close a popup.
	 */
	public void RequestPop(GameObject popup, bool destroyAfterPop = true){
		requests.Add(new PopRequest(popup, destroyAfterPop));
	}
	
	/*
	 * Request to close all opened popups.
	 */
	public void RequestPopAll(bool destroyAfterPop = true){
		requests.Add(new PopAllRequest(destroyAfterPop));
	}

    public void CheckForDelayedHappyHourDialogs() {
        if (!ObjectUtils.IsNull(HHHModule, "Hearts Happy Hour Helper")) {
            HHHModule.CheckForDelayedHappyHourDialogs();
        }
    }
	
	bool Push(GameObject popup, bool addInputBlocker){
		UIPanel[] uiPanels = popup.GetComponentsInChildren<UIPanel>(true);
		
		GameObject inputBlocker = null;
		
		// Add Input Blocker collider.
		if (addInputBlocker)
		{
			Vector3 cameraPos = currentCamera.transform.position;	
			inputBlocker = (GameObject)Instantiate(Resources.Load(PopupManager.inputBlockerPath));
			inputBlocker.transform.parent = popup.transform;
			inputBlocker.transform.localPosition = new Vector3(cameraPos.x, cameraPos.y, DEFAULT_INPUT_BLOCKER_DEPTH);
			inputBlocker.transform.localScale = Vector3.one;
		}

		//Set the input blocker's depth to be under the popup so the popup's components can still be used.
		//Add input blocker depth check bc subsequent adding of popups would set input blocker depth again to be under the popup, making it touchable.
		if (inputBlocker)
		{
			UIPanel panel = popup.GetComponent<UIPanel>();
			
			if(panel != null)
			{
				UIPanel inputBlockerPanel = inputBlocker.GetComponent<UIPanel>();
				inputBlockerPanel.depth = panel.depth - 2;		
				
				int sortingOrder = 0;
				if (popup.GetComponent<BaseLevelPopup>() != null)
				{
					sortingOrder = panel.sortingOrder - 1;
				}
				else
				{
					sortingOrder = panel.sortingOrder;
				}
				
				inputBlockerPanel.sortingOrder = sortingOrder;
			}
			else
			{
				//Loop through the child panels and find the child with the lowest depth value
				int lowestDepth = uiPanels.Length > 0 ? 10000 : 1000; // if no uiPanels are found, then set to an arbitrarily low number (i.e. 1000) which differs from (10000) if uiPanels are found
				foreach (UIPanel panelForInputBlocker in uiPanels)
				{
					if (panelForInputBlocker.depth < lowestDepth)
					{
						lowestDepth = panelForInputBlocker.depth;
					}
				}
				inputBlocker.GetComponent<UIPanel>().depth = lowestDepth - 10;
			}
		}

		popups.Add(popup);
		TriggerPushFocusEvents();
		
		//Pause the game if popup is shown in gameplay.
		CheckGamePause(true);

        BasePopup basePopup = popup.GetComponent<BasePopup>();
        if (basePopup != null)
        {
            EventDispatcher.TriggerEvent(new PopupPushEvent(basePopup));
        }

		return true;
	}
	
	void TriggerPushFocusEvents(){
		BasePopup curPopup = popups[popups.Count-1].GetComponent<BasePopup>();
		
		if(curPopup != null){
			curPopup.OnFocusGained();
		}
		
		if(popups.Count > 1){
			BasePopup prevPopup = popups[popups.Count-2].GetComponent<BasePopup>();
			
			if(prevPopup != null){
				prevPopup.OnFocusLost();
			}
		}
	}
	
	bool Pop(GameObject popup, bool destroyAfterPop){
		bool executed = false;
		
		//if there are opened popups
		if (popups.Count > 0){
			//if no popup is specified, pop the popup on top
			if(popup == null){
				popup = popups[popups.Count-1];
			}
			
			//Check if the popup still exist, if it does remove them all.
			int popupIndex = popups.IndexOf(popup);
			if( popupIndex > -1){
			
				GameObject popToRemove = popups[popupIndex];
				
				TriggerPopFocusEvents();
				//Remove the popup from the queue.
				popups.RemoveAt(popupIndex);
				
				//Should we destroy this popup.
				if (destroyAfterPop && popToRemove != null)
				{
					Destroy(popToRemove);
					Resources.UnloadUnusedAssets();
				}
				
				executed = true;
			}
		}
		
		//Resume the game when all popup opened in gameplay are closed.
		CheckGamePause(false);

		BasePopup basePopup = popup != null ? popup.GetComponent<BasePopup>() : null;
		if(basePopup != null)
		{
			EventDispatcher.TriggerEvent(new PopupPopEvent(basePopup));
		}
		
		return executed;
	}

	void TriggerPopFocusEvents(){
		BasePopup curPopup = popups[popups.Count-1].GetComponent<BasePopup>();
		
		if(curPopup != null){
			curPopup.OnFocusLost();
		}
		
		if(popups.Count > 1){
			BasePopup prevPopup = popups[popups.Count-2].GetComponent<BasePopup>();
			
			if(prevPopup != null){
				prevPopup.OnFocusGained();
			}
		}
	}
	
	bool PopAll(bool destroyAfterPop = true){		
		int index = popups.Count;
		
		while (--index >= 0)
		{
			Pop(popups[index], destroyAfterPop);
		}
		
		return true;
	}


	bool ExecuteRequest(PopupManagerRequest request){
		bool executed = false;

		switch(request.GetPopupManagerRequestType()){
			case PopupManagerRequestType.PUSH:
			PushRequest pushRequest = request as PushRequest;
			executed = Push(pushRequest.Popup, pushRequest.AddInputBlocker);
			break;
			
			case PopupManagerRequestType.POP:
			PopRequest popRequest = request as PopRequest;
			executed = Pop(popRequest.Popup, popRequest.DestroyPopup);
			break;
			
			case PopupManagerRequestType.POP_ALL:
			PopAllRequest popAllRequest = request as PopAllRequest;
			executed = PopAll(popAllRequest.DestroyPopups);
			break;
			
			default:
			Debug.LogWarning("Invalid popupmanager request type.");
			break;
		}

		return executed;
	}
	
	#region Game Pause Resume
		/*
	 * Pause game when a dialog is opened in gameplay. Resume when all dialogs are closed.
	 */
	void CheckGamePause(bool addedPopup){
		//Return if the level was loaded from level menu.
		if(Application.loadedLevelName.StartsWith("MapMode")){
			return;
		}
		//Pause game if a single dialog was opened in gameplay.
		if(popups.Count == 1 && addedPopup != false){
			EventDispatcher.TriggerEvent(new GamePauseEvent());
		}
		//Resume game if all dialogs are closed.
		else if(popups.Count == 0){
			EventDispatcher.TriggerEvent(new GameUnpauseEvent());
		}
	}

	#endregion

	#region Handling Activity Indicator
	void OnHideActivityIndicator(IEvent evt)
	{
		if (activityDialog != null)
		{
			RequestPop(activityDialog);
			activityDialog = null;
		}
	}

	void OnShowActivityIndicator(IEvent evt)
	{
		if (activityDialog == null)
		{
			ActivityIndicatorController.InitData initData = new ActivityIndicatorController.InitData();
			
			ShowActivityIndicatorEvent e = (ShowActivityIndicatorEvent)evt;
			
			initData.LabelText = e.LabelText;
			initData.ShowLabelTextAfterSecs = e.ShowLabelTextAfterSeconds;
			
			activityDialog = RequestPushDialog(DialogType.ACTIVITY_INDICATOR, initData);
		}
	}
	#endregion
}
