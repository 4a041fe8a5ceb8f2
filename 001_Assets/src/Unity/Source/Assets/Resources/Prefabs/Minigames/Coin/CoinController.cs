/*
 * Spins a coin about its vertical axis every frame, and Toss brakes that spin until the coin comes
 * to rest on the requested face.
 */
using System.Collections;
using UnityEngine;

//Wrote for playing Coin Spin

public class CoinController : MonoBehaviour {

    private float currentDegreesPerSecond;
    public float initialDegreesPerSecond = 2000f;
    public float decayDegreesPerSecond = 500f;
    public float minDegreesPerSecond = 30f;
    public float maxTargetSpeed = 50f;

    private void Start()
    {
        currentDegreesPerSecond = initialDegreesPerSecond;
    }

    private void Update()
    {
        // Update does all the turning; Toss only changes this speed and finally sets the rotation.
        float degreesToRotate = currentDegreesPerSecond * Time.deltaTime;
        transform.Rotate(Vector3.up, degreesToRotate);
    }

    // Toss up the coin
    public IEnumerator Toss(bool isWin)
    {
        // A win stops at 180 degrees and a loss at 0. For a loss, angles above 180 are shifted
        // down by 360, so 350 becomes -10 and the target lies inside the range.
        float targetAngle = (isWin) ? 180f : 0f;
        float prevRotationDelta = 0f;

        AudioManager.instance.Play("GSKCoinSpinDecel");

        bool isSpinning = true;

        while (isSpinning) {

            float currAngle = transform.localRotation.eulerAngles.y;
            if (!isWin && currAngle > 180f)
                currAngle -= 360f;
            float rotationDelta = (targetAngle - currAngle) / 180f;

            // The delta is positive before the target and negative past it. For a loss, -10
            // degrees gives (0 - (-10)) / 180 ≈ 0.06 and 10 degrees gives -0.06. Unity's
            // Mathf.Sign returns 1 for zero, so a crossing needs a non-negative previous delta and
            // a negative current one.
            bool hasCrossedTarget = (Mathf.Sign(prevRotationDelta) >= 0f) && (Mathf.Sign(rotationDelta) <= 0f);
            bool isSlowEnough = (currentDegreesPerSecond <= maxTargetSpeed);
            if (hasCrossedTarget && isSlowEnough)
            {
                isSpinning = false;
                transform.rotation = Quaternion.Euler(0f, targetAngle, 0f);
                currentDegreesPerSecond = 0;
            }
            else {
                // Speed falls by decayDegreesPerSecond each second but never below
                // minDegreesPerSecond. With the defaults it drops from 2000 to 50 in 3.9 seconds,
                // after which the next pass over the target stops the coin. The loop can only end
                // if minDegreesPerSecond is at most maxTargetSpeed.
                currentDegreesPerSecond -= decayDegreesPerSecond * Time.deltaTime;
                currentDegreesPerSecond = Mathf.Clamp(currentDegreesPerSecond, minDegreesPerSecond, currentDegreesPerSecond);
                prevRotationDelta = rotationDelta;
                yield return null;
            }
        }
    }
}
