/*
 * Builds and shows a friends leaderboard kept in two parallel copies, landscape (…L) and portrait
 * (…P), each with its own grid, row templates, buttons and slide tween. Configure finds both
 * grids, clears old rows, adds one row pair per entry, chooses the connect, permission and send
 * panels from the login and permission flags, and replays the slide-in tween. The two controllers
 * of each row pair are linked in leaderboardEntries and leaderboardEntriesReverse, so a heart sent
 * from one orientation also marks the other row. Each row's FriendGiftEvent is subscribed when the
 * row is added, and unsubscribed in ClearEntries and OnDestroy.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using com.pellano.slingo.events;
using com.pellano.slingo.player;

public class LeaderboardController : MonoBehaviour
{
    UIGrid gridL;
    UIGrid gridP;
    /// <summary>
    /// Maps each landscape row controller to its portrait partner; the reverse map goes portrait to
    /// landscape. A pair enters both maps only when both rows have a controller.
    /// </summary>
    Dictionary<LeaderboardEntryController, LeaderboardEntryController> leaderboardEntries;
    Dictionary<LeaderboardEntryController, LeaderboardEntryController> leaderboardEntriesReverse;

    public GameObject facebookConnectL;
    public GameObject facebookConnectP;
    public GameObject facebookPermissionsL;
    public GameObject facebookPermissionsP;
    public GameObject facebookFriendsL;
    public GameObject facebookFriendsP;

    public GameObject leaderboardL;
    public GameObject leaderboardEntryL;
    public GameObject leaderboardKingEntryL;
    public GameObject nonAppFriendEntryL;

    public GameObject leaderboardP;
    public GameObject nonAppFriendEntryP;
    public GameObject leaderboardEntryP;
    public GameObject leaderboardKingEntryP;

    public UIButton facebookConnectButtonL;
    public UIButton facebookConnectButtonP;

    public UIButton sendToAllButtonL;
    public UIButton sendToAllButtonP;

    public UIButton getPermissionsButtonL;
    public UIButton getPermissionsButtonP;

    public HOTweenComponent leaderboardLAnim;
    public HOTweenComponent leaderboardPAnim;

    void Start()
    {
        leaderboardEntries = new Dictionary<LeaderboardEntryController, LeaderboardEntryController>();
        leaderboardEntriesReverse = new Dictionary<LeaderboardEntryController, LeaderboardEntryController>();

        // Templates start hidden; AddLeaderboardEntry clones the normal and non-app friend
        // templates into the grids and shows the king templates themselves for first place.
        leaderboardEntryL.SetActive(false);
        leaderboardKingEntryL.SetActive(false);
        leaderboardEntryP.SetActive(false);
        leaderboardKingEntryP.SetActive(false);

		nonAppFriendEntryL.SetActive(false);
		nonAppFriendEntryP.SetActive(false);

        facebookFriendsL.SetActive(false);
        facebookFriendsP.SetActive(false);

        EventDelegate.Add(this.sendToAllButtonL.onClick, this.OnSendToAllButton);
        EventDelegate.Add(this.sendToAllButtonP.onClick, this.OnSendToAllButton);
        EventDelegate.Add(this.getPermissionsButtonL.onClick, this.OnGetPermissionsButton);
        EventDelegate.Add(this.getPermissionsButtonP.onClick, this.OnGetPermissionsButton);

        // OnInviteFriend reads UIButton.current to learn which row was clicked.
        EventDelegate.Add(nonAppFriendEntryL.GetComponent<UIButton>().onClick, this.OnInviteFriend);
		EventDelegate.Add(nonAppFriendEntryP.GetComponent<UIButton>().onClick, this.OnInviteFriend);
    }

    void OnDestroy()
    {
        EventDelegate.Remove(this.sendToAllButtonL.onClick, this.OnSendToAllButton);
        EventDelegate.Remove(this.sendToAllButtonP.onClick, this.OnSendToAllButton);
        EventDelegate.Remove(this.getPermissionsButtonL.onClick, this.OnGetPermissionsButton);
        EventDelegate.Remove(this.getPermissionsButtonP.onClick, this.OnGetPermissionsButton);

        // On app exit, proxy object will destroy before these scripts, so add this check to fix null reference
        if(nonAppFriendEntryL != null && !nonAppFriendEntryL.Equals(null))
        {
            UIButton uiButtonLandscape = nonAppFriendEntryL.GetComponent<UIButton>();
            if(uiButtonLandscape != null)
            {
                EventDelegate.Remove(uiButtonLandscape.onClick, this.OnInviteFriend);
            }
        }

        // On app exit, proxy object will destroy before these scripts, so add this check to fix null reference
        if(nonAppFriendEntryP != null && !nonAppFriendEntryP.Equals(null))
        {
            UIButton uiButtonPortrait = nonAppFriendEntryP.GetComponent<UIButton>();
            if(uiButtonPortrait != null)
            {
                EventDelegate.Remove(uiButtonPortrait.onClick, this.OnInviteFriend);
            }
        }

        // Drops this controller's handler from every row pair still tracked.
        if (this.leaderboardEntries != null)
        {
            foreach (var entries in this.leaderboardEntries)
            {
                entries.Value.FriendGiftEvent -= this.OnGiftEvent;
                entries.Key.FriendGiftEvent -= this.OnGiftEvent;
            }
        }
    }

    public void HideLeaderboard()
    {
        // Both orientations use the tween with id "LeaderboardHOZslide"; playing it in reverse
        // slides the board out.
        var landscapeTween = leaderboardLAnim.generatedTweeners.Find(x => x.id == "LeaderboardHOZslide");
        landscapeTween.Reverse(true);

        var portraitTween = leaderboardPAnim.generatedTweeners.Find(x => x.id == "LeaderboardHOZslide");
        portraitTween.Reverse(true);
    }

    /// <summary>
    /// If entries is null, both grids and send-to-all are hidden; an empty list shows the grids but
    /// hides send-to-all. If loggedIn is false, the connect panels show. If logged in without
    /// permission, the permission panels and buttons show and the friends header is hidden.
    /// Example: loggedIn true, permitted false hides connect, shows permissions, and hides the
    /// friends header even when entries were given.
    /// </summary>
    public void Configure(List<LeaderboardEntryData> entries, Vector3 positionL, Vector3 positionP, bool loggedIn, bool permitted)
    {
        // Must run before ClearEntries and AddLeaderboardEntry, which both use gridL and gridP.
        FetchGrid();

        this.ClearEntries();

        if (entries != null)
        {
            foreach(LeaderboardEntryData data in entries)
            {
                this.AddLeaderboardEntry(data);
            }

			this.facebookFriendsL.SetActive(true);
			this.facebookFriendsP.SetActive(true);
	
            this.gridL.gameObject.SetActive(true);
            this.gridP.gameObject.SetActive(true);
        }
        else
        {
            this.gridL.gameObject.SetActive(false);
            this.gridP.gameObject.SetActive(false);
        }

        if (entries == null || entries.Count == 0)
        {
            this.sendToAllButtonL.gameObject.SetActive(false);
            this.sendToAllButtonP.gameObject.SetActive(false);
        }
        else
        {
            this.sendToAllButtonL.gameObject.SetActive(true);
            this.sendToAllButtonP.gameObject.SetActive(true);
        }

        this.facebookConnectL.gameObject.SetActive(!loggedIn);
		this.facebookConnectP.gameObject.SetActive(!loggedIn);

		this.facebookPermissionsL.gameObject.SetActive(!permitted && loggedIn);
		this.facebookPermissionsP.gameObject.SetActive(!permitted && loggedIn);

        // Deactivate friends header if fb permissions button is visible
        if (!permitted)
        {
            this.facebookFriendsL.SetActive(false);
            this.facebookFriendsP.SetActive(false);
        }

        this.getPermissionsButtonP.gameObject.SetActive(!permitted && loggedIn);
        this.getPermissionsButtonL.gameObject.SetActive(!permitted && loggedIn);

        AudioManager.instance.Play("GSKLeaderboardSlide");
        var landscapeTween = leaderboardLAnim.generatedTweeners.Find(x => x.id == "LeaderboardHOZslide");
        landscapeTween.Restart();
      
        var portraitTween = leaderboardPAnim.generatedTweeners.Find(x => x.id == "LeaderboardHOZslide");
        portraitTween.Restart();

        // Flags both grids to lay out their new rows.
        this.gridL.repositionNow = true;
        this.gridP.repositionNow = true;
    }

    /// <summary>
    /// Finds the first UIGrid (inactive included) under each leaderboard root, activating the root
    /// for the lookup if needed and restoring its active state afterward.
    /// </summary>
    void FetchGrid()
    {
        bool wasActive = this.leaderboardL.activeSelf;
        if (!wasActive)
        {
            this.leaderboardL.SetActive(true);
        }

        this.gridL = this.leaderboardL.GetComponentsInChildren<UIGrid>(true)[0];
        if (this.leaderboardL.activeSelf != wasActive)
        {
            // put the game object in its original state
            this.leaderboardL.SetActive(wasActive);
        }

        if (gridL == null)
        {
            Debug.LogError("no grid in landscape leaderboards prefab?!?");
        }
        
        wasActive = this.leaderboardP.activeSelf;
        if (!wasActive)
        {
            this.leaderboardP.SetActive(true);
        }

        this.gridP = this.leaderboardP.GetComponentsInChildren<UIGrid>(true)[0];
        if (this.leaderboardP.activeSelf != wasActive)
        {
            // put the game object in its original state
            this.leaderboardP.SetActive(wasActive);
        }

        if (gridP == null)
        {
            Debug.LogError("no grid in portrait leaderboards prefab?!?");
        }
    }

    /// <summary>
    /// Chooses the row objects by ranking: 1 uses the king template objects directly, other
    /// rankings of 0 or more clone the normal templates into the grids, and null data or a negative
    /// ranking clones the non-app friend templates. Example: globalRanking -1 gives a non-app
    /// friend row.
    /// </summary>
    void AddLeaderboardEntry(LeaderboardEntryData data)
    {
        GameObject goL = null;
        GameObject goP = null;
        if (data != null && data.globalRanking >= 0)
        {
            if (data.globalRanking == 1)
            {
                goL = this.leaderboardKingEntryL;
                goP = this.leaderboardKingEntryP;
            }
            else
            {
                if (gridL != null)
                {
                    goL = NGUITools.AddChild(gridL.gameObject, leaderboardEntryL);
                }

                if (gridP != null)
                {
                    goP = NGUITools.AddChild(gridP.gameObject, leaderboardEntryP);
                }
            }
        }
        else
        {
            if (gridL != null)
            {
                goL = NGUITools.AddChild(gridL.gameObject, nonAppFriendEntryL);
            }
            if (gridP != null)
            {
                goP = NGUITools.AddChild(gridP.gameObject, nonAppFriendEntryP);
            }
        }

        // If either grid is missing, the row is not shown in either orientation and is not
        // tracked.
        if (goL != null && goP != null)
        {
            goL.SetActive(true);

            LeaderboardEntryController controllerL = goL.GetComponent<LeaderboardEntryController>();
            if (controllerL != null)
            {
                controllerL.Configure(data);
                controllerL.FriendGiftEvent += this.OnGiftEvent;
            }

            goP.SetActive(true);
            
            LeaderboardEntryController controllerP = goP.GetComponent<LeaderboardEntryController>();
            if (controllerP != null)
            {
                controllerP.Configure(data);
                controllerP.FriendGiftEvent += this.OnGiftEvent;
            }

            if (controllerL != null && controllerP != null)
            {
                leaderboardEntries[controllerL] = controllerP;
                leaderboardEntriesReverse[controllerP] = controllerL;
            }
        }
    }

    /// <summary>
    /// Unsubscribes and forgets every tracked pair, then destroys all children of both grids with
    /// the same detach-then-destroy loop, so each childCount reaches zero.
    /// </summary>
    public void ClearEntries()
    {
        if (this.leaderboardEntries != null)
        {
            foreach (var entries in this.leaderboardEntries)
            {
                entries.Value.FriendGiftEvent -= this.OnGiftEvent;
                entries.Key.FriendGiftEvent -= this.OnGiftEvent;
            }
            this.leaderboardEntries.Clear();
        }

        if (this.leaderboardEntriesReverse != null)
        {
            this.leaderboardEntriesReverse.Clear();
        }

        if (gridL != null)
        {
            while (gridL.transform.childCount > 0)
            {
                GameObject entry = gridL.transform.GetChild(0).gameObject;
                entry.transform.parent = null;
                GameObject.DestroyImmediate(entry);
            }
        }

        if (gridP != null)
        {
            while (gridP.transform.childCount > 0)
            {
                GameObject entry = gridP.transform.GetChild(0).gameObject;
                entry.transform.parent = null;
                GameObject.DestroyImmediate(entry);
            }
        }
    }

    // must be called after we have the latest leaderboard data
    void RefreshEntries()
    {
        // Only the landscape grid is read, and its rows' data is copied out before ClearEntries
        // destroys them; each child must carry a LeaderboardEntryController.
        List<LeaderboardEntryData> entries = new List<LeaderboardEntryData>();

        int count = this.gridL.transform.childCount;
        for (int index = 0; index < count; index++)
        {
            GameObject entry = this.gridL.transform.GetChild(index).gameObject;
            entries.Add(entry.GetComponent<LeaderboardEntryController>().GetData());
        }

        this.ClearEntries();

        foreach (LeaderboardEntryData data in entries)
        {
            this.AddLeaderboardEntry(data);
        }

        this.gridL.repositionNow = true;
        this.gridP.repositionNow = true;
    }

    /// <summary>
    /// Offline shows the NOT_ONLINE dialog; online starts the Facebook login and slides the board
    /// out.
    /// </summary>
    public void OnFacebookConnect()
    {
        if (!NetworkWrapper.Instance.IsOnline)
        {
            PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);

        }
        else
        {
            NetworkWrapper.Instance.CommenceFacebookLogin();

            // send to appropriate screen once we know
            HideLeaderboard();
        }
    }

    /// <summary>
    /// Sends one heart to this row's id and marks the row as given, then finds its partner in
    /// whichever map holds the clicked row. In both branches landscapeEntry holds the clicked row
    /// and portraitEntry the partner, which is marked only when the two ids match.
    /// </summary>
    void OnGiftEvent(LeaderboardEntryController entry)
    {
        Gift gift = DataManager.Instance.GetGiftByType(FacebookGiftType.HEART);
        gift.qty = 1;
        gift.maxRecipients = 1;
        NetworkWrapper.Instance.SendGiftRequest(gift, new List<string>() { entry.GetData().id });

        // disable the portrait or landscape button
        entry.SetGiftGiven(true);

        LeaderboardEntryController landscapeEntry = null;
        LeaderboardEntryController portraitEntry = null;
        if (this.leaderboardEntries.ContainsKey(entry))
        {
            landscapeEntry = entry;
            portraitEntry = this.leaderboardEntries[entry];
        }
        else if (this.leaderboardEntriesReverse.ContainsKey(entry))
        {
            landscapeEntry = entry;
            portraitEntry = this.leaderboardEntriesReverse[entry];
        }

        if (landscapeEntry != null && portraitEntry != null && landscapeEntry.GetData().id == portraitEntry.GetData().id)
        {
            portraitEntry.SetGiftGiven(true);
        }
    }

    void OnGetPermissionsButton()
    {
        HideLeaderboard();
        EventDispatcher.TriggerEvent(new RequestPermissionsEvent("user_friends"));
    }

    /// <summary>
    /// Only tracked pairs are considered. Rows with ranking -1 and the player's own id are skipped,
    /// and for each friend the data manager allows, both rows are marked given. One heart request
    /// then goes to all collected ids. Example: 4 pairs, one is the player, one has ranking -1 and
    /// one may not be gifted, which leaves 1 recipient and maxRecipients 1.
    /// </summary>
    void OnSendToAllButton()
    {
        if (this.leaderboardEntries != null && this.leaderboardEntries.Count > 0)
        {
            List<string> idsList = new List<string>();

            DataManager dataManager = DataManager.Instance;
            string playerId = dataManager.GetCurrentPlayer().facebookData.PlayerInfo.id;

            foreach (KeyValuePair<LeaderboardEntryController, LeaderboardEntryController> entries in this.leaderboardEntries)
            {
                LeaderboardEntryData data = entries.Key.GetData();
                if (data.globalRanking != -1 /* not your rank */ &&
                    data.id != playerId /* not yourself */)
                {
                    string recipientId = data.id;
                    if (dataManager.CanGiftFriendByGiftType(FacebookGiftType.HEART, recipientId))
                    {
                        idsList.Add(recipientId);

                        entries.Key.SetGiftGiven(true);
                        entries.Value.SetGiftGiven(true);
                    }
                }
            }

            Gift gift = DataManager.Instance.GetGiftByType(FacebookGiftType.HEART);
            gift.qty = 1;
            gift.maxRecipients = idsList.Count;
            NetworkWrapper.Instance.SendGiftRequest(gift, idsList);
        }
    }

    void OnInviteFriend()
    {
        // UIButton.current is the button being clicked; its GameObject must carry a
        // LeaderboardEntryController.
        LeaderboardEntryController entry = UIButton.current.GetComponent<LeaderboardEntryController>();
        NetworkWrapper.Instance.InviteFriend(entry.GetData().id);
    }

    /// <summary>
    /// Both orientation panels get the same depth.
    /// </summary>
    public void SetDepth(int depth)
    {
        this.leaderboardL.GetComponent<UIPanel>().depth = depth;
        this.leaderboardP.GetComponent<UIPanel>().depth = depth;
    }

    public void EnableFacebookConnectButton(bool enabled)
    {
        this.facebookConnectButtonL.isEnabled = enabled;
        this.facebookConnectButtonP.isEnabled = enabled;
    }
}
