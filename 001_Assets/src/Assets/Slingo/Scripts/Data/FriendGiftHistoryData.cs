/*
 * Turns a friend's gift history, keyed by gift type as a numeric string, into a list of Gift
 * entries and a running total of quantities. Either constructor fills both, and the getters read
 * them afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendGiftHistoryData
{
    // Member Variables
    private String userId;
    private List<Gift> gifts;
    private int totalGiftCount;

    // Constructors
    public FriendGiftHistoryData(String id, Dictionary<String, object> history)
    {
        userId = id;
        gifts = new List<Gift>();
        foreach (KeyValuePair<String, object> entry in history)
        {
            Gift gift = new Gift();
            // Int32.Parse throws FormatException for a key that is not an integer, which aborts
            // construction.
            gift.giftType = Int32.Parse(entry.Key);

            try
            {
                // Unboxing needs the exact boxed type, so a boxed double throws here and is
                // retried below. For example, 2.6 rounds to 3, while a boxed long 5 stays 5.
                gift.qty = Mathf.RoundToInt((float)(long)entry.Value);
            }
            catch (InvalidCastException)
            {
                gift.qty = Mathf.RoundToInt((float)(double)entry.Value);
            }

            gifts.Add(gift);
            totalGiftCount += gift.qty;
        }
    }

    public FriendGiftHistoryData(String id, Dictionary<String, int> history)
    {
        userId = id;
        gifts = new List<Gift>();
        foreach (KeyValuePair<String, int> entry in history)
        {
            Gift gift = new Gift();
            gift.giftType = Int32.Parse(entry.Key);
            gift.qty = entry.Value;
            gifts.Add(gift);
            totalGiftCount += gift.qty;
        }
    }

    // Content Access/Modification
    public List<Gift> GetGifts()
    {
        // Returns the internal list itself, so a caller's changes show up here, but the total is
        // not recomputed.
        return gifts;
    }

    public List<Gift> GetGiftsOfType(int giftType)
    {
        List<Gift> result = new List<Gift>();
        foreach (Gift gift in gifts)
        {
            if (gift.giftType == giftType)
            {
                result.Add(gift);
            }
        }
        return result;
    }

    public String GetUserId()
    {
        return userId;
    }

    public int GetTotalGiftCount()
    {
        return totalGiftCount;
    }
}
