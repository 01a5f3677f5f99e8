/*
 * Shared damage and death handling for prefab bosses: a hit scores 5 points, flashes the sprite
 * from red back to its starting colour, and calls Kill when hit points run out. Kill raises
 * OnDeath, stops the current sound and runs a short swell before exploding and destroying the
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

[RequireComponent(typeof(SpriteRenderer))]
public class BossController : MonoBehaviour
{
    public ParticleSystem explosionPrefab;
    protected SpriteRenderer b_SpriteRenderer;
    /// <summary>
    /// Captured from the renderer at Awake; Flash always returns to it.
    /// </summary>
    protected Color baseColor;

    public int hits { get; protected set; }
    public event Action OnDeath;

    private void Awake()
    {
        if (b_SpriteRenderer == null)
        {
            b_SpriteRenderer = GetComponent<SpriteRenderer>();
            baseColor = b_SpriteRenderer.color;
        }
    }

    protected void Hit(int damage)
    {
        // A hit during the death swell does nothing more.
        if (hits <= 0)
        {
            return;
        }
        AudioManager.instance.PlaySound2D("hit");
        hits -= damage;

        Game.IncScore(5);

        StartCoroutine(Flash(0.1f));
        if (hits <= 0)
        {
            Kill();
        }
    }

    protected void Kill()
    {
        if (OnDeath != null)
        {
            OnDeath.Invoke();
        }

        AudioManager.instance.StopSound2D();

        StartCoroutine(KillSequence());
    }

    /// <summary>
    /// Grows by 0.05 per frame, scaled by timeScale, taking five frames to reach 1.25 at normal
    /// speed, then explodes and destroys the object.
    /// </summary>
    protected IEnumerator KillSequence()
    {
        float scale = 1f;
        Vector3 baseScale = transform.localScale;
        while (scale < 1.25f)
        {
            scale += 0.05f * Time.timeScale;
            transform.localScale = baseScale * scale;
            yield return null;
        }
        AudioManager.instance.PlaySound2D("explode1");
        Instantiate(explosionPrefab, transform.position, transform.rotation);
        Destroy(gameObject);
    }

    /// <summary>
    /// With speed 0.1 the red fades out over about 0.1 seconds, and the last line restores the
    /// exact base colour.
    /// </summary>
    protected IEnumerator Flash(float speed)
    {
        float flashSpeed = 1 / speed;
        float percent = 0;
        while (percent <= 1)
        {
            percent += Time.deltaTime * flashSpeed;
            Color newColor = Color.Lerp(Color.red, baseColor, percent);
            b_SpriteRenderer.color = newColor;
            yield return null;
        }
        b_SpriteRenderer.color = baseColor;
    }
}
