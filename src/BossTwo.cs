/*
 * Runs a two-form boss fight as a chain of coroutines, while Update applies a decaying horizontal
 * velocity every frame. The intro flies in along two curves. DodgeAndFirePhase then alternates
 * four-shot seeker bursts with sidestepping player shots until hits fall to 15. A one-off form
 * change hands off to a loop in which TeleportingPhase and SpreadFirePhase each start the other.
 * Phases steer movement only through the shared velocity, dodge and gun fields, which Update also
 * resets when the boss reaches a side wall.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class BossTwo : BossController
{
    private float maxMoveSpeed;
    /// <summary>
    /// Horizontal speed in units per second. Phases add to it, and Update applies it, then eases it
    /// 0.2 toward zero each frame.
    /// </summary>
    private float velocity;

    /// <summary>
    /// Shared countdown used three ways: the spacing between burst shots, the dodge window before
    /// the next burst, and the volley interval in SpreadFirePhase.
    /// </summary>
    private float gunTimer;

    private bool shooting;
    private int shotsFired;

    private bool dodging;
    private float dodgeTimer;
    private float dodgeDir;

    /// <summary>
    /// Counts every shot hit in every phase but is reset only when SpreadFirePhase starts, so it
    /// limits the hits taken per spread phase.
    /// </summary>
    private int hitsTaken;

    private CircleCollider2D b_Collider;

    //Intro Phase
    public AnimationCurve introXCurve;
    public AnimationCurve introYCurve;
    private Vector2 startPoint;
    private Vector2 endPoint;

    //Dogde and Fire Phase
    public LayerMask playerShotMask;
    public Gun seekerGun;

    //Form Transition
    public Sprite secondFormSprite;
    public GameObject formTransition;

    //Teleporting Phase
    public MeshRenderer teleportRenderer;
    private float alphaCutoff;

    //Spreadfire Phase
    public Gun[] spreadShots;

    void Start()
    {
        startPoint = new Vector2(-2.5f, 3.0f);
        endPoint = new Vector2(0, 1);

        b_SpriteRenderer = GetComponent<SpriteRenderer>();
        baseColor = b_SpriteRenderer.color;
        b_Collider = GetComponent<CircleCollider2D>();

        transform.position = startPoint;
        hits = 30;
        maxMoveSpeed = 1.5f;
        velocity = 0;
        gunTimer = 2.0f;
        shooting = false;
        shotsFired = 0;
        dodging = false;
        dodgeDir = 0;
        dodgeTimer = 0;

        StartCoroutine(IntroPhase());
    }

    /// <summary>
    /// Moves by velocity; x is clamped to ±1.5 and reaching a wall cancels the dodge.
    /// </summary>
    void Update()
    {
        Vector3 pos = transform.position;
        Vector3 newPos = new Vector3(pos.x + (Time.deltaTime * this.velocity), pos.y);
        if(newPos.x < -1.5f)
        {
            newPos.x = -1.5f;
            this.velocity = 0;
            dodging = false;
            dodgeTimer = 0;
            dodgeDir = 0;
        }
        else if(newPos.x > 1.5f)
        {
            newPos.x = 1.5f;
            this.velocity = 0;
            dodging = false;
            dodgeTimer = 0;
            dodgeDir = 0;
        }
        transform.position = newPos;


        // The decay is a fixed 0.2 per frame, not scaled by time, so a full speed of 1.5 dies out
        // in 8 frames.
        if(this.velocity > 0)
        {
            this.velocity -= 0.2f;

            if(this.velocity <= 0)
            {
                this.velocity = 0;
            }
        }
        else if(this.velocity < 0)
        {
            this.velocity += 0.2f;

            if(this.velocity >= 0)
            {
                this.velocity = 0;
            }
        }
    }

    IEnumerator IntroPhase()
    {
        float speedMultiplier = 1.0f; //The lower the number the longer the travel time.
        float percent = 0;

        while (percent <= 1)
        {
            percent += Time.deltaTime * speedMultiplier;
            float xPos = Mathf.Lerp(startPoint.x, endPoint.x, introXCurve.Evaluate(percent));
            float yPos = Mathf.Lerp(startPoint.y, endPoint.y, introYCurve.Evaluate(percent));
            transform.position = new Vector3(xPos, yPos);
            yield return null;
        }

        // Zeroed so that the dodge branch's countdown trips on the first frame and the first burst
        // begins about 0.1 s after arrival.
        gunTimer = 0;

        StartCoroutine(DodgeAndFirePhase());
    }

    IEnumerator DodgeAndFirePhase()
    {
        RaycastHit2D[] shotHits;
        // This phase ends when the boss health falls to 15.
        while (hits > 15)
        {
            //Shooting phase.
            if (shooting)
            {
                gunTimer -= Time.deltaTime;

                if (gunTimer <= 0)
                {
                    seekerGun.Shoot(transform.position);
                    this.shotsFired++;
                    if (this.shotsFired >= 4)
                    {
                        // After the fourth shot the boss gets a 3 s dodge window. dodging is set
                        // with dodgeDir 0, so no new dodge can start for 0.25 s and the boss stays
                        // put right after a burst.
                        shooting = false;
                        this.gunTimer = 3.0f;
                        dodging = true;
                        dodgeTimer = 0.25f;
                        dodgeDir = 0;
                    }
                    else
                    {
                        gunTimer = 0.075f;
                    }
                }
            }
            else //Dodging phase.
            {
                // Looks for player shots in a circle of radius 0.75 swept 1.5 units below the
                // boss. Only the first hit steers the dodge.
                shotHits = Physics2D.CircleCastAll(transform.position, 0.75f, Vector2.down, 1.5f, playerShotMask);
                if (!dodging && shotHits.Length > 0)
                {
                    dodging = true;
                    dodgeTimer = 0.2f;

                    //Check look at (0.4 distance) so that it doesnt just move into a shot
                    float lookAt = transform.position.x - shotHits[0].point.x;
                    // Normally the boss moves away from the shot, by the sign of boss x minus shot
                    // x. Near a wall, with the shot close on the open side, the direction flips so
                    // the boss is not pushed into the wall. Example: boss at 1.4 and shot at 1.2
                    // give lookAt 0.2 and dodgeDir -0.6, so it heads left.
                    if(transform.position.x > 1.25f && lookAt > 0f && lookAt < 0.4f)
                    {
                        dodgeDir = -Mathf.Sign(transform.position.x - shotHits[0].point.x) * 0.6f;
                    }
                    else if(transform.position.x < -1.25f && lookAt < 0f && lookAt > -0.4f)
                    {
                        dodgeDir = -Mathf.Sign(transform.position.x - shotHits[0].point.x) * 0.6f;
                    }
                    else
                    {
                        dodgeDir = Mathf.Sign(transform.position.x - shotHits[0].point.x) * 0.6f;
                    }
                    // On the frame a dodge starts, only the clamp runs. dodgeDir is first added on
                    // the next frame, netting +0.4 per frame against Update's 0.2 decay until the
                    // 1.5 cap.
                    this.velocity = Mathf.Clamp(this.velocity, -maxMoveSpeed, maxMoveSpeed);
                }
                else
                {
                    velocity += dodgeDir;
                    velocity = Mathf.Clamp(velocity, -maxMoveSpeed, maxMoveSpeed);

                    dodgeTimer -= Time.deltaTime;
                    if (dodgeTimer <= 0)
                    {
                        dodging = false;
                        dodgeTimer = 0;
                        dodgeDir = 0;
                    }
                }

                gunTimer -= Time.deltaTime;
                if (gunTimer <= 0)
                {
                    gunTimer = 0.1f;
                    shooting = true;
                    shotsFired = 0;
                }
            }
            yield return null;
        }
        StartCoroutine(FormTransitionPhase());
    }

    IEnumerator FormTransitionPhase()
    {
        b_SpriteRenderer.sprite = secondFormSprite;
        AudioManager.instance.PlaySound2D("explode1");
        formTransition.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        formTransition.SetActive(false);
        StartCoroutine(TeleportingPhase(1.0f));
    }

    IEnumerator TeleportingPhase(float duration)
    {
        // Each half, fade out and fade in, takes duration/2 seconds, which is 0.5 s each for a
        // duration of 1.0.
        float speed = 1 / (duration / 2);
        float percent = 0;

        // Rerolls until the target is at least 1 unit away. The box is 3 units wide, so such a
        // point always exists.
        Vector3 newPosition = new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(0.5f, 1.5f));
        while((transform.position - newPosition).magnitude < 1)
            newPosition = new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(0.5f, 1.5f));

        teleportRenderer.GetComponentInChildren<ParticleSeek>().targetPosition = newPosition;

        // Hiding the sprite and disabling the collider keep shots from hitting the boss while only
        // the teleport effect is shown.
        b_SpriteRenderer.enabled = false;
        b_Collider.enabled = false;
        AudioManager.instance.PlaySound2D("teleport");
        alphaCutoff = 0f;
        teleportRenderer.material.SetFloat("_Cutoff", alphaCutoff);
        teleportRenderer.gameObject.SetActive(true);

        while (percent <= 1)
        {
            percent += Time.deltaTime * speed;
            alphaCutoff = percent;
            alphaCutoff = Mathf.Clamp(alphaCutoff, 0, 1);
            teleportRenderer.material.SetFloat("_Cutoff", alphaCutoff);

            yield return null;
        }

        percent = 0;
        transform.position = newPosition;
        alphaCutoff = 1f;
        teleportRenderer.material.SetFloat("_Cutoff", alphaCutoff);
        // The cutoff stays at 1 for one frame after the move, because this loop yields before
        // stepping. The effect then fades back in at the new spot.
        while (percent <= 1)
        {
            yield return null;
            percent += Time.deltaTime * speed;
            alphaCutoff = 1 - percent;
            alphaCutoff = Mathf.Clamp(alphaCutoff, 0, 1);
            teleportRenderer.material.SetFloat("_Cutoff", alphaCutoff);
        }
        teleportRenderer.gameObject.SetActive(false);
        b_SpriteRenderer.enabled = true;
        b_Collider.enabled = true;

        StartCoroutine(SpreadFirePhase());
    }

    IEnumerator SpreadFirePhase()
    {
        shooting = true;
        shotsFired = 0;
        gunTimer = 0;
        hitsTaken = 0;

        // Volleys fire at 0, 0.75 and 1.5 s, and the break follows in the same frame as the third.
        // Five hits taken, or hits reaching 0, also end the loop, and every exit starts
        // TeleportingPhase.
        while (hits > 0 && hitsTaken < 5)
        {
            if (shooting)
            {
                gunTimer -= Time.deltaTime;

                if (gunTimer <= 0)
                {
                    for(int i = 0; i < spreadShots.Length; i++)
                    {
                        spreadShots[i].Shoot(transform.position, 3);
                    }

                    gunTimer = 0.75f;
                    shotsFired++;
                }

                if(shotsFired >= 3)
                {
                    break;
                }
            }
            yield return null;
        }
        StartCoroutine(TeleportingPhase(1.0f));
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        ShotController s = other.GetComponent<ShotController>();

        if(s != null)
        {
            Hit(1);
            hitsTaken++;
            s.DestroyShot();
        }
    }
}
