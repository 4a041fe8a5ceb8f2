/*
 * Shows the current player's inbox messages as a grid of rows cloned from a hidden template, and
 * handles accepting or removing them. Start builds one InboxItem per message. Each row always gets
 * the remove handler, and gets the accept handler unless it is a heart gift the player cannot
 * take. The inboxItems list and the grid's children are kept in step. Accepting may send a gift
 * back to the sender, then claims the gift or just deletes the message on the server, destroys the
 * row, and either re-lays out the grid or dismisses the dialog once no rows remain.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using InboxMessageType = com.pellano.slingo.data.InboxMessageType;

public class InboxDialogController : BasePopup
{
    public UIButton sendButton;
    public GameObject inboxItemPrefab;

    // member variables
    private IList<InboxMessageData> messages;
    /// <summary>
    /// Rows still on screen, in message order; entries leave it when accepted or removed, and an
    /// empty list after an accept closes the dialog.
    /// </summary>
    private List<InboxItem> inboxItems;
    private UIGrid grid;

	public InboxDialogController() : base()
	{
	}

    public static string prefabPath = "Prefabs/Popups/InboxMessagesDialog";

    void Start()
    {
        grid = gameObject.GetComponentInChildren<UIGrid>();

        if (inboxItemPrefab)
        {
            // The template moves to the grid's parent, outside the grid, so it is not laid out as
            // a row and ClearEntries, which destroys every grid child, leaves it in place.
            inboxItemPrefab.transform.parent = grid.transform.parent;
            inboxItemPrefab.SetActive(false); // hide the template prefab
        }

        // get messages list
        messages = DataManager.Instance.GetCurrentPlayer().facebookData.GetCurrentMessages();
        inboxItems = new List<InboxItem>();

        int hearts = DataManager.Instance.GetCurrentPlayer().Hearts;
        // Worked out once for the whole list, so rows built here keep their enabled or disabled
        // state even if the heart count changes while the dialog is open.
        bool canReceiveHeart = hearts < com.pellano.slingo.player.Player.MAX_HEARTS;

        // build list ui
        if (messages != null)
        {
            int count = messages.Count;
            for (int index=0; index<count; index++)
            {
                GameObject item=null;

                // create item
                item = GameObject.Instantiate(inboxItemPrefab);
                item.SetActive(true);
                // Reparenting keeps the world scale, so the local scale is reset to one to match
                // the grid's own scale.
                item.transform.parent = grid.transform;
                item.transform.localScale = Vector3.one;

                // build item with data
                InboxItem inboxItem = item.GetComponent<InboxItem>();
                InboxMessageData data = messages[index];
                // A heart gift at full hearts gets a disabled button and no accept handler; every
                // other row can be accepted.
                if ((InboxMessageType)data.giftData.giftType == InboxMessageType.HEART && !canReceiveHeart)
                    inboxItem.DisableButton();
                else
                    inboxItem.AcceptEvent += this.onAcceptSingleItemClick;
                inboxItem.RemoveEvent += this.OnRemoveItemClick;

                inboxItems.Add(inboxItem);

                inboxItem.SetItemData(data);
                
            }
        }
    }

    private void ClearEntries()
    {
        // Always takes child 0: detaching it drops childCount at once, so the loop empties the
        // grid and ends.
        while (grid.transform.childCount > 0)
        {
            GameObject entry = grid.transform.GetChild(0).gameObject;
            entry.transform.parent = null;
            GameObject.DestroyImmediate(entry);
        }
    }

    protected override IEnumerator Dismiss()
    {
        // The fade from 1 to 0 finishes before rows are destroyed and the popup is popped.
        yield return StartCoroutine(Fade(1.0f, 0.0f));

        ClearEntries();

        PopupManager.Instance.RequestPop(gameObject, true);
    }

    public void OnAcceptAllClick()
    {
        if (inboxItems != null)
        {
            int size = inboxItems.Count;
            // Walks from the last index down because each accept removes that row from inboxItems;
            // with 3 rows, size goes 2, 1, 0 and no remaining index shifts.
            while(--size >= 0)
            {
                InboxItem item = inboxItems[size];
                if (item.IsGiftAcceptable() == true)
                {
                    OnAcceptItemClick(inboxItems[size]);
                }
            }

            //Play accept all audio
            AudioManager.instance.Play("GSKSocialAcceptAll");
        }
    }

    private void OnRemoveItemClick(InboxItem item)
    {
        // Only the server message is deleted; nothing is sent or claimed for a removed row.
        NetworkWrapper.Instance.RemoveMessage(item.GetItemData().messageId);

        inboxItems.Remove(item);

        item.gameObject.transform.parent = null;

        // cleanup ui
        GameObject.DestroyImmediate(item.gameObject);

        // Unlike an accept, removing the last row leaves the dialog open.
        grid.Reposition();
    }

    private void onAcceptSingleItemClick(InboxItem item)
    {
        //Play accept single audio
        AudioManager.instance.Play("GSKSocialAcceptSingle");

        OnAcceptItemClick(item);
    }

    private void OnAcceptItemClick(InboxItem item)
    {
        InboxMessageData data = item.GetItemData();

        DataManager dataManager = DataManager.Instance;
        // Holds at most the sender's id.
        List<string> recipientIds = new List<string>();
        Gift sendingGift = null;


        // Picks the reply gift: KEY replies with a key only when canSend is true; GATE_KEY_REQUEST
        // sends a gate key carrying the request's gateId; HEART and HEART_REQUEST send a heart.
        // Any other type leaves sendingGift null, so nothing is sent.
        switch ((InboxMessageType)data.giftData.giftType)
        {
        case InboxMessageType.KEY:
            // we can always receive keys, just send back to sender if i can send gifts to him
            if (data.canSend == true)
            {
                sendingGift = dataManager.GetGiftByType(FacebookGiftType.KEY);
                recipientIds.Add(data.fromId);
            }
            break;
        case InboxMessageType.GATE_KEY_REQUEST:
            // sending a key for that gate chapter
            sendingGift = dataManager.GetGiftByType(FacebookGiftType.GATE_KEY);
            sendingGift.gateId = data.giftData.gateId;
            recipientIds.Add(data.fromId);
            break;
        case InboxMessageType.HEART:
        case InboxMessageType.HEART_REQUEST:
            // only send to sender
            sendingGift = dataManager.GetGiftByType(FacebookGiftType.HEART);
            recipientIds.Add(data.fromId);
            break;
        }

        // canSend gates every reply here, so a heart or gate key picked above is not sent when
        // canSend is false; each reply goes to exactly one recipient.
        if (sendingGift != null && recipientIds.Count > 0 && data.canSend == true)
        {
            sendingGift.maxRecipients = 1;
            NetworkWrapper.Instance.SendGiftRequest(sendingGift, recipientIds);
        }

        // Received gifts (HEART, KEY, GATE_KEY) are claimed together with removing their message;
        // requests and all other types are only deleted.
        switch ((InboxMessageType)data.giftData.giftType)
        {
            case InboxMessageType.HEART:
            case InboxMessageType.KEY:
            case InboxMessageType.GATE_KEY:
                // claim the gift, and remove the request
                NetworkWrapper.Instance.ClaimGiftAndRemoveMessage(data);
                break;
            default:
                // remove the message requesting it
                NetworkWrapper.Instance.RemoveMessage(data.messageId);
                break;
        }

        // clear the item from the ui and our lists
        item.gameObject.transform.parent = null;
        inboxItems.Remove(item);

        // remove from ui
        GameObject.DestroyImmediate(item.gameObject);

        // During accept-all this branch runs on the last accepted row, so the dialog closes only
        // if every row was acceptable.
        if (inboxItems.Count > 0)
        {
            // reposition all remaining
            grid.Reposition();
        }
        else
        {
            //Close dialog if all messages gets accepted
            StartCoroutine(Dismiss());
        }
    }

}
