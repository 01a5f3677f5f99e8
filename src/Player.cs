/*
 * Drives the player ship: Update reads controller 0's stick, d-pad, O button and R2 trigger to
 * move it sideways within x -2 to 2 and fire. It also runs a small state machine of ACTIVE,
 * INVICIBLE and DEAD that shares one timer. OnTriggerEnter2D handles enemy-shot hits: in EASY mode
 * they drain the shield, otherwise they call Kill. Kill resets the shot level and starts a
 * swell-and-explode coroutine, and Update's DEAD branch then spends a life and respawns. Shots
 * report back through their OnDeath event so shotCount tracks how many are in flight, and power-up
 * pickups raise numShots up to 3.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Raised from KillSequence once the death swell ends, just before the explosion spawns.
    /// </summary>
    public event System.Action OnDeath;

    public float speed = 8f;
    /// <summary>
    /// Counted down in Update's DEAD branch; the ship respawns only while it stays above zero after
    /// the decrement.
    /// </summary>
    public int lives = 3;

    public SpriteRenderer thruster_SpriteRenderer;
    public ParticleSystem explosionPrefab;    
    public GameObject shotPrefeb;
    public GameObject shieldObject;
    public ParticleSystem shieldBreakPrefab;
    public GameObject powerUpEffect;
    public HUDController hud;

    /// <summary>
    /// Horizontal distance moved this frame after clamping; StarControl reads it to slide the stars
    /// sideways. It is left unchanged while the ship is dead or the game is paused.
    /// </summary>
    [HideInInspector]
    public float deltaX;

    private SpriteRenderer p_SpriteRenderer;
    private Vector3 halfSize;
    
    /// <summary>
    /// Used to turn speed from pixels per frame into world units.
    /// </summary>
    private float p_PixelsPerUnit;
    /// <summary>
    /// States for Update; INVICIBLE follows a respawn, lasts 1 s and ignores enemy shots.
    /// </summary>
    private const int DEAD = 0, INVICIBLE = 1, ACTIVE = 2;    
    private int state = ACTIVE;
    /// <summary>
    /// Shot level from 1 to 3: it picks the volley pattern in Shoot and sets the in-flight limit,
    /// and Kill resets it to 1.
    /// </summary>
    private int numShots = 1;
    /// <summary>
    /// Shots alive now: raised for each spawned shot, lowered by ShotDied when a shot's OnDeath
    /// fires.
    /// </summary>
    private int shotCount = 0;
    /// <summary>
    /// Shared by the INVICIBLE and DEAD states and reset to 0 at each change between them.
    /// </summary>
    private float timer = 0f;
    /// <summary>
    /// shield is the current charge; maxShield is the charge restored at start and on respawn in
    /// EASY mode, and it grows by one each time a hit breaks through.
    /// </summary>
    private int shield, maxShield = 1;
    /// <summary>
    /// Trigger value from the last frame, kept so R2 fires only on the frame it crosses 0.5.
    /// </summary>
    private float prevRTValue = 0f;
    /// <summary>
    /// Kept so Kill can stop the running glow coroutine.
    /// </summary>
    private System.Collections.IEnumerator powerUpRoutine;

    private void Start()
    {
        p_SpriteRenderer = GetComponent<SpriteRenderer>();
        // Half the sprite's world size, used for clamping and for shot spawn offsets.
        halfSize = p_SpriteRenderer.bounds.extents;
        p_PixelsPerUnit = p_SpriteRenderer.sprite.pixelsPerUnit;

        // In EASY mode the ship starts with a full shield shown on the HUD; otherwise the shield
        // graphic starts hidden.
        if (Game.s_Mode == ModeType.EASY)
        {
            shield = maxShield;
            shieldObject.SetActive(true);

            hud.UpdateShieldInfo(shield);
        }
        else
        {
            shieldObject.SetActive(false);
        }
    }

    private void Update()
    {
        // normal update
        if (Time.timeScale != 0f)
        {
            // movement and shooting
            if (state != DEAD)
            {
                // Left stick X from controller 0; a held d-pad direction overrides it with a full
                // -1 or 1.
                float mvtAxis = OuyaSDK.OuyaInput.GetAxisRaw(0, OuyaSDK.OuyaController.AXIS_LS_X);

                if (OuyaSDK.OuyaInput.GetButton(0, OuyaSDK.OuyaController.BUTTON_DPAD_RIGHT))
                {
                    mvtAxis = 1f;
                }
                else if (OuyaSDK.OuyaInput.GetButton(0, OuyaSDK.OuyaController.BUTTON_DPAD_LEFT))
                {
                    mvtAxis = -1f;
                }

                // Dead zone: stick values under 0.25 either way count as no input, so a resting
                // stick doesn't drift the ship.
                if (Mathf.Abs(mvtAxis) < 0.25f)
                {
                    mvtAxis = 0f;
                }

                // move
                Vector3 move = (new Vector3(mvtAxis, 0f, 0f) * speed) / p_PixelsPerUnit;
                // The step is per frame with no deltaTime factor: with speed 8 and, say, 100
                // pixels per unit, full deflection moves 0.08 units each frame.
                Vector3 newPos = transform.position + move;
                // Keeps the whole sprite inside x -2 to 2 by pulling each bound in by half its
                // width.
                newPos.x = Mathf.Clamp(newPos.x, -2f + halfSize.x, 2f - halfSize.x);
                // Measured after clamping, so it is 0 when the ship is pressed against an edge.
                deltaX = newPos.x - transform.position.x;
                transform.position = newPos;

                // shoot - O button on OUYA controller
                bool btn_O = OuyaSDK.OuyaInput.GetButtonDown(0, OuyaSDK.OuyaController.BUTTON_O);
                if (btn_O)
                {
                    Shoot();
                }

                // shoot - R2 trigger on OUYA controller (simulate only one shot per press)
                float currRTValue = OuyaSDK.OuyaInput.GetAxisRaw(0, OuyaSDK.OuyaController.AXIS_R2);
                // Rising-edge test: fires once when the trigger passes 0.5, then not again until
                // it drops back below.
                if (prevRTValue < 0.5f && currRTValue >= 0.5f)
                {
                    Shoot();
                }
                prevRTValue = currRTValue;
            }

            // invincible - after player respawned
            if (state == INVICIBLE)
            {
                timer += Time.deltaTime;
                // Flicker: ship and thruster show only when the whole milliseconds elapsed are a
                // multiple of 4 and are cleared otherwise.
                if (((int)(timer * 1000f) % 4) == 0)
                {
                    p_SpriteRenderer.color = Color.white;
                    thruster_SpriteRenderer.color = Color.white;
                }
                else
                {
                    p_SpriteRenderer.color = Color.clear;
                    thruster_SpriteRenderer.color = Color.clear;
                }
                
                // After 1 s the ship is solid and ACTIVE again, and in EASY mode the shield
                // refills to maxShield, which may have grown on the death just before.
                if (timer >= 1f)
                {
                    p_SpriteRenderer.color = Color.white;
                    thruster_SpriteRenderer.color = Color.white;
                    state = ACTIVE;
                    timer = 0f;

                    if (Game.s_Mode == ModeType.EASY)
                    {
                        shield = maxShield;
                        shieldObject.SetActive(true);

                        hud.UpdateShieldInfo(shield);
                    }
                }
            }

            // dead - after player destroyed
            if (state == DEAD)
            {
                // While DEAD the timer runs and a life is spent once it reaches 1 s; a respawn
                // happens only if lives remain, and lives stops at -1, which ends the game.
                timer += Time.deltaTime;
                if (timer >= 1f && lives >= 0)
                {
                    lives--;                
                    if (lives > 0)
                    {
                        hud.SubtractLife();              
                        AudioManager.instance.PlaySound2D("respawn");
                        // Respawn recentres the ship horizontally at its old height and shows
                        // again the sprite hidden by KillSequence and the thruster hidden by Kill.
                        transform.position = new Vector3(0f, transform.position.y);
                        p_SpriteRenderer.enabled = true;
                        thruster_SpriteRenderer.enabled = true;
                        state = INVICIBLE;
                        timer = 0f;
                    }
                }
            }
        }
    }

    private void Shoot()
    {
        // The in-flight limit is 2 * numShots + 1: 3 shots at level 1, 5 at level 2, 7 at level 3.
        // It is checked once before the volley, so a volley that starts under the limit is spawned
        // whole.
        if (shotCount < ((numShots * 3) - (numShots - 1)))
        {
            AudioManager.instance.PlaySound2D("blast2");
            // Level 1 fires one shot from the nose; level 2 fires two shots 0.133 units to either
            // side at half height; level 3 fires both of those plus the nose shot. Every shot
            // subscribes ShotDied so shotCount falls when it is destroyed.
            switch (numShots)
            {
                case 1:
                    ////////////////////////////////
                    // 1st row
                    ////////////////////////////////
                    shotCount += 1;
                    GameObject shotObj1 = Instantiate(shotPrefeb, transform.position + new Vector3(0f, halfSize.y), transform.rotation);
                    shotObj1.GetComponent<ShotController>().OnDeath += ShotDied;
                    break;
                case 2:
                    ////////////////////////////////
                    // 2 shots 
                    ////////////////////////////////
                    // 1st row - 1st shot
                    ////////////////////////////////
                    shotCount += 1;
                    shotObj1 = Instantiate(shotPrefeb, transform.position + new Vector3(-0.133f, halfSize.y / 2), transform.rotation);
                    shotObj1.GetComponent<ShotController>().OnDeath += ShotDied;

                    ////////////////////////////////
                    // 1st row - 2nd shot
                    ////////////////////////////////
                    shotCount += 1;
                    GameObject shotObj2 = Instantiate(shotPrefeb, transform.position + new Vector3(0.133f, halfSize.y / 2), transform.rotation);
                    shotObj2.GetComponent<ShotController>().OnDeath += ShotDied;
                    break;             
               case 3:
                    ////////////////////////////////
                    // 3 shots 
                    ////////////////////////////////
                    // 1st row - 1 shot
                    ////////////////////////////////
                    shotCount += 1;
                    shotObj1 = Instantiate(shotPrefeb, transform.position + new Vector3(0f, halfSize.y), transform.rotation);
                    shotObj1.GetComponent<ShotController>().OnDeath += ShotDied;

                    ////////////////////////////////
                    // 2nd row - 2 shots
                    ////////////////////////////////
                    // 1st shot
                    shotCount += 1;
                    shotObj1 = Instantiate(shotPrefeb, transform.position + new Vector3(-0.133f, halfSize.y / 2), transform.rotation);
                    shotObj1.GetComponent<ShotController>().OnDeath += ShotDied;

                    ////////////////////////////////
                    // 2nd shot
                    shotCount += 1;
                    shotObj2 = Instantiate(shotPrefeb, transform.position + new Vector3(0.133f, halfSize.y / 2), transform.rotation);
                    shotObj2.GetComponent<ShotController>().OnDeath += ShotDied;
                    break;
                default:
                    break;
            }        
        }
    }

    public int getNumShots()
    {
        return numShots;
    }

    private void ShotDied()
    {
        shotCount--;
    }

    /// <summary>
    /// Starts the 1 s glow and raises the shot level, capped at 3; a fourth pickup only replays the
    /// glow.
    /// </summary>
    public void powerUpShots()
    {
        powerUpRoutine = RunPowerUp();
        StartCoroutine(powerUpRoutine);

        numShots++;
        if (numShots > 3)
        {
            numShots = 3;
        }
    }

    /// <summary>
    /// Shows the glow effect and plays the sound for one second, then hides it.
    /// </summary>
    private System.Collections.IEnumerator RunPowerUp()
    {
        powerUpEffect.SetActive(true);
        AudioManager.instance.PlaySound2D("powerup");
        yield return new WaitForSeconds(1f);
        powerUpEffect.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Enemy shots only count while ACTIVE; during the invincible window and while dead they
        // pass through and are not destroyed here.
        if (state == ACTIVE)
        {
            EnemyShotController enemyShot = other.GetComponent<EnemyShotController>();
            if (enemyShot != null)
            {
                // easy game mode have shield functionality
                if (Game.s_Mode == ModeType.EASY)
                {
                    // With maxShield 1, the first hit takes shield to 0 and breaks the shield
                    // graphic. The second hit takes it to -1, which kills the ship and raises
                    // maxShield to 2 for the respawn.
                    shield -= 1;
                    if (shield < 0)
                    {
                        // more shield in an easy mode game after each death
                        shield = 0;
                        maxShield++;
                        Kill();
                    }
                    else
                    {
                        AudioManager.instance.PlaySound2D("shieldhit");
                        if (shield == 0)
                        {
                            AudioManager.instance.PlaySound2D("break");

                            ParticleSystem breakObj = Instantiate(shieldBreakPrefab, transform.position, transform.rotation);
                            // The break particles are removed after their start lifetime.
                            Destroy(breakObj.gameObject, breakObj.main.startLifetimeMultiplier);

                            shieldObject.SetActive(false);
                        }
                        else
                        {
                            // A hit that leaves charge remaining plays the shield's Hit animation
                            // instead.
                            shieldObject.GetComponent<Animator>().SetTrigger("Hit");
                        }

                        hud.UpdateShieldInfo(shield);

                        Game.shakeRadius = 0.05f;
                    }
                }
                else // hard game mode
                {
                    Kill();
                }

                // The enemy shot is consumed whether it killed the ship or only hit the shield;
                // the return skips the power-up check.
                enemyShot.DestroyShot();
                return;
            }
        }

        PowerUp powerUp = other.GetComponent<PowerUp>();
        // Power-ups are taken while ACTIVE or INVICIBLE; isCollected stops one that is still
        // playing its collect animation from being taken twice.
        if (state != DEAD && powerUp != null && !powerUp.isCollected)
        {
            powerUpShots();
            powerUp.DestroyPowerUp(true);
        }
    }

    /// <summary>
    /// Enters DEAD at once so input stops from the next frame, drops the shot level to 1 and hides
    /// the thruster; the glow coroutine is stopped only while the glow is showing.
    /// </summary>
    private void Kill()
    {
        state = DEAD;
        timer = 0f;
        numShots = 1;
        thruster_SpriteRenderer.enabled = false;
        if (powerUpEffect.activeSelf)
        {
            StopCoroutine(powerUpRoutine);
            powerUpEffect.SetActive(false);
        }
        StartCoroutine(KillSequence());
    }

    /// <summary>
    /// Swells the ship by 0.05 of its scale per frame, scaled by timeScale, until 1.25, about five
    /// frames at normal speed. It then fires OnDeath, plays the explosion, hides the sprite and
    /// restores the original scale for the respawn. Update's DEAD timer runs meanwhile, since Kill
    /// already changed the state.
    /// </summary>
    private System.Collections.IEnumerator KillSequence()
    {
        float scale = 1f;
        Vector3 baseScale = transform.localScale;
        while (scale < 1.25f)
        {
            scale += 0.05f * Time.timeScale;
            transform.localScale = baseScale * scale;
            yield return null;
        }

        if (OnDeath != null)
        {
            OnDeath();
        }
        AudioManager.instance.PlaySound2D("explode2");
        Instantiate(explosionPrefab, transform.position, transform.rotation);
        p_SpriteRenderer.enabled = false;
        transform.localScale = baseScale;
    }

    /// <summary>
    /// Switches the thruster's animator between its normal and full_throttle states.
    /// </summary>
    public void SetFullThrottle(bool value)
    {
        thruster_SpriteRenderer.GetComponent<Animator>().SetBool("full_throttle", value);
    }
}
