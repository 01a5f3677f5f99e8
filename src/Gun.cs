/*
 * Fires enemy projectiles from this object's position and rotation, either as one shot or as a
 * burst run by a coroutine, aimed at the player or along the gun's up axis. The Shoot overloads
 * differ only in the single-shot path: one sets the shot speed and one picks the sound. A burst
 * ignores those extras and always plays the same sound.
 */
using System.Collections;
using UnityEngine;

public class Gun : MonoBehaviour
{
    /// <summary>
    /// When true, shots head from the given enemy position toward the player's current position;
    /// otherwise they travel along transform.up.
    /// </summary>
    public bool targetPlayer;
    [HideInInspector]
    public bool burst;

    public GameObject shotPrefab;

    /// <summary>
    /// Bursts fire this many shots 0.2 s apart, so the default 3 spans 0.4 s from first to last
    /// shot; zero or less fires nothing.
    /// </summary>
    [HideInInspector]
    public int shotsInBurst = 3;
	
    private IEnumerator BurstShooter(Vector3 ePosition)
    {
        int shotsFired = 0;

        // Null when the gun isn't under an Enemy; in that case the burst always runs to the end.
        Enemy enemyType = GetComponentInParent<Enemy>();

        while (shotsFired < shotsInBurst)
        {
            Vector3 direction;
            if (targetPlayer)
            {
                // Recomputed for every shot, so each burst shot aims at where the player is now,
                // measured from the position passed in at the start rather than from the gun.
                direction = (Game.player.transform.position - ePosition).normalized;
            }
            else
            {
                direction = transform.up;
            }

            if (enemyType == null)
            {
                AudioManager.instance.PlaySound2D("blast1");
                GameObject shot = Instantiate(shotPrefab, transform.position, transform.rotation);
                shot.GetComponent<EnemyShotController>().direction = direction;
                shotsFired++;
                yield return new WaitForSeconds(0.2f);
            }
            else
            {
                // Checked before every shot, so if the owning enemy dies mid-burst the remaining
                // shots are cancelled.
                if (!enemyType.isDead)
                {
                    AudioManager.instance.PlaySound2D("blast1");
                    GameObject shot = Instantiate(shotPrefab, transform.position, transform.rotation);
                    shot.GetComponent<EnemyShotController>().direction = direction;
                    shotsFired++;
                    yield return new WaitForSeconds(0.2f);
                }
                else
                {
                    yield break;
                }
            }
        }
    }

    public void Shoot(Vector3 ePosition)
    {
        if (burst)
        {
            StartCoroutine(BurstShooter(ePosition));
        }
        else
        {
            Vector3 direction;
            if (targetPlayer)
            {
                // The direction is measured from ePosition while the shot spawns at the gun's own
                // position, so the two can differ by the gun's offset.
                direction = ((Game.player.transform.position - ePosition).normalized);
            }
            else
            {
                direction = transform.up;
            }

            AudioManager.instance.PlaySound2D("blast1");
            GameObject shot = Instantiate(shotPrefab, transform.position, transform.rotation);
            shot.GetComponent<EnemyShotController>().direction = direction;
        }
	}

    public void Shoot(Vector3 ePosition, float speed)
    {
        if (burst)
        {
            StartCoroutine(BurstShooter(ePosition));
        }
        else
        {
            Vector3 direction;
            if (targetPlayer)
            {
                direction = ((Game.player.transform.position - ePosition).normalized);
            }
            else
            {
                direction = transform.up;
            }

            AudioManager.instance.PlaySound2D("blast1");
            GameObject shot = Instantiate(shotPrefab, transform.position, transform.rotation);
            EnemyShotController controller = shot.GetComponent<EnemyShotController>();
            controller.direction = direction;
            // Set after Instantiate, so it replaces the prefab's speed for this shot only.
            controller.speed = speed;
        }
    }

    public void Shoot(Vector3 ePosition, string soundID)
    {
        if (burst)
        {
            StartCoroutine(BurstShooter(ePosition));
        }
        else
        {
            Vector3 direction;
            if (targetPlayer)
            {
                direction = ((Game.player.transform.position - ePosition).normalized);
            }
            else
            {
                direction = transform.up;
            }

            AudioManager.instance.PlaySound2D(soundID);
            GameObject shot = Instantiate(shotPrefab, transform.position, transform.rotation);
            shot.GetComponent<EnemyShotController>().direction = direction;
        }
    }
}
