/*
 * A falling power-up pickup: SetVelocity gives it a launch velocity in pixels per frame, and
 * Update applies gravity with a capped fall speed and removes it once it drops below y -2.5.
 * Player calls DestroyPowerUp(true) on contact, which plays a shrink-and-fade collect animation
 * that pulls it toward Game.player before it is destroyed.
 */
using UnityEngine;
using System.Collections;

public class PowerUp : MonoBehaviour
{
    public float fallSpeed = 0.1f;

    private SpriteRenderer p_SpriteRenderer;
    private Vector3 halfSize;
    private float p_PixelsPerUnit;
    private Vector3 velocity = Vector3.zero;

    /// <summary>
    /// Set by DestroyPowerUp(true) so Player ignores the pickup during its collect animation.
    /// </summary>
    public bool isCollected
    {
        get;
        private set;
    }

    private void Awake()
    {
        p_SpriteRenderer = GetComponent<SpriteRenderer>();
        halfSize = p_SpriteRenderer.bounds.extents;
        p_PixelsPerUnit = p_SpriteRenderer.sprite.pixelsPerUnit;
        isCollected = false;
    }

    /// <summary>
    /// Converts from pixels to world units, so it must run after Awake has read pixelsPerUnit.
    /// </summary>
    public void SetVelocity(Vector3 v)
    {
        velocity = v / p_PixelsPerUnit;
    }

    private void Update()
    {
        // Velocity is per frame and scaled by timeScale, so the pickup freezes while paused. Each
        // frame fallSpeed/ppu is taken off the y velocity, and the fall is capped at 8 pixels per
        // frame.
        transform.position = transform.position + velocity * Time.timeScale;
        velocity.y -= fallSpeed / p_PixelsPerUnit * Time.timeScale;
        if (velocity.y < -8 / p_PixelsPerUnit)
        {
            velocity.y = -8 / p_PixelsPerUnit;
        }

        // destroy
        if ((transform.position.y + halfSize.y) < -2.5f)
        {
            DestroyPowerUp(false);
        }
    }

    public void DestroyPowerUp(bool collected)
    {
        if (collected)
        {
            isCollected = true;
            velocity = Vector3.zero;
            StartCoroutine(CollectPowerUp());
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// percent grows by 4 * deltaTime each frame, so the animation lasts about a quarter second as
    /// scale goes from 4 to 0 and colour from white to clear. forceDeltaTime is taken once at the
    /// start, and each frame a pull of that size toward the player is added to the velocity Update
    /// keeps applying.
    /// </summary>
    private IEnumerator CollectPowerUp()
    {
        float speed = 4f;
        float percent = 0;
        float forceDeltaTime = 1f * Time.deltaTime;
        while (percent <= 1f)
        {
            percent += Time.deltaTime * speed;

            Vector3 newScale = Vector3.Lerp(new Vector3(4f, 4f, 4f), Vector3.zero, percent);
            transform.localScale = newScale;

            Color newColor = Color.Lerp(Color.white, Color.clear, percent);
            p_SpriteRenderer.color = newColor;

            Vector3 directionToTarget = Vector3.Normalize(Game.player.transform.position - transform.position);
            Vector3 seekForce = directionToTarget * forceDeltaTime;
            velocity += seekForce;

            yield return null;
        }

        Destroy(gameObject);
    }
}
