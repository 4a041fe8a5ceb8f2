/*
 * Field bag with no behavior: gate id, unlock type, progress and requirement counts, assisting
 * friends and auto-unlock milliseconds.
 */
using System.Collections.Generic;

public class GateDialogData 
{
    public string gateId;
    public com.pellano.slingo.data.GateType unlockType;

    public int progress;
    public int progressRequirement;
    public int premiumRequirement;

    public List<string> assistingFriends;

    public long msBeforeAutoUnlock;

    public bool ShowRingoUnlock;
}
