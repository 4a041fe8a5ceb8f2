/*
 * Game-screen super joker icon that loads an overlay prefab from Resources on start and parents it
 * to the icon at the icon's position with unit scale. The overlay is hidden when the powerup ends
 * or is cancelled, before the base handling runs.
 */
using UnityEngine;

public class SuperJokerItem : PowerupIconGame {
    private const string activeIconPrefabPath = "Prefabs/Powerups/SuperJokerPowerup";
    private GameObject superJokerItem;

    protected override void OnStart() {
        superJokerItem = (GameObject)Instantiate(Resources.Load(activeIconPrefabPath));
        superJokerItem.transform.parent = transform;
        superJokerItem.transform.position = transform.position;
        superJokerItem.transform.localScale = Vector3.one;
        base.OnStart();
    }

    public override void OnPowerupBegin(Powerup powerup) {
        base.OnPowerupBegin(powerup);
        this.UpdateView();
    }

    public override void OnPowerupEnd(Powerup powerup) {
        superJokerItem.SetActive(false);
        base.OnPowerupEnd(powerup);
    }

    public override void OnPowerupCancel(Powerup powerup) {
        superJokerItem.SetActive(false);
        base.OnPowerupCancel(powerup);
    }
}
