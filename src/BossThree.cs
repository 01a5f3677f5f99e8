/*
 * Runs a shielded boss fight as chained coroutines. Start places the boss and launches IntroPhase
 * and GunController side by side. The intro hands off to ShieldPhase, which waits for both
 * satellites to die, drops the shield and picks a movement phase by remaining hits.
 * FirstMovementPhase ends at 20 hits by respawning satellites, raising the shield and returning to
 * ShieldPhase, which then moves on to SecondMovementPhase. The satellites list is shared:
 * SatelliteDied removes entries, ShieldPhase waits on it, and Update draws sparks for those that
 * remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class BossThree : BossController
{
    private CircleCollider2D b_Collider;

    public Gun[] gunShots;
    public EnergyShield energyShield;

    public Satellite satellitePrefab;

    public ElectricLine electricPrefab;
    /// <summary>
    /// Countdown to the next spark burst. IntroPhase zeroes it after spawning satellites, so the
    /// first sparks appear on the next frame.
    /// </summary>
    private float sparkTime;

    private Vector2 startPoint;
    private Vector2 endPoint;

    private List<Satellite> satellites;

    void Start()
    {
        startPoint = new Vector2(0, 3.04f);
        endPoint = new Vector2(0, 1.25f);

        b_SpriteRenderer = GetComponent<SpriteRenderer>();
        baseColor = b_SpriteRenderer.color;
        b_Collider = GetComponent<CircleCollider2D>();

        transform.position = startPoint;
        hits = 40;

        energyShield.gameObject.SetActive(true);

        satellites = new List<Satellite>();

        StartCoroutine(IntroPhase());
        StartCoroutine(GunController());
    }

    private void Update()
    {
        //Sparks from the boss
        if(satellites.Count > 0)
        {
            // Every 0.1 seconds while any satellite remains in the list, one electric line is
            // spawned from each satellite to the boss.
            sparkTime -= Time.deltaTime;

            if(sparkTime <= 0)
            {
                sparkTime = 0.1f;
                ElectricLine e;
                for(int i = 0; i < satellites.Count; i++)
                {
                    e = Instantiate(electricPrefab);
                    e.Initialize(satellites[i].transform.position, transform.position);
                }
            }
        }
    }

    IEnumerator GunController()
    {
        //Repeat 1
        while (hits > 0)
        {
            // hits is checked only at the top of the loop, so a volley already under way finishes.
            // One cycle is a 2 s pause, guns 0 to 4 at 0.2 s apart, another 2 s pause, then guns 4
            // back to 0, about 5.6 s in all. gunShots needs at least five entries.
            yield return new WaitForSeconds(2.0f);

            //Fire one at a time alternating left for 5 shots
            gunShots[0].Shoot(transform.position);
            yield return new WaitForSeconds(0.2f);
            gunShots[1].Shoot(transform.position);
            yield return new WaitForSeconds(0.2f);
            gunShots[2].Shoot(transform.position);
            yield return new WaitForSeconds(0.2f);
            gunShots[3].Shoot(transform.position);
            yield return new WaitForSeconds(0.2f);
            gunShots[4].Shoot(transform.position);

            yield return new WaitForSeconds(2.0f);

            //Fire one at a time alternating right for 5 shots
            gunShots[4].Shoot(transform.position);
            yield return new WaitForSeconds(0.2f);
            gunShots[3].Shoot(transform.position);
            yield return new WaitForSeconds(0.2f);
            gunShots[2].Shoot(transform.position);
            yield return new WaitForSeconds(0.2f);
            gunShots[1].Shoot(transform.position);
            yield return new WaitForSeconds(0.2f);
            gunShots[0].Shoot(transform.position);
        }
    }

    IEnumerator IntroPhase()
    {
        #region Intro
        //Move boss to start position.
        float speedMultiplier = 0.75f; //The lower the number the longer the travel time.
        float percent = 0;

        // Vector3.Lerp clamps percent, so the overshoot on the last frame lands exactly on
        // endPoint. The move takes about 1/0.75 ≈ 1.33 seconds.
        while (percent <= 1)
        {
            percent += Time.deltaTime * speedMultiplier;
            transform.position = Vector3.Lerp(startPoint, endPoint, percent);
            yield return null;
        }

        #endregion

        #region Spawn Satellites

        Satellite s = Instantiate(satellitePrefab, transform.position, Quaternion.identity);
        // SatelliteDied, the only code here that removes entries from satellites, is handed to
        // each new satellite.
        s.Initalize(transform.position, new Vector3(1.5f, 1.25f), SatelliteDied);
        satellites.Add(s);

        s = Instantiate(satellitePrefab, transform.position, Quaternion.identity);
        s.Initalize(transform.position, new Vector3(-1.5f, 1.25f), SatelliteDied);
        satellites.Add(s);

        sparkTime = 0;

        #endregion

        StartCoroutine(ShieldPhase());
    }

    IEnumerator ShieldPhase() //Satellite part.
    {
        // After FirstMovementPhase the boss may be anywhere between x -0.75 and 0.75, so it first
        // glides back to endPoint from where it is.
        if (transform.position != new Vector3(endPoint.x, endPoint.y))
        {
            startPoint = transform.position;
            float speedMultiplier = 0.75f; //The lower the number the longer the travel time.
            float percent = 0;

            while (percent <= 1)
            {
                percent += Time.deltaTime * speedMultiplier;
                transform.position = Vector3.Lerp(startPoint, endPoint, percent);
                yield return null;
            }
        }

        // Shots deal no damage while the shield object is active, so the boss cannot be hurt until
        // the list has emptied.
        while (satellites.Count > 0)
        {
            yield return null;
        }

        energyShield.gameObject.SetActive(false);

        if (hits > 25)
        {
            StartCoroutine(FirstMovementPhase());
        }
        else
        {
            StartCoroutine(SecondMovementPhase());
        }
    }

    IEnumerator FirstMovementPhase()
    {
        float speed = 0.5f;
        float t = 1;
        while (hits > 20)
        {
            // t starts at 1, so PingPong(0.5, 1) = 0.5 places the boss at x = 0 on the first
            // frame, matching endPoint. It then heads toward -0.75, and a full sweep there and
            // back takes 4 seconds.
            float pingPong = Mathf.PingPong(t * speed, 1);
            t += Time.deltaTime;

            transform.position = Vector3.Lerp(new Vector3(0.75f, 1.25f), new Vector3(-0.75f, 1.25f),
                pingPong);

            yield return null;
        }

        Satellite s = Instantiate(satellitePrefab, transform.position, Quaternion.identity);
        s.Initalize(transform.position, new Vector3(1.5f, 1.25f), SatelliteDied);
        satellites.Add(s);

        s = Instantiate(satellitePrefab, transform.position, Quaternion.identity);
        s.Initalize(transform.position, new Vector3(-1.5f, 1.25f), SatelliteDied);
        satellites.Add(s);

        energyShield.gameObject.SetActive(true);

        StartCoroutine(ShieldPhase());
    }

    IEnumerator SecondMovementPhase()
    {
        float speed = 0.5f;
        float t = 1;
        while (hits > 0)
        {
            float pingPong = Mathf.PingPong(t * speed, 1);
            t += Time.deltaTime;

            // The endpoints are swapped from FirstMovementPhase, so, again starting at x = 0, the
            // boss moves right first.
            transform.position = Vector3.Lerp(new Vector3(-0.75f, 1.25f), new Vector3(0.75f, 1.25f),
                pingPong);

            yield return null;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        ShotController s = other.GetComponent<ShotController>();

        if (s != null)
        {
            // A shot on an active shield plays the shield effect but deals no damage. The shot is
            // destroyed either way.
            if (energyShield.gameObject.activeSelf)
            {
                AudioManager.instance.PlaySound2D("shieldhit");
                energyShield.HitStart();
            }
            else
            {
                Hit(1);
            }
            s.DestroyShot();
        }
    }

    void SatelliteDied(Satellite s)
    {
        Game.shakeRadius = 0.1f;
        satellites.Remove(s);
    }
}
