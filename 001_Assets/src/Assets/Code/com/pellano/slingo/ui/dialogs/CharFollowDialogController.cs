/*
 * Replay dialog variant whose Start fills a localized title, subtitle and button text, runs
 * Configure, then shows the replay button only while a challenge is running.
 */
using System;
using UnityEngine;
using com.pellano.slingo;

public class CharFollowDialogController : CharReplayBaseDialog
{
    void Start()
    {
        titleLabel.text = String.Format(Localization.Get("char_follow_dialog_title"));
        subTitleLabel.text = String.Format(Localization.Get("char_follow_dialog_subtitle"));
        actionButtonLabel.text = String.Format(Localization.Get("char_follow_dialog_button_label"));
        Configure();
        DetermineReplayButtonVisibility();
    }
}
