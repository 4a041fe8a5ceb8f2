/*
 * Shows a countdown icon on map scenes while a challenge is running or its results are being
 * tallied, and hides the icon otherwise. Start registers event listeners only on a map scene, and
 * OnDestroy removes the same six. UpdateIcon reads the challenge manager's state to pick one of
 * three display states. Tick events then update the hours, minutes and seconds labels and switch a
 * particle emission on briefly every ten ticks. Clicking opens the tally dialog while results are
 * tallied, or the start dialog for the last queried challenge otherwise.
 */
using com.pellano.challenge;
using com.pellano.slingo.events;

public class ChallengeMapIcon : UnityEngine.MonoBehaviour {
    public UILabel hoursLabel;
    public UILabel minutesLabel;
    public UILabel secondsLabel;
    public UnityEngine.ParticleSystem ParticleBurst;
    public UnityEngine.ParticleSystem BigParticleBurst;
    public UnityEngine.Animator CharAnimator;
    public UnityEngine.GameObject LeaderImage;
    public UnityEngine.GameObject CharTallyState;

    /// <summary>
    /// Counts tick events since Start or the last availability change, and drives the ten-tick
    /// particle cycle.
    /// </summary>
    private int secondsPassed;
    public int timeRemainingInSeconds = 1000;
    /// <summary>
    /// Stays -1 until UpdateIcon sees a queried challenge, and keeps its last value when a later
    /// query returns null.
    /// </summary>
    private int currentChallengeId = -1;

    public ChallengeMapIcon()
    {
    }

    private void Start()
    {
        // Off a map scene the icon hides itself and no event listeners are added.
        if (DataManager.Instance != null && DataManager.Instance.IsCurrentSceneAMap())
        {
            AddEventListeners();
            UpdateIcon();
        }
        else
        {
            Hide();
        }

        secondsPassed = 0;
        // Emission starts off, and the tick handler turns it on for one tick in each cycle.
        SetParticlesEnabled(false);
    }

    private void UpdateIcon()
    {
        var dataManager = DataManager.Instance;
        var challengeManager = dataManager.ChallengeManager;
        var lastQueriedChallenge = challengeManager.GetLastQueriedChallenge();
        
        if (lastQueriedChallenge != null)
        {
            currentChallengeId = lastQueriedChallenge.Id;
        }

        // A running challenge shows ACTIVE with its remaining time. With no running challenge,
        // TALLY is shown with the tally time only if tallying is under way and the player's last
        // played challenge matches currentChallengeId; anything else hides the icon.
        if (!challengeManager.IsChallengeRunning)
        {
            if (challengeManager.IsTallyingResults && challengeManager.GetLastChallengeIdPlayed(dataManager.GetCurrentPlayer()) == currentChallengeId)
            {
                SetIconState(State.TALLY);
                UpdateCountdownTimer(challengeManager.GetRemainingTallyTimeSecs());
            }
            else 
            {
                Hide();
            }
        }
        else
        {
            SetIconState(State.ACTIVE);
            var timeLeft = GetRunningChallengeRemainingTimeSecs();
            UpdateCountdownTimer(timeLeft);
        }
    }

	private long GetRunningChallengeRemainingTimeSecs()
	{
		// Returns 0 when there is no DataManager, which the labels display as 00:00:00.
		long remainingSecs = 0;
        var dataManager = DataManager.Instance;
        if (dataManager == null)
        {
            return remainingSecs;
        }
        remainingSecs = dataManager.ChallengeManager.GetRunningChallengeRemainingTimeSecs();
		
		return remainingSecs;
	}

    private void Hide()
    {
        SetIconState(State.INACTIVE);
    }

    private void SetIconState(State state)
    {
        switch (state)
        {
            case State.INACTIVE:
                CharTallyState.SetActive(false);
                // Deactivates the icon's own GameObject; the ACTIVE and TALLY cases set it active
                // again.
                gameObject.SetActive(false);
                break;

            case State.ACTIVE:
                CharTallyState.SetActive(false);
                gameObject.SetActive(true);
	            // The leader image replaces the character animation when the current player leads;
	            // with no DataManager the animation is shown.
	            var isPlayerLeading = false;
	            var dataManager = DataManager.Instance;
	            if (dataManager != null)
	            {
	            	isPlayerLeading = dataManager.ChallengeManager.IsCurrentPlayerLeading();
	            }
                LeaderImage.gameObject.SetActive(isPlayerLeading);
                CharAnimator.gameObject.SetActive(!isPlayerLeading);
                break;

            case State.TALLY:
                // The tally character is shown alone, with the leader image and the animation both
                // hidden.
                gameObject.SetActive(true);
                CharTallyState.SetActive(true);
                LeaderImage.gameObject.SetActive(false);
                CharAnimator.gameObject.SetActive(false);
                break;
        }
    }

    public void OnIconClick()
    {
        AudioManager.instance.Play("GSKGenericClick");

        var challenge = GetLastQueriedChallenge();
        // With no queried challenge, a click only plays the sound.
        if (challenge == null)
        {
            return;
        }

        // Reached only when a challenge came back, which requires DataManager.Instance to be
        // non-null. Tallying is checked first, so the tally dialog wins even though a challenge
        // exists.
        if (DataManager.Instance.ChallengeManager.IsTallyingResults)
        {
            OpenCharTallyDialog();
        }        
        else 
        {
            OpenCharStartDialog(challenge);
        }
    }

    private void OpenCharStartDialog(Challenge challenge)
    {
        var dialog = PopupManager.Instance.RequestPushDialog(DialogType.CHAR_START);
        var dialogController = dialog.GetComponent<CharStartDialogController>();
        // The start dialog needs the challenge it describes.
        dialogController.SetChallenge(challenge);
        AudioManager.instance.Play("GSKGenericClick");
    }

    private void OpenCharTallyDialog()
    {
        var dialog = PopupManager.Instance.RequestPushDialog(DialogType.CHAR_TALLY);
        var dialogController = dialog.GetComponent<CharTallyDialogController>();
        AudioManager.instance.Play("GSKGenericClick");
    }

    private void OnDestroy()
    {
        RemoveEventListeners();
        if (ParticleBurst != null)
        {
            ParticleBurst.gameObject.SetActive(false);
        }
    }

    protected void AddEventListeners() 
    {
    	// Both tick event types share one handler, which tells them apart by event type.
    	EventDispatcher.AddListener(SlingoEventType.CHARS_CHALLENGE_TICK, OnCharsChallengeTick);
    	EventDispatcher.AddListener(SlingoEventType.CHARS_CHALLENGE_TALLY_TICK, OnCharsChallengeTick);
    	EventDispatcher.AddListener(SlingoEventType.CHARS_CHALLENGE_AVAILABILITY, OnChallengeAvailabilityChanged);
    	EventDispatcher.AddListener(SlingoEventType.CHARS_CHALLENGE_LEADERBOARDS_CHANGED, OnChallengeLeaderboardsChanged);
    	EventDispatcher.AddListener(SlingoEventType.CHARS_CHALLENGE_TALLY_START, OnChallengeTallyStart);
    	EventDispatcher.AddListener(SlingoEventType.CHARS_CHALLENGE_TALLYING_DONE, OnChallengeTallyDone);
    }

    protected void RemoveEventListeners()
    {
    	EventDispatcher.RemoveListener(SlingoEventType.CHARS_CHALLENGE_TALLYING_DONE, OnChallengeTallyDone);
    	EventDispatcher.RemoveListener(SlingoEventType.CHARS_CHALLENGE_TALLY_START, OnChallengeTallyStart);
    	EventDispatcher.RemoveListener(SlingoEventType.CHARS_CHALLENGE_TALLY_TICK, OnCharsChallengeTick);
    	EventDispatcher.RemoveListener(SlingoEventType.CHARS_CHALLENGE_TICK, OnCharsChallengeTick);
    	EventDispatcher.RemoveListener(SlingoEventType.CHARS_CHALLENGE_AVAILABILITY, OnChallengeAvailabilityChanged);
    	EventDispatcher.RemoveListener(SlingoEventType.CHARS_CHALLENGE_LEADERBOARDS_CHANGED, OnChallengeLeaderboardsChanged);
    }

    private void OnChallengeTallyStart(IEvent e)
    {
    	UpdateIcon();

    	// Play is called only when the system is not playing; Emit then adds 100 particles at
    	// once.
    	if (!BigParticleBurst.isPlaying)
    	{
    		BigParticleBurst.Play();    		
    	}

    	BigParticleBurst.Emit(100);
    }

    private void OnChallengeTallyDone(IEvent e)
    {
    	UpdateIcon();

    	// Runs after the icon has refreshed to its post-tally state.
    	MapManager.instance.ShowChallengeCompletionDialogIfNeeded();
    }

    private void OnChallengeAvailabilityChanged(IEvent e)
    {
    	// Restarts the particle cycle, so the next tick makes secondsPassed 1 and turns emission
    	// on.
    	secondsPassed = 0;
    	
    	UpdateIcon();
    }    

    private void OnChallengeLeaderboardsChanged(IEvent e)
    {
        var challengeLeaderboardChangedEvent = e as CharsChallengeLeaderboardsChangedEvent;
        UpdateIcon();
    }

	private Challenge GetLastQueriedChallenge()
	{
		Challenge challenge = null;
        var dataManager = DataManager.Instance;
        if (dataManager == null)
        {
            return challenge;
        }
        challenge = dataManager.ChallengeManager.GetLastQueriedChallenge();
		
		return challenge;
	}

    private void SetParticlesEnabled(bool enabled)
    {
        // A ParticleSystem module is a handle onto the system, so setting enabled on the local
        // copy takes effect without assigning it back.
        var emission = ParticleBurst.emission;
        emission.enabled = enabled;
    }

    private void OnCharsChallengeTick(IEvent e)
    {
        secondsPassed++;

        long secondsRemaining = 0;
        // Any other event type leaves secondsRemaining at 0, so the labels show 00:00:00.
        if (e is CharsChallengeTickEvent)
        {
            secondsRemaining = (e as CharsChallengeTickEvent).secondsRemaining;
        }
        else if (e is CharsChallengeTallyTickEvent)
        {
            secondsRemaining = (e as CharsChallengeTallyTickEvent).secondsRemaining;
        }

        UpdateCountdownTimer(secondsRemaining);

        var particlesTimer = 10;

        // With a period of 10, emission turns on at ticks 1, 11, 21 and off at ticks 2, 12, 22, so
        // particles emit for about one tick in ten.
        if (secondsPassed % particlesTimer == 1)
        {
            SetParticlesEnabled(true);
        }
        else if (secondsPassed % particlesTimer == 2)
        {
            SetParticlesEnabled(false);
        }
    }

    private void UpdateCountdownTimer(long secondsRemaining) 
    {
        // Splits total seconds into hours, minutes and seconds. For example, 3725 gives 1 hour
        // with 125 left over, then 2 minutes with 5 left over, shown as 01, 02, 05. Hours are not
        // capped, so 100 hours shows as 100.
        var time = secondsRemaining;
        var hours = time / 3600;
        time -= hours * 3600;
        var minutes = time/ 60;
        time -= minutes* 60;
        
        var hoursString = hours.ToString();
        // Values below 10 get a leading zero to keep the labels two digits wide.
        if (hours < 10)
        {
            hoursString = "0" + hours.ToString();
        }
        hoursLabel.text = hoursString;

        var minutesString = minutes.ToString();
        if (minutes < 10)
        {
            minutesString = "0" + minutes.ToString();
        }
        minutesLabel.text = minutesString;

        var secondsString = time.ToString();
        if (time < 10)
        {
            secondsString = "0" + time.ToString();
        }
        secondsLabel.text = secondsString;

    }

    private void PlayParticleBurst()
    {
    }

    /// <summary>
    /// Display states chosen by SetIconState.
    /// </summary>
    private enum State
    {
        INACTIVE = 0,
        ACTIVE = 1,
        TALLY = 2,
    }
}
