/*
 * Friend-gifting popup that offers coin gifts to up to eight Facebook friends, picked from a
 * static pool of friends not yet gifted. Start copies the pool from the player once, builds one
 * toggle row per chosen friend from a hidden template, and loads profile images one at a time
 * through a callback chain. Toggling rows or select-all enables the send button only while at
 * least one row is checked. Sending removes the chosen friends from the pool, requests the gift
 * and dismisses, which fades out, destroys the rows and pops the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using com.pellano.slingo.data;
using com.pellano.slingo.player;

/// <summary>
/// Gift dialog controller.
/// Controls the dialogs for boosters or lives
/// </summary>
public class GiftDialogController : BasePopup
{
    /// <summary>
    /// Maximum number of rows shown; also the sample size when more friends are eligible.
    /// </summary>
    const int totalFriends = 8;
    
    public UILabel bodyCopy;
    public UIToggle selectAllCheckbox;
    public UIButton sendButton;
    public GameObject giftItemPrefab;
    
    public static string prefabPath = "Prefabs/Popups/GiftingDialog";
    
    Gift gift;
    
    List<UIToggle> chkButtons;
    List<FbUserInfo> friendData;
    List<string> selectedFriends;
    List<GameObject> friendButtons;
    UIGrid grid;
    
    int curFriendIndex;
    
    /// <summary>
    /// Static, so it outlives this popup. It is filled once from the player's app friends and
    /// shrinks with each send, so later dialogs leave out friends already gifted.
    /// </summary>
    static List<FbUserInfo> unusedFriendsList;
    
    void Start()
    {
        grid = base.gameObject.GetComponentInChildren<UIGrid>();

        if(giftItemPrefab)
        {
            // Moving the template beside the grid keeps it out of the grid's children, so the grid
            // layout ignores it and ClearEntries does not destroy it.
            giftItemPrefab.transform.parent = grid.transform.parent;
            giftItemPrefab.SetActive(false);

        }

        chkButtons = new List<UIToggle>();
        friendButtons = new List<GameObject>();

        if(unusedFriendsList == null)
        {
			Player p = DataManager.Instance.GetCurrentPlayer();
			List<FbUserInfo> friends = p.facebookData.AppFriends;
			
			if(friends != null)
			{
				unusedFriendsList = friends.GetRange(0,friends.Count);   
			}
        }
   
        Gift g = DataManager.Instance.GetGiftByType(GiftType.COINS);
        g.qty = SlingoConfig.COIN_AMOUNT_PER_GIFT;
        SetFriendGiftData(g);
      
        sendButton.isEnabled = false;
        
    }

    void ClearEntries()
	{
        // Each pass unhooks and destroys the first child. Detaching and DestroyImmediate make
        // childCount drop right away, so the loop ends.
        while (grid.transform.childCount > 0) 
        {
            GameObject curObj = grid.transform.GetChild(0).gameObject;
            UIToggle chkBtn = curObj.GetComponentInChildren<UIToggle>();
            if(chkBtn != null)
            {
                UIEventListener.Get(chkBtn.gameObject).onClick -= OnToggleClick;
            }
            curObj.transform.parent = null;
            GameObject.DestroyImmediate(curObj);
        }
    }
    
    /// <summary>
    /// Rows are cleared only after the fade finishes, so they stay visible during the fade-out.
    /// </summary>
    protected override IEnumerator Dismiss ()
	{
		yield return StartCoroutine( this.Fade( 1, 0 ));
		
		ClearEntries();
        PopupManager.Instance.RequestPop( gameObject, true );
	}
	    
    // Get a list of the selected friends ids
    List<string> GetSelectedFriends()
    {
        selectedFriends = new List<string>();
        
        int totalButtons = chkButtons.Count;
        for(int i=0; i < totalButtons; i++)
        {
            UIToggle chkBtn = chkButtons[i];
            // This works because chkButtons and friendData are filled in the same order, one
            // toggle per friend.
            if(chkBtn.value)
            {
                selectedFriends.Add(friendData[i].id);
            }
        }
        return selectedFriends;
    }
    
    void SetFriendGiftData(Gift giftData)
    {
        curFriendIndex = 0;
        gift = giftData;

        List<FbUserInfo> eligibleFriends = DataManager.Instance.GetEligibleFriendsForGiftType(unusedFriendsList, giftData.giftType);

        // Random friends.  Choose "totalFriends" randomly
        friendData = new List<FbUserInfo>();
        if(eligibleFriends != null && eligibleFriends.Count > 0)
        {
            bodyCopy.text = Localization.Localize("gift_dialogue_subtitle");
            int totalToLoop = 0;
            int randIndex;
            // With more than eight eligible friends, eight are drawn without repeats by removing
            // each pick; for example, 20 eligible friends give 8 random ones and leave 12 in
            // eligibleFriends. Otherwise every eligible friend is shown in list order.
            if(eligibleFriends.Count > totalFriends)
            {
                for(; totalToLoop < totalFriends; totalToLoop++)
                {
                    randIndex =Math.Abs( RandomProvider.GetThreadRandom().Next() ) % eligibleFriends.Count; 
                    friendData.Add (eligibleFriends.GetRange(randIndex, 1)[0]);
                    eligibleFriends.RemoveAt(randIndex);
                    
                }
                
               
            }
            else
            {
               friendData = eligibleFriends.GetRange(0, eligibleFriends.Count);
            }
            
            int total = friendData.Count;
            for(int i=0; i < totalFriends; i++)
            {
                if(i < total)
                {
                    GameObject curObj = NGUITools.AddChild( grid.gameObject, giftItemPrefab );
                    curObj.SetActive(true);
                    curObj.transform.localScale = Vector3.one;
                    
                    UILabel label = curObj.GetComponentInChildren<UILabel>();
                    FbUserInfo info = friendData[i];
                    // The template label's placeholders are replaced by the first word of the
                    // friend's name and the gift quantity.
                    label.text = StringUtils.Substitute( label.text, new string[]{info.name.Split(' ')[0], gift.qty.ToString()} );
                    
                    UIToggle chkBtn = curObj.GetComponentInChildren<UIToggle>();
                    UIEventListener.Get(chkBtn.gameObject).onClick += OnToggleClick;
                    chkButtons.Add(chkBtn);
                    friendButtons.Add (curObj);
                }
            }
            LoadFriendImage();
        }
        else
        {
            // With no eligible friends, the send button and select-all are hidden and the
            // no-friends text is shown.
            sendButton.gameObject.SetActive(false);
            bodyCopy.text = Localization.Localize("gift_dialogue_subtitle_no_friends");
            selectAllCheckbox.gameObject.SetActive(false);
        }
    }
    
    void LoadFriendImage()
    {
        // The chain ends once every row has been handled. Each completion calls
        // LoadNextFriendImage, so only one image is loaded at a time.
        if(curFriendIndex < friendButtons.Count)
        {
            FbUserInfo info = friendData[curFriendIndex];
            
            if(info.image != null)
            {
                OnExistingImage(info.id, info.image);
            }
            else
            {
                NetworkWrapper.Instance.GetProfileImage(info, OnExistingImage);
            }
        }
    }
    
    void LoadNextFriendImage()
    {
        curFriendIndex++;
        LoadFriendImage();
    }
    
    // CALLBACKS ////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Checks or unchecks all checkboxes.
    /// </summary>
    public void OnCheckSelectAll()
    {
        bool check = selectAllCheckbox.value;
        
        int total = chkButtons.Count;
        for(int i=0; i < total; i++)
        {
            UIToggle chk = chkButtons[i];
            chk.value = check;
        }

        if(check)
        {
            AudioManager.instance.Play("GSKSocialSelectCheckbox");
        }
        else
        {
            AudioManager.instance.Play("GSKSocialDeselectCheckbox");
        }
        
        SetSendButtonEnabledIfFriendsAreSelected();
    }
    
    void SetSendButtonEnabledIfFriendsAreSelected()
    {
        // Starts disabled and is enabled on the first checked toggle found.
        sendButton.SetState(UIButtonColor.State.Disabled, true);
        sendButton.isEnabled = false;
        foreach (UIToggle toggle in chkButtons)
        {
            if (toggle.value)
            {
                sendButton.SetState(UIButtonColor.State.Normal, true);
                sendButton.isEnabled = true;
                break;
            }
        }
    }
    
    public void OnSendButtonClick()
    {
        List<string> friends = GetSelectedFriends();
        int total = friends.Count;
        
        List<FbUserInfo> unusedFriends = unusedFriendsList;
        for(int j=0; j < total; j++)
        {
            string userId = friends[j];
            // Removes only the first entry with a matching id from the static pool.
            for(int i=0, len = unusedFriends.Count; i < len; i++)
            {
                if(unusedFriends[i].id == userId)
                {
                    unusedFriends.RemoveAt(i);
                    break;
                }
            }
        }
        
        
        // Recipients are the selected ids; the coin quantity was set in Start.
        NetworkWrapper.Instance.SendGiftRequest(gift, friends);
        AudioManager.instance.Play("GSKSocialSend");
        StartCoroutine( Dismiss() );
    }
    
    void OnExistingImage(string userId, Texture userTexture)
    {
        if(userTexture != null)
        {
            GameObject obj = null;
            int total = friendButtons.Count;
            for(int i=0; i < total; i++)
            {
                if(userId == friendData[i].id)
                {
                    obj = friendButtons[i];
                    break;
                }
            }
            
            if(obj != null)
            {
                UITexture profilePic = obj.GetComponentInChildren<UITexture>();
                profilePic.mainTexture = userTexture;
            }
        }
        // Advances even when no texture arrives or no row matches, so one missing image does not
        // stop the rest.
        LoadNextFriendImage();
    }
    
    
    /// <summary>
    /// Hooked to each row's toggle in SetFriendGiftData and unhooked in ClearEntries. It plays a
    /// select or deselect sound, then re-checks the send button.
    /// </summary>
    void OnToggleClick( GameObject sender )
    {       
        UIToggle chk = sender.GetComponent<UIToggle>();
		if( chk != null )
		{
			if( chk.value )
			{
		        AudioManager.instance.Play ("GSKSocialSelectCheckbox");
			}
			else
			{
		        AudioManager.instance.Play ("GSKSocialDeselectCheckbox");
			}
		}
        SetSendButtonEnabledIfFriendsAreSelected();
    }
}
