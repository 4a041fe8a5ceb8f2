/*
 * Plays a ball's end-of-game explosion and its landing sound. Explode hides the ball and sheen
 * sprites, starts the explosion sprite animation, animator and sound, then yields until
 * WaitAnimatorFinish completes for the Explode state before broadcasting BallExplodedEvent.
 * Separately, the first 2D collision plays a hopper landing sound.
 */
using UnityEngine;
using System.Collections;
using com.pellano.slingo.events;

public class BallController : MonoBehaviour
{

    public Animator explosion;
    public UILabel explosionLabel;
    public UISprite BallSprite;
    public UISprite BallSheenSprite;
    public UISpriteAnimation spriteExplosion;

    /// <summary>
    /// Latches true on the first collision and is never reset here, so the landing sound plays at
    /// most once per ball.
    /// </summary>
    private bool HasCollided = false;

    public IEnumerator Explode()
    {
        BallSprite.gameObject.SetActive(false);
        BallSheenSprite.gameObject.SetActive(false);

        NGUITools.SetActiveChildren(explosion.gameObject, true);
        spriteExplosion.Play();
        explosion.enabled = true;
        AudioManager.instance.Play("GSKEndgameBallExplo");

        // Wait for the explosion to end
        yield return StartCoroutine(explosion.WaitAnimatorFinish("Base Layer.Explode"));

		// Raised only after the wait coroutine returns, so listeners run after the explosion
		// animation.
		EventDispatcher.TriggerEvent(new BallExplodedEvent(this));
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (!HasCollided)
        {
            HasCollided = true;
            AudioManager.instance.Play("GSKBallLandsInHopper");
        }
    }
}
