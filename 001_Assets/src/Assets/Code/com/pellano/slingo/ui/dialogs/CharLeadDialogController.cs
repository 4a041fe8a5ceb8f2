/*
 * Replay dialog variant with the lead texts: Start sets a localized title, subtitle and button
 * label, runs Configure, and shows the replay button only while a challenge is running.
 */
using System;
using UnityEngine;
using com.pellano.slingo;
using com.pellano.slingo.player;

public class CharLeadDialogController : CharReplayBaseDialog
{
    void Start()
    {
        titleLabel.text = String.Format(Localization.Get("char_lead_dialog_title"));
        subTitleLabel.text = String.Format(Localization.Get("char_lead_dialog_subtitle"));
        actionButtonLabel.text = String.Format(Localization.Get("char_lead_dialog_button_label"));
        Configure();
        DetermineReplayButtonVisibility();
    }
}
