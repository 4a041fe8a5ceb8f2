/*
 * Owns every powerup made through CreatePowerup, keeps the ones that have begun, and re-raises
 * their begin, end and cancel notifications as its own events. Begin and consume handlers are
 * attached at creation. End and cancel handlers are attached only from a begin until the matching
 * end or cancel, so only active powerups report those. Counts arrive asynchronously:
 * UpdateInstanceCountsFromInventory fires a request, and the INVENTORY_UPDATED_LOCAL reply
 * overwrites each powerup's count. Destroy leaves both lists null, so no other method may run
 * after it.
 */
using System.Collections.Generic;
using com.pellano.slingo.data.powerups;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.events;

public class PowerupManager {
    // Fields *****************************************************************

    private List<Powerup> powerups;

    /// <summary>
    /// Powerups in begin order, added by OnPowerupBegin and removed by OnPowerupEnd or
    /// OnPowerupCancel.
    /// </summary>
    private List<Powerup> activePowerups;

    // Constructors ***********************************************************

    public PowerupManager() {
        this.powerups = new List<Powerup>();
        this.activePowerups = new List<Powerup>();
        EventDispatcher.AddListener(SlingoEventType.INVENTORY_UPDATED_LOCAL, OnInventoryUpdatedLocal);
    }

    // Events *****************************************************************

    public delegate void PowerupDelegate(Powerup powerup);

    public event PowerupDelegate BeginEvent;
    public event PowerupDelegate EndEvent;
    public event PowerupDelegate CancelEvent;

    // Methods ****************************************************************

    public void UpdateInstanceCountsFromInventory() {
        EventDispatcher.TriggerEvent((new RequestInventoryLocalEvent()));
    }

    public Powerup CreatePowerup(PowerupType powerupType) {
        Powerup powerup = PowerupFactory.CreatePowerup(powerupType);
        powerups.Add(powerup);

        // TypeId is looked up in the game config by type after the powerup is registered.
        powerup.TypeId = DataManager.Instance.GetSlingoConfig().GetPowerupTypeId(powerupType);

        powerup.BeginEvent += OnPowerupBegin;
        powerup.InstanceConsumedEvent += OnPowerupConsumeInstance;
        return powerup;
    }

    public void Destroy() {
        EventDispatcher.RemoveListener(SlingoEventType.INVENTORY_UPDATED_LOCAL, OnInventoryUpdatedLocal);
        activePowerups.Clear();
        activePowerups = null;
        foreach (Powerup powerup in this.powerups) {
            powerup.BeginEvent -= OnPowerupBegin;
            powerup.CancelEvent -= OnPowerupCancel;
            powerup.EndEvent -= OnPowerupEnd;
            powerup.InstanceConsumedEvent -= OnPowerupConsumeInstance;
            powerup.Destroy();
        }
        this.powerups.Clear();
        this.powerups = null;
    }

    /// <summary>
    /// An empty list gives false; the search stops at the first type that has an active powerup.
    /// </summary>
    public bool AreAnyPowerupTypesActive(List<PowerupType> powerupTypes) {
        bool anyIsActive = false;
        foreach (PowerupType powerupType in powerupTypes) {
            if (GetActivePowerup(powerupType) != null) {
                anyIsActive = true;
                break;
            }
        }
        return anyIsActive;
    }

    private void AddActivePowerupListeners(Powerup powerup) {
        powerup.EndEvent += OnPowerupEnd;
        powerup.CancelEvent += OnPowerupCancel;
    }

    private void RemoveActivePowerupListeners(Powerup powerup) {
        powerup.EndEvent -= OnPowerupEnd;
        powerup.CancelEvent -= OnPowerupCancel;
    }

    private void OnPowerupBegin(Powerup powerup) {
        activePowerups.Add(powerup);
        AddActivePowerupListeners(powerup);

        if (BeginEvent != null) {
            BeginEvent(powerup);
        }
    }

    private void OnPowerupCancel(Powerup powerup) {
        // Listeners come off first so a later end or cancel from this now-inactive powerup no
        // longer reaches the manager; Remove drops only the first matching entry.
        RemoveActivePowerupListeners(powerup);
        activePowerups.Remove(powerup);

        if (CancelEvent != null) {
            CancelEvent(powerup);
        }
    }

    private void OnPowerupEnd(Powerup powerup) {
        RemoveActivePowerupListeners(powerup);
        activePowerups.Remove(powerup);

        if (EndEvent != null) {
            EndEvent(powerup);
        }
    }

    private void OnPowerupConsumeInstance(Powerup powerup) {
        EventDispatcher.TriggerEvent(new PowerupInstanceConsumedEvent(powerup));
    }

    /// <summary>
    /// Ends the first active super joker or blocker breaker in begin order and returns it; with
    /// neither active it returns null and ends nothing.
    /// </summary>
    public Powerup UsePowerupByCell(Cell cell) {
        Powerup powerupToUse = null;

        foreach (Powerup powerup in activePowerups) {
            if (powerup.Type == PowerupType.PUP_SUPER_JOKER || powerup.Type == PowerupType.PUP_BLOCKER_BREAKER) {
                powerupToUse = powerup;
                break;
            }
        }

        // End runs after the loop because an EndEvent it raises would remove the powerup from
        // activePowerups, which must not change while being enumerated.
        if (powerupToUse != null)
            powerupToUse.End();

        return powerupToUse;
    }

    private void DumpActivePowerups() {
        foreach (Powerup powerup in activePowerups) {
        }
    }

    public bool IsActivePowerup(PowerupType powerupType) {
        return GetActivePowerup(powerupType) != null;
    }

    public Powerup GetActivePowerup(PowerupType powerupType) {
        Powerup activePowerup = null;
        foreach (Powerup powerup in activePowerups) {
            if (powerup.Type == powerupType) {
                activePowerup = powerup;
                break;
            }
        }
        return activePowerup;
    }

    /// <summary>
    /// First powerup in creation order that begins pre-game, is inactive and was never consumed;
    /// null if none qualifies.
    /// </summary>
    public Powerup GetPreGamePowerupToActivate() {
        Powerup pgPowerup = null;
        foreach (Powerup powerup in powerups) {
            if (powerup.IsPreGameBegin() && !powerup.isActive() && powerup.TimesConsumed == 0) {
                pgPowerup = powerup;
                break;
            }
        }
        return pgPowerup;
    }

    private void OnInventoryUpdatedLocal(IEvent evt) {
        var ev = (InventoryUpdatedLocalEvent)evt;
        foreach (Powerup p in powerups) {
            int stock = 0;
            // Types missing from the stock map get 0: a map holding only PUP_SUPER_JOKER: 2 sets
            // the super joker to 2 and every other powerup to 0.
            if (ev.PowerupStock.ContainsKey(p.Type)) {
                stock = ev.PowerupStock[p.Type];
            }
            p.InstanceCount = stock;
        }
    }
}
