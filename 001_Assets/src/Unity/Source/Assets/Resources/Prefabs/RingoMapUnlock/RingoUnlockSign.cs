/*
 * Shows a sign with the player's ringo count over the count required, such as "3/5"; Initialize
 * also resets its rotation.
 */
using UnityEngine;

public class RingoUnlockSign : MonoBehaviour {

    public UILabel RingoLabel;

    private void Awake() {
        gameObject.SetActive(true);
    }

    public void Initialize(int playerRingos, int requiredRingos) {
        transform.rotation = Quaternion.identity;
        gameObject.SetActive(true);
        RingoLabel.text = string.Format("{0}/{1}", playerRingos, requiredRingos);
    }
}
