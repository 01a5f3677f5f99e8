/*
 * Runs a single reusable boss whose hit points, tint, sprite, collider size and gun layout are
 * chosen by an integer type from 0 to 4 in Initalize, which also removes the guns left from any
 * earlier run. The owner then calls UpdateBoss once per frame; it advances a per-type phase
 * machine that moves the boss along a Catmull-Rom spline, raises and drops shields, spawns
 * satellites or escort ships, and fires gun patterns timed by shotCounter. travelTime is shared by
 * every phase with a different meaning in each, so each phase change resets it. Player shots
 * arrive through the trigger callback; on death the boss sets isDead, raises OnDeath and hides its
 * sprite instead of destroying itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class Boss : MonoBehaviour
{
    /// <summary>
    /// Stages of the boss's script; what each stage means depends on type, and only type 4 ever
    /// reaches FOURTH.
    /// </summary>
    public enum Phase
    {
        INTRO,
        FIRST,
        SECOND,
        THIRD,
        FOURTH
    }
    [HideInInspector]
    public Phase phase;
    [HideInInspector]
    public bool isDead { get; private set; }
    /// <summary>
    /// Selects the stat block in Initalize and the branches in UpdateBoss; it also indexes
    /// bossPaths for the boss's own route, while escorts use entries 5 and 6.
    /// </summary>
    public int type { get; private set; }
    /// <summary>
    /// Remaining hit points; each accepted shot removes one, and phase changes compare against
    /// fixed thresholds (15 for type 1, 25 for type 2).
    /// </summary>
    public int hits { get; private set; }
    [HideInInspector]
    public float moveSpeed = 8f;
    /// <summary>
    /// Shared progress value: 0 to 1 of the intro glide in INTRO, the spline parameter while
    /// following a path, and a countdown in seconds for type 4 while it holds in SECOND and FOURTH.
    /// </summary>
    public float travelTime { get; private set; }
    private SpriteRenderer b_SpriteRenderer;
    /// <summary>
    /// Read from whichever sprite the renderer holds when first cached, not from the per-type
    /// sprite swapped in later, so every type converts moveSpeed with the same factor.
    /// </summary>
    private float b_PixelsPerUnit;
    private CircleCollider2D b_Collider;
    /// <summary>
    /// Tint for the current type; Initalize applies it and Flash fades back to it.
    /// </summary>
    private Color baseColor;

    public Sprite[] bossSprites;
    public SplinePath[] bossPaths;
    private CatmullRomSpline path;
    /// <summary>
    /// Where every run begins; the intro glides from here to the first point of the spline.
    /// </summary>
    private Vector3 startPoint = new Vector3(0.0f, 3.05f);
    public GameObject[] gunTypes;
    /// <summary>
    /// Guns in creation order; the fire patterns address them by index, so the order of CreateGun
    /// calls in Initalize defines which gun is which.
    /// </summary>
    private List<Gun> activeGuns = new List<Gun>();
    public EnergyShield energyShield;
    public BossEnemy bossEnemyPrefab;
    public WingControl leftWing;
    public WingControl rightWing;
    public Satellite satellitePrefab;
    /// <summary>
    /// Live satellites for type 2; SatelliteDied removes them, and an empty list is the signal to
    /// drop the shield.
    /// </summary>
    private List<Satellite> satellites = new List<Satellite>();

    /// <summary>
    /// Raised from Kill; Initalize clears it, so listeners must subscribe again after each
    /// Initalize.
    /// </summary>
    public event Action<Boss> OnDeath;

    /// <summary>
    /// While true, shots are absorbed without damage. It is separate from the energyShield object:
    /// type 3 raises it while only its wings are shown.
    /// </summary>
    private bool shieldActive;
    /// <summary>
    /// Seconds until the next main volley; counted down only while the boss is inside the firing
    /// band.
    /// </summary>
    private float shotCounter;
    /// <summary>
    /// Independent timer that only type 4 uses, for its centre gun.
    /// </summary>
    private float shotCounter1;//for bullet and missile types
    /// <summary>
    /// Step counter of type 2's ten-shot sweep; phase changes do not reset it.
    /// </summary>
    private int shotNumber;

    public ParticleSystem explosionPrefab;

    private void Awake()
    {
        // Initalize holds the same caching, so whichever runs first fills these fields and the
        // other skips.
        if(b_SpriteRenderer == null)
        {
            b_SpriteRenderer = GetComponent<SpriteRenderer>();
            b_PixelsPerUnit = b_SpriteRenderer.sprite.pixelsPerUnit;
            b_Collider = GetComponent<CircleCollider2D>();
        }
    }

    /// <summary>
    /// Resets the boss for a new fight of the given type and can be called repeatedly on the same
    /// object: position, phase, timers, death state and listeners are reset and the previous guns
    /// destroyed before new ones are built.
    /// </summary>
    public void Initalize(int type)
    {
        this.type = type;
        phase = Phase.INTRO;
        transform.position = startPoint;
        shieldActive = false;
        travelTime = 0f;

        // Built before the switch so the intro knows where to glide to.
        path = GetPath(type);

        isDead = false;
        OnDeath = null;

        if(b_SpriteRenderer == null)
        {
            b_SpriteRenderer = GetComponent<SpriteRenderer>();
            b_PixelsPerUnit = b_SpriteRenderer.sprite.pixelsPerUnit;
            b_Collider = GetComponent<CircleCollider2D>();
        }
        // Guns are children of the boss, so they outlive a fight until destroyed here; Clear then
        // keeps the index-based patterns pointing at the new set.
        foreach(Gun g in activeGuns)
        {
            Destroy(g.gameObject);
        }
        activeGuns.Clear();

        // Each case sets hit points, speed, tint, first shot delay, sprite, collider radius and
        // guns. Gun offsets are local to the boss because CreateGun parents without keeping world
        // position.
        switch(type)
        {
            // Three kind-0 guns in a shallow arc, all fired together.
            case 0:
                hits = 20;
                moveSpeed = 8f;
                ColorUtility.TryParseHtmlString("#FFA500", out baseColor);
                shotCounter = 1f;
                b_SpriteRenderer.sprite = bossSprites[0];
                b_Collider.radius = 0.075f;
                CreateGun(0, new Vector3(-0.042f, -0.042f));
                CreateGun(0, new Vector3(0f, -0.058f));
                CreateGun(0, new Vector3(0.042f, -0.042f));
                break;
            // A kind-1 centre gun, which alone fires in the opening phase, and two kind-0 guns
            // tilted 15 degrees either way that join in once enraged.
            case 1:
                hits = 30;
                moveSpeed = 8f;
                baseColor = new Color(0f, 0.5f, 0.5f);
                shotCounter = 1f;
                b_SpriteRenderer.sprite = bossSprites[1];
                b_Collider.radius = 0.075f;
                CreateGun(1, new Vector3(0f, -0.066f));
                CreateGun(0, new Vector3(0f, -0.066f), 15f);
                CreateGun(0, new Vector3(0f, -0.066f), -15f);
                break;
            // Starts shielded with the energy shield shown and a larger collider (0.13), which
            // shrinks to 0.1 when the shield falls; five guns fan from 40 to -40 degrees for the
            // sweep pattern.
            case 2:
                hits = 45;
                moveSpeed = 8f;
                ColorUtility.TryParseHtmlString("#BFBFBF", out baseColor);
                shotCounter = 2f;
                shotNumber = 0; 
                shieldActive = true;
                energyShield.gameObject.SetActive(true);
                b_SpriteRenderer.sprite = bossSprites[3];
                b_Collider.radius = 0.13f;
                CreateGun(0, new Vector3(0f, -0.083f), 40f);
                CreateGun(0, new Vector3(0f, -0.083f), 20f);
                CreateGun(0, new Vector3(0f, -0.083f));
                CreateGun(0, new Vector3(0f, -0.083f), -20f);
                CreateGun(0, new Vector3(0f, -0.083f), -40f);
                break;
            // Same five-gun fan, but the shield is held up by the two wings instead of the energy
            // shield object.
            case 3:
                hits = 30;
                moveSpeed = 10f;
                ColorUtility.TryParseHtmlString("#0045FF", out baseColor);
                shotCounter = 1f;
                shotNumber = 0;
                shieldActive = true;
                leftWing.gameObject.SetActive(true);
                rightWing.gameObject.SetActive(true);
                b_SpriteRenderer.sprite = bossSprites[4];
                b_Collider.radius = 0.1f;
                CreateGun(0, new Vector3(0f, -0.117f), 40f);
                CreateGun(0, new Vector3(0f, -0.117f), 20f);
                CreateGun(0, new Vector3(0f, -0.117f));
                CreateGun(0, new Vector3(0f, -0.117f), -20f);
                CreateGun(0, new Vector3(0f, -0.117f), -40f);
                break;
            // Two kind-6 side guns and a kind-2 centre gun in burst mode, which activeGuns[1]
            // addresses because it is created second; shotCounter1 gives the centre gun its own
            // first delay of 1.5 seconds.
            case 4:
                hits = 75;
                moveSpeed = 12f;
                ColorUtility.TryParseHtmlString("#FF7700", out baseColor);
                shotCounter = 1f;
                shotCounter1 = 1.5f;
                shotNumber = 0;
                b_SpriteRenderer.sprite = bossSprites[5];
                b_Collider.radius = 0.12f;
                CreateGun(6, new Vector3(-0.05f, -0.125f), 0f);
                CreateGun(2, new Vector3(0f, -0.117f));
                CreateGun(6, new Vector3(0.05f, -0.125f), 0f);
                activeGuns[1].burst = true;
                break;
        }
        // The sprite was hidden at the end of the last death sequence, so it is shown again here.
        b_SpriteRenderer.color = baseColor;
        b_SpriteRenderer.enabled = true;
    }

    /// <summary>
    /// Per-frame step called by the owner. Movement and phase changes come first, then firing, so a
    /// volley uses this frame's position and the phase just chosen.
    /// </summary>
    public void UpdateBoss()
    {
        switch (phase)
        {
            // Glide from startPoint to the spline's first point over four seconds: travelTime
            // grows by a quarter of each frame's delta, e.g. 0.25 after one second.
            case Phase.INTRO:
                travelTime += Time.deltaTime / 4f;
                transform.position = Vector3.Lerp(startPoint, path.PositionAt(0f), travelTime);
                // Type 1 can be worn down during the glide; it takes its faster look and fire rate
                // at once, but the phase change waits for the glide to end.
                if(type == 1 && hits <= 15)
                {
                    moveSpeed = 12f;
                    shotCounter = 0.8f;
                    b_SpriteRenderer.sprite = bossSprites[2];
                    activeGuns[0].burst = false;
                }
                if (travelTime >= 1f)
                {
                    // Restarting at 0 makes path following begin at the spline's first point,
                    // where the glide ended.
                    travelTime = 0f;
                    phase = Phase.FIRST;
                    if (type == 2)
                    {
                        // Two satellites start at the boss's position, each given a point at x =
                        // 1.5 or -1.5; SatelliteDied is their death callback.
                        Satellite obj = Instantiate(satellitePrefab);
                        obj.Initalize(transform.position, new Vector3(1.5f, 1.45f), SatelliteDied);
                        satellites.Add(obj);

                        obj = Instantiate(satellitePrefab);
                        obj.Initalize(transform.position, new Vector3(-1.5f, 1.45f), SatelliteDied);
                        satellites.Add(obj);
                    }
                    else if(type == 3)
                    {
                        // Type 3 crawls while its wings shield it.
                        moveSpeed = 3f;
                    }
                    else if(type == 1 && hits <= 15)
                    {
                        // Already at or below 15 hits when the glide ends, so it skips FIRST and
                        // goes straight to its enraged SECOND phase.
                        moveSpeed = 12f;
                        shotCounter = 0.8f;
                        phase = Phase.SECOND;
                        b_SpriteRenderer.sprite = bossSprites[2];
                        activeGuns[0].burst = false;
                    }
                }
                break;
            case Phase.FIRST:
                transform.position = FollowPath();
                if(type == 1)
                {
                    // Enrage at 15 hits: faster, a shorter first delay, a new sprite, and the
                    // centre gun stops bursting.
                    if(hits <= 15)
                    {
                        moveSpeed = 12f;
                        shotCounter = 0.8f;
                        phase = Phase.SECOND;
                        b_SpriteRenderer.sprite = bossSprites[2];
                        activeGuns[0].burst = false;
                    }
                }
                else if(type == 2)
                {
                    // Satellites leave the list only through SatelliteDied, so an empty list means
                    // both were destroyed; the boss becomes damageable and its collider shrinks.
                    if(satellites.Count == 0)
                    {
                        shieldActive = false;
                        energyShield.gameObject.SetActive(false);
                        b_Collider.radius = 0.1f;
                        phase = Phase.SECOND;
                    }
                }
                else if(type == 3)
                {
                    // Wings count as destroyed once their objects are inactive; losing both lowers
                    // the shield and speeds the boss up to 12.
                    if(!leftWing.gameObject.activeSelf && !rightWing.gameObject.activeSelf)
                    {
                        shieldActive = false;
                        moveSpeed = 12f;
                        phase = Phase.SECOND;
                    }
                }
                else if (type == 4)
                {
                    // FollowPath wraps travelTime to exactly 0 once a forward pass ends, as
                    // PathBackward does to 1 in THIRD, so the branch runs after each sweep.
                    if (travelTime == 0f)
                    {
                        // From here travelTime counts seconds: the boss holds for 2 seconds while
                        // DeployShips sends escorts. After FOURTH sets travelTime to 0, FollowPath
                        // moves it above 0 before this check, so the branch does not fire again at
                        // once.
                        travelTime = 2f;
                        phase = Phase.SECOND;
                        StartCoroutine(DeployShips());
                    }
                }
                break;
            case Phase.SECOND:
                // Types 0 to 3 keep circling their path in every later phase; type 4 is placed by
                // its own branch.
                if(type != 4)
                    transform.position = FollowPath();
                if(type == 2)
                {
                    // Second shield cycle at 25 hits: the shield, larger collider and two new
                    // satellites return, and the boss stays in THIRD from then on.
                    if(hits <= 25)
                    {
                        shieldActive = true;
                        energyShield.gameObject.SetActive(true);
                        b_Collider.radius = 0.13f;

                        Satellite obj = Instantiate(satellitePrefab);
                        obj.Initalize(transform.position, new Vector3(1.5f, 1.45f), SatelliteDied);
                        satellites.Add(obj);

                        obj = Instantiate(satellitePrefab);
                        obj.Initalize(transform.position, new Vector3(-1.5f, 1.45f), SatelliteDied);
                        satellites.Add(obj);

                        phase = Phase.THIRD;
                    }
                }
                else if(type == 4)
                {
                    // Pinned at the path start while travelTime counts down the hold; setting it
                    // to 1 afterwards makes the backward pass in THIRD start at the spline's end.
                    transform.position = path.PositionAt(0f);
                    travelTime -= Time.deltaTime;
                    if(travelTime <= 0f)
                    {
                        travelTime = 1f;
                        phase = Phase.THIRD;
                    }
                }
                break;
            case Phase.THIRD:
                if (type != 4)
                    transform.position = FollowPath();
                if (type == 2)
                {
                    // This phase has no branch that raises the shield again, so once the second
                    // pair of satellites is gone the boss stays damageable.
                    if(satellites.Count == 0)
                    {
                        shieldActive = false;
                        energyShield.gameObject.SetActive(false);
                        b_Collider.radius = 0.1f;
                    }
                }
                else if(type == 4)
                {
                    // Runs the spline backwards; PathBackward wraps to exactly 1 when it passes
                    // the start, which ends the pass. The first frame of THIRD starts at 1, but
                    // PathBackward moves it below 1 before the check, so the check does not
                    // trigger at once.
                    transform.position = PathBackward();
                    if(travelTime == 1f)
                    {
                        travelTime = 2f;
                        phase = Phase.FOURTH;
                        StartCoroutine(DeployShips());
                    }
                }
                break;
            case Phase.FOURTH:
                if(type != 4)
                    transform.position = FollowPath();
                if(type == 4)
                {
                    // Second 2-second hold; resetting to 0 and returning to FIRST starts the next
                    // forward sweep, so type 4 cycles FIRST, SECOND, THIRD, FOURTH for as long as
                    // it lives.
                    transform.position = path.PositionAt(0f);
                    travelTime -= Time.deltaTime;
                    if(travelTime <= 0f)
                    {
                        travelTime = 0f;
                        phase = Phase.FIRST;
                    }
                }
                break;
        }

        // Firing runs only while x is strictly between -1.8 and 1.8; outside that band neither
        // timer counts down.
        if(transform.position.x < 1.8f && transform.position.x > -1.8f)
        {
            DecShotCounter();
            // When the branch below fires nothing, e.g. type 4 holding in SECOND or FOURTH,
            // CanShoot leaves shotCounter at 0, so the next allowed volley comes on the first
            // frame it is allowed.
            if (CanShoot())
            {
                switch (type)
                {
                    case 0:
                        for(int i = 0; i < activeGuns.Count; i++)
                        {
                            activeGuns[i].Shoot(transform.position);
                        }
                        // Random delay between 0.8 and 1.8 seconds.
                        SetShotCounter(UnityEngine.Random.value + 0.8f);
                        break;
                    case 1:
                        // The opening phase fires only the centre gun every 1.2 seconds; once
                        // enraged all three guns fire every 1.5 seconds.
                        if(phase == Phase.INTRO || phase == Phase.FIRST)
                        {
                            activeGuns[0].Shoot(transform.position);
                            SetShotCounter(1.2f);
                        }
                        else if (phase == Phase.SECOND)
                        {
                            SetShotCounter(1.5f);
                            for(int i = 0; i < activeGuns.Count; i++)
                            {
                                activeGuns[i].Shoot(transform.position);
                            }
                        }
                        break;
                    case 2:
                        // Ten-step sweep: guns 0 to 4 fire 0.2 seconds apart, then a 2-second
                        // pause, then guns 4 back to 0 at the same spacing and another 2-second
                        // pause before shotNumber returns to 0; gun 4 fires on both sides of the
                        // first pause.
                        shotNumber++;
                        if(shotNumber == 1)
                        {
                            SetShotCounter(0.2f);
                            activeGuns[0].Shoot(transform.position);
                        } else if(shotNumber == 2)
                        {
                            SetShotCounter(0.2f);
                            activeGuns[1].Shoot(transform.position);
                        }
                        else if (shotNumber == 3)
                        {
                            SetShotCounter(0.2f);
                            activeGuns[2].Shoot(transform.position);
                        } else if(shotNumber == 4)
                        {
                            SetShotCounter(0.2f);
                            activeGuns[3].Shoot(transform.position);
                        } else if(shotNumber == 5)
                        {
                            SetShotCounter(2f);
                            activeGuns[4].Shoot(transform.position);
                        } else if(shotNumber == 6)
                        {
                            SetShotCounter(0.2f);
                            activeGuns[4].Shoot(transform.position);
                        } else if(shotNumber == 7)
                        {
                            SetShotCounter(0.2f);
                            activeGuns[3].Shoot(transform.position);
                        } else if(shotNumber == 8)
                        {
                            SetShotCounter(0.2f);
                            activeGuns[2].Shoot(transform.position);
                        } else if(shotNumber == 9)
                        {
                            SetShotCounter(0.2f);
                            activeGuns[1].Shoot(transform.position);
                        } else if(shotNumber == 10)
                        {
                            shotNumber = 0;
                            SetShotCounter(2f);
                            activeGuns[0].Shoot(transform.position);
                        }
                        break;
                    case 3:
                        // While the wings hold, the outer and centre guns fire every 3 seconds;
                        // after they fall, all five fire every 2 seconds.
                        if(phase == Phase.INTRO || phase == Phase.FIRST)
                        {
                            SetShotCounter(3f);
                            activeGuns[0].Shoot(transform.position);
                            activeGuns[2].Shoot(transform.position);
                            activeGuns[4].Shoot(transform.position);
                        }
                        else if(phase == Phase.SECOND)
                        {
                            SetShotCounter(2f);
                            activeGuns[0].Shoot(transform.position);
                            activeGuns[1].Shoot(transform.position);
                            activeGuns[2].Shoot(transform.position);
                            activeGuns[3].Shoot(transform.position);
                            activeGuns[4].Shoot(transform.position);
                        }
                        break;
                    case 4:
                        // Side guns fire every 1.2 seconds while moving; nothing fires during the
                        // holds in SECOND and FOURTH, when escorts are sent.
                        if(phase == Phase.INTRO || phase == Phase.FIRST || phase == Phase.THIRD)
                        {
                            SetShotCounter(1.2f);
                            activeGuns[0].Shoot(transform.position);
                            activeGuns[2].Shoot(transform.position);
                        }
                        break;
                }
            }
            // The centre gun runs on shotCounter1 instead, every 2 seconds after its first 1.5,
            // and pauses with the side guns during the holds.
            if (type == 4)
            {
                if (phase == Phase.INTRO || phase == Phase.FIRST || phase == Phase.THIRD)
                {
                    shotCounter1 -= Time.deltaTime;
                    if(shotCounter1 <= 0f)
                    {
                        shotCounter1 = 2f;
                        activeGuns[1].Shoot(transform.position);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Advances the spline parameter so the boss covers a steady distance per second: moveSpeed /
    /// b_PixelsPerUnit gives world units per second, and dividing by the derivative's length turns
    /// that into parameter units. E.g. speed 8 at 100 pixels per unit is 0.08 units per second;
    /// where the derivative's length is 2, travelTime grows 0.04 per second. Passing 1 wraps to
    /// exactly 0 without carrying the overshoot, which type 4 uses to detect the end of a pass.
    /// </summary>
    private Vector3 FollowPath()
    {
        Vector3 derivative = path.DerivativeAt(travelTime);
        travelTime += Time.deltaTime * (moveSpeed / b_PixelsPerUnit) / derivative.magnitude;
        if (travelTime >= 1f)
        {
            travelTime = 0f;
        }
        return path.PositionAt(travelTime);
    }

    /// <summary>
    /// Mirror of FollowPath moving toward the spline's start; reaching 0 or below wraps to exactly
    /// 1. It returns a Vector2, so the assigned position gets z = 0.
    /// </summary>
    private Vector2 PathBackward()
    {
        Vector3 derivative = path.DerivativeAt(travelTime);
        travelTime -= Time.deltaTime * (moveSpeed / b_PixelsPerUnit) / derivative.magnitude;
        if(travelTime <= 0f)
        {
            travelTime = 1f;
        }
        return path.PositionAt(travelTime);
    }

    public void SetShotCounter(float value)
    {
        shotCounter = value;
    }

    public void DecShotCounter()
    {
        shotCounter -= Time.deltaTime;
    }

    /// <summary>
    /// Reports whether the countdown has run out and pins it at 0, so it stays ready without
    /// drifting further negative until a pattern sets a new delay.
    /// </summary>
    public bool CanShoot()
    {
        if (shotCounter <= 0f)
        {
            shotCounter = 0f;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sends four escorts 0.4 seconds apart on bossPaths entries 5 and 6 in turn, each at speed 16
    /// with 3 hits and this boss as owner. A spawn is skipped if the boss has died meanwhile; the
    /// 1.6 seconds the run spans fit inside type 4's 2-second hold.
    /// </summary>
    private IEnumerator DeployShips()
    {
        yield return new WaitForSeconds(0.4f);
        if (!isDead)
        {
            BossEnemy obj = Instantiate(bossEnemyPrefab);
            obj.Initalize(GetPath(5), 16f, 3, this);
        }
        yield return new WaitForSeconds(0.4f);
        if (!isDead)
        {
            BossEnemy obj = Instantiate(bossEnemyPrefab);
            obj.Initalize(GetPath(6), 16f, 3, this);
        }
        yield return new WaitForSeconds(0.4f);
        if (!isDead)
        {
            BossEnemy obj = Instantiate(bossEnemyPrefab);
            obj.Initalize(GetPath(5), 16f, 3, this);
        }
        yield return new WaitForSeconds(0.4f);
        if (!isDead)
        {
            BossEnemy obj = Instantiate(bossEnemyPrefab);
            obj.Initalize(GetPath(6), 16f, 3, this);
        }
    }

    /// <summary>
    /// Any collider carrying a ShotController counts as a player shot. While shielded the shot is
    /// absorbed with a sound, plus the shield's hit effect if the energy shield object is showing;
    /// otherwise it deals one damage. Either way the shot is destroyed; after death shots pass
    /// through untouched.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        ShotController hit = other.GetComponent<ShotController>();
        if(hit != null)
        {
            if(isDead == false)
            {
                if (shieldActive)
                {
                    AudioManager.instance.PlaySound2D("shieldhit");
                    if (energyShield.gameObject.activeSelf)
                    {
                        energyShield.HitStart();
                    }
                }
                else
                {
                    Hit(1);
                }
                hit.DestroyShot();
            }
        }
    }

    /// <summary>
    /// Each hit scores 5 points and flashes the sprite; reaching 0 or below kills. It is reached
    /// only while isDead is false, so Kill runs once per fight.
    /// </summary>
    private void Hit(int damage)
    {
        AudioManager.instance.PlaySound2D("hit");
        hits -= damage;

        Game.IncScore(5);

        StartCoroutine(Flash(0.1f));
        if (hits <= 0)
        {
            Kill();
        }
    }

    /// <summary>
    /// isDead is set before listeners run, so anything reacting to OnDeath or polling the flag sees
    /// the boss as dead; the flag also stops pending escort spawns and makes escorts explode.
    /// </summary>
    private void Kill()
    {
        isDead = true;

        if(OnDeath != null)
        {
            OnDeath.Invoke(this);
        }

        StartCoroutine(KillSequence());
    }

    /// <summary>
    /// Grows by 0.05 of the size per frame, scaled by timeScale, so it takes 5 frames at normal
    /// speed to reach 1.25 and does not grow while paused. It then explodes and hides the sprite
    /// but restores the scale and keeps the object, so Initalize can reuse it.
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
        b_SpriteRenderer.enabled = false;
        transform.localScale = baseScale;
    }

    /// <summary>
    /// Fades from white back to baseColor over speed seconds: 0.1 gives a rate of 10 per second, so
    /// percent passes 1 after about 0.1 seconds, and the last line sets the exact base colour.
    /// </summary>
    private IEnumerator Flash(float speed)
    {
        float flashSpeed = 1 / speed;
        float percent = 0;
        while (percent <= 1)
        {
            percent += Time.deltaTime * flashSpeed;
            Color newColor = Color.Lerp(Color.white, baseColor, percent);
            b_SpriteRenderer.color = newColor;
            yield return null;
        }
        b_SpriteRenderer.color = baseColor;
    }

    /// <summary>
    /// Builds a new spline from the stored control points on each call.
    /// </summary>
    private CatmullRomSpline GetPath(int p)
    {
        SplinePath sp = bossPaths[p];

        return new CatmullRomSpline(sp.controlPoints, sp.isLooping);
    }

    /// <summary>
    /// Parented with worldPositionStays false, so location and rotation become offsets relative to
    /// the boss. The base 180-degree turn about z flips the gun, and angle adds to it, e.g. 15
    /// gives 195 degrees.
    /// </summary>
    private void CreateGun(int type, Vector3 location, float angle = 0f)
    {
        Transform gun = Instantiate(gunTypes[type]).transform;
        gun.position = location;
        gun.localRotation = Quaternion.AngleAxis(180 + angle, Vector3.forward);
        gun.SetParent(transform, false);

        activeGuns.Add(gun.GetComponent<Gun>());
    }

    /// <summary>
    /// Callback given to each satellite: it shakes the screen and removes the satellite, so
    /// satellites.Count drives the shield logic in UpdateBoss.
    /// </summary>
    private void SatelliteDied(Satellite s)
    {
        Game.shakeRadius = 0.1f;
        satellites.Remove(s);
    }
}
