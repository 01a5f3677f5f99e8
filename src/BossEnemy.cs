/*
 * Escort ship that flies a spline once at constant speed, fires all of its guns at random
 * intervals while on screen, and is destroyed on reaching the spline's end. It is tied to the Boss
 * that spawned it and explodes as soon as that boss's isDead becomes true. Player shots deal one
 * damage each; at zero health it runs the same swell-and-explode sequence as the boss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class BossEnemy : MonoBehaviour
{
    [HideInInspector]
    public int health = 1;
    [HideInInspector]
    public float moveSpeed = 5f;
    [HideInInspector]
    public float travelTime { get; private set; }

    public ParticleSystem explosionPrefab;

    public Gun[] guns;
    private float shotTimer;

    private SpriteRenderer e_SpriteRenderer;
    private float e_PixelsPerUnit;
    private Color baseColor;
    private CatmullRomSpline flightPath;
    private bool isDead;
    private Boss boss;

    void Start()
    {
        if (e_SpriteRenderer == null)
        {
            e_SpriteRenderer = GetComponent<SpriteRenderer>();
            e_PixelsPerUnit = e_SpriteRenderer.sprite.pixelsPerUnit;
            baseColor = e_SpriteRenderer.color;
        }
    }

    /// <summary>
    /// Caches the renderer here as well as in Start; whichever runs first fills the fields and the
    /// other skips.
    /// </summary>
    public void Initalize(CatmullRomSpline path, float speed, int hits, Boss b)
    {
        travelTime = 0f;
        flightPath = path;
        transform.position = flightPath.PositionAt(travelTime);
        moveSpeed = speed;
        health = hits;
        boss = b;

        isDead = false;
        // The first shot comes after a random 0.5 to 2.5 seconds.
        shotTimer = 0.5f + UnityEngine.Random.value * 2f;

        if(e_SpriteRenderer == null)
        {
            e_SpriteRenderer = GetComponent<SpriteRenderer>();
            e_PixelsPerUnit = e_SpriteRenderer.sprite.pixelsPerUnit;
            baseColor = e_SpriteRenderer.color;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A ship whose kill sequence is running neither moves nor fires.
        if (isDead)
        {
            return;
        }
        // Escort ships explode along with their boss.
        if(boss.isDead)
        {
            isDead = true;
            StartCoroutine(KillSequence());
            return;
        }
        // Constant-speed step like the boss's FollowPath, but clamped at 1 instead of wrapping; on
        // the frame after reaching the end the ship is destroyed without exploding.
        if (travelTime < 1f)
        {
            Vector3 derivative = flightPath.DerivativeAt(travelTime);
            travelTime += Time.deltaTime * (moveSpeed / e_PixelsPerUnit) / derivative.magnitude;
            if (travelTime >= 1f)
            {
                travelTime = 1f;
            }
            transform.position = flightPath.PositionAt(travelTime);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        shotTimer -= Time.deltaTime;
        // Outside the band of x between -1.8 and 1.8 the timer stays negative, so the ship fires
        // on its first frame back inside.
        if(shotTimer < 0f)
        {
            if(transform.position.x < 1.8f && transform.position.x > -1.8f)
            {
                //shoot
                foreach(Gun gun in guns)
                {
                    gun.Shoot(transform.position);
                }
                shotTimer = 0.5f + UnityEngine.Random.value * 2f;
            }
            
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        ShotController hit = other.GetComponent<ShotController>();
        if (hit != null)
        {
            if (isDead == false)
            {
                Hit(1);
                hit.DestroyShot();
            }
        }
    }

    /// <summary>
    /// Escort hits give no score, unlike boss hits.
    /// </summary>
    private void Hit(int damage)
    {
        AudioManager.instance.PlaySound2D("hit");
        health -= damage;

        StartCoroutine(Flash(0.1f));
        if (health <= 0)
        {
            isDead = true;
            StartCoroutine(KillSequence());
        }
    }

    /// <summary>
    /// isDead is set before this starts, so Update and the trigger ignore the ship while it swells;
    /// it then explodes and is destroyed.
    /// </summary>
    private IEnumerator KillSequence()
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

    private IEnumerator Flash(float speed)
    {
        float flashSpeed = 1 / speed;
        float percent = 0;
        while (percent <= 1)
        {
            percent += Time.deltaTime * flashSpeed;
            Color newColor = Color.Lerp(Color.white, baseColor, percent);
            e_SpriteRenderer.color = newColor;
            yield return null;
        }
        e_SpriteRenderer.color = baseColor;
    }
}
