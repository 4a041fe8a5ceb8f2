/*
 * An icon for the blocker breaker powerup that recomputes its state when a rocket destroys
 * blockers. It overrides the handling of PostDaubState: there, an inactive, usable powerup keeps
 * its current icon state, and otherwise the icon becomes IDLE with no instances left or DISABLED
 * with some. All other states fall back to the base handler.
 */
using com.pellano.slingo.events;
using com.pellano.slingo.states;

public class BlockerBreakerItem : PowerupIconGame
{
	public override void Initialize(Powerup powerup)
    {
        base.Initialize(powerup);
        EventDispatcher.AddListener(SlingoEventType.BLOCKER_DESTROYED_BY_ROCKET, OnBlockerDestroyedByRocket);
    }

    private void OnBlockerDestroyedByRocket(IEvent evt)
    {
		// Only recomputes once no blockers remain and the powerup is not running.
		if (!UIManager.instance.matrixController.HasActiveBlockers() && !powerup.isActive())
			DetermineIconState();
    }

    public void OnDestroy()
    {
        EventDispatcher.RemoveListener(SlingoEventType.BLOCKER_DESTROYED_BY_ROCKET, OnBlockerDestroyedByRocket);
    }

    protected override void OnSlingoStateChanged(IEvent evt)
    {
        string currentStateId = SlingoKingdom.instance.GameStateMachine.CurrentStateId;
        switch (currentStateId)
        {
            case "PostDaubState":
                {
                    if (!powerup.isActive())
                    {
                        if (!powerup.IsUseable())
                        {
                            if (powerup.InstanceCount == 0)
                                SetState(PowerupIconGameState.IDLE);
                            else
                                SetState(PowerupIconGameState.DISABLED);
                        }
                    }
					else
					{
						if (powerup.InstanceCount == 0)
							SetState(PowerupIconGameState.IDLE);
						else
							SetState(PowerupIconGameState.DISABLED);
					}
                } break;
            default: base.OnSlingoStateChanged(evt); break;
        }
    }
}
