using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
[RequireComponent(typeof(Animator))]
public class FirstBoss : BossController
{
	/// <summary>
	/// Starts off to the right of the screen and strafes in.
	/// </summary>
	private Vector3 startPoint = new Vector3(3f, 1f);

	private float maxMoveSpeed;
	private float velocity;

	private float gunTimer;

	private bool fullCharge;
	private Animator animController;

	public Animator animThruster;
	public Gun regularGun;
	public Gun chargeGun;

	public AnimationCurve knockbackCurve;
	public AnimationCurve thrustforwardCurve;

	private void Start()
	{
		// initalize components
		b_SpriteRenderer = GetComponent<SpriteRenderer>();
		baseColor = b_SpriteRenderer.color;
		animController = GetComponent<Animator>();

		// set starting position right of screen
		transform.position = startPoint;

		// set up values
		hits = 20;
		maxMoveSpeed = 2;
		velocity = 0;
		gunTimer = 0.3f;

		// start first phase
		StartCoroutine(StrafePhase());
	}

	private void Update()
	{
		// apply movement
		transform.position = new Vector3(transform.position.x + Time.deltaTime * velocity, transform.position.y);
		if (velocity > 0f)
		{
			// Velocity falls by 0.25 per frame toward zero, while the strafe loop adds 0.5 per
			// frame toward the player.
			velocity -= 0.25f;
			if (velocity <= 0f) velocity = 0f;	// stop when velocity reaches 0
		} else if (velocity < 0f)
		{
			velocity += 0.25f;
			if (velocity >= 0f) velocity = 0f;	// stop when velocity reaches 0
		}
	}

	private IEnumerator StrafePhase()
	{
		// move left and right to match the player's horizontal location
		while (transform.position.x > Game.player.transform.position.x + 0.1f || transform.position.x < Game.player.transform.position.x - 0.1f)
		{
			velocity += Mathf.Sign(Game.player.transform.position.x - transform.position.x) * 0.5f;
			velocity = Mathf.Clamp(velocity, -maxMoveSpeed, maxMoveSpeed);

			// handle timer for bullet delay
			gunTimer -= Time.deltaTime;
			if (gunTimer <= 0f)
			{
				if (transform.position.x > -2f && transform.position.x < 2f)
				{
					gunTimer = 0.4f;
					regularGun.Shoot(transform.position);
				}
			}

			yield return null;
		}

		// do the charge blast phase
		StartCoroutine(ChargeBlastPhase());
	}

	private IEnumerator ChargeBlastPhase()
	{
		float speedMultiplier = 1f;
		float percent = 0;

		// play charging animation
		fullCharge = false;
		animController.SetTrigger("Charge");
		AudioManager.instance.PlaySound2D("charge");

		// wait for the boss to charge up
		while (!fullCharge) yield return null;

		// play charge sound and shoot
		chargeGun.Shoot(transform.position, "blast3");

		// knockback effect
		float originalY = transform.position.y;
		while(percent <= 1f)
		{
			percent += Time.deltaTime * speedMultiplier;
			float yPos = originalY + knockbackCurve.Evaluate(percent);
			transform.position = new Vector3(transform.position.x, yPos);
			yield return null;
		}

		// thrust forward effect
		StartCoroutine(ThrustForward(speedMultiplier));
		// A short delay so the boss fires again soon after the blast.
		gunTimer = 0.1f;

		// repeat first phase
		StartCoroutine(StrafePhase());
	}

	private IEnumerator ThrustForward(float speedMultiplier)
	{
		float percent = 0;

		animThruster.SetBool("Full", true);
		float originalY = transform.position.y;

		// interpolate motion of sprite on thrust with a slide curve
		while (percent <= 1f)
		{
			percent += Time.deltaTime * speedMultiplier;
			float yPos = originalY - thrustforwardCurve.Evaluate(percent);
			transform.position = new Vector3(transform.position.x, yPos);
			yield return null;
		}

		animThruster.SetBool("Full", false);
	}

	public void SetFullCharge()
	{
		fullCharge = true;
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		ShotController shot = other.GetComponent<ShotController>();
		if (shot != null)
		{
			Hit(1);
			shot.DestroyShot();
		}
	}
}
