/*
 * An enemy that glides from a start point to an end point over one second, then fires its gun at
 * random intervals until five player shots destroy it. Initalize must be called to set the path
 * and subscribe the death listener. On the killing hit OnDeath fires at once, and a short swell
 * coroutine then spawns the explosion and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class Satellite : MonoBehaviour
{
    public event System.Action<Satellite> OnDeath;

    private float travelTime = 0f;
    private Vector3 startPoint = Vector3.zero;
    private Vector3 endPoint = Vector3.zero;
    private int hits = 5;

    public ParticleSystem explosionPrefab;
    public Gun gun;
    private float shotTimer = 0f;

    public void Initalize(Vector3 start, Vector3 end, System.Action<Satellite> onDeath)
    {
        startPoint = start;
        endPoint = end;
        OnDeath += onDeath;
    }

    private void Update()
    {
        // travelTime serves directly as the lerp fraction, so the trip takes one second, and the
        // last step snaps exactly to endPoint.
        if (travelTime < 1f)
        {
            travelTime += Time.deltaTime;
            if (travelTime >= 1f)
            {
                transform.position = endPoint;
            }
            else
            {
                transform.position = Vector3.Lerp(startPoint, endPoint, travelTime);
            }
        }
        else
        {
            shotTimer -= Time.deltaTime;
            if (shotTimer < 0f)
            {              
                gun.Shoot(transform.position);                
                // The next shot comes after 0.5 to 2 s; shotTimer starts at 0, so the first shot
                // comes on the first frame after arrival.
                shotTimer = 0.5f + Random.value * 1.5f;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // The player shot is destroyed even when Hit ignores it during the death swell.
        if (other.tag == "Player Shot")
        {
            Hit(1);
            other.GetComponent<ShotController>().DestroyShot();
        }
    }

    private void Hit(int damage)
    {
        // A hit during the death swell does nothing more.
        if (hits <= 0)
        {
            return;
        }
        AudioManager.instance.PlaySound2D("hit");

        hits -= damage;
        if (hits <= 0)
        {
            Kill();
        }
    }

    /// <summary>
    /// OnDeath fires at the killing hit, before the swell, while the object still exists for about
    /// five more frames.
    /// </summary>
    private void Kill()
    {
        if (OnDeath != null)
        {
            OnDeath(this);
        }
        StartCoroutine(KillSequence());
    }

    /// <summary>
    /// Same swell as the player's death, then sound, explosion and removal.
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
}
