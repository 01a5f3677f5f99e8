using System;
using System.Collections;
using UnityEngine;

public class Enemy : MonoBehaviour
{
	public ParticleSystem explosionPrefab;
	public int type;

	[HideInInspector]
	public int health = 1;

	public Gun[] guns;

	[HideInInspector]
	public float moveSpeed = 5f;
	private float shotTimer;

	public float travelTime { get; private set; }
	public bool isDead { get; private set; }

	private int timesKilled = 0;
	private SpriteRenderer e_SpriteRenderer;
	private float e_PixelsPerUnit;
	public event Action<Enemy> OnDeath;
	private Color baseColor;

	/// <summary>
	/// Enemies begin counted as dead, so a pooled enemy is not counted alive until Initalize runs.
	/// </summary>
	private void Awake()
	{
		// initalize components on dead enemies
		if (e_SpriteRenderer == null)
		{
			e_SpriteRenderer = GetComponent<SpriteRenderer>();
			e_PixelsPerUnit = e_SpriteRenderer.sprite.pixelsPerUnit;
		}
		isDead = true;
	}

	public void Initalize(CatmullRomSpline path, float speed, int hits)
	{
		// set position and statistics to defaults
		travelTime = 0f;
		transform.position = path.PositionAt(travelTime);
		moveSpeed = speed;
		health = hits;
		isDead = false;
		OnDeath = null;
		// The first shot comes between 0.5 and 1.5 s after spawning, which staggers the opening
		// volley of a wave.
		shotTimer = 0.5f + UnityEngine.Random.value; // delay between 0.5 and 1.5s

		// initalize components in case of first time starting
		if (e_SpriteRenderer == null)
		{
			e_SpriteRenderer = GetComponent<SpriteRenderer>();
			e_PixelsPerUnit = e_SpriteRenderer.sprite.pixelsPerUnit;
		}

		// set color to represent hit points left
		baseColor = EnemyManager.s_EnemyColors[health];
		e_SpriteRenderer.color = baseColor;

		// enable sprite renderer
		e_SpriteRenderer.enabled = true;
	}

	/// <summary>
	/// Survivors keep their remaining health, so a damaged enemy carries it into the next wave.
	/// </summary>
	public void Initalize(CatmullRomSpline path, float speed)
	{
		Initalize(path, speed, health);
	}

	private void Update()
	{
		if(!isDead)
		{
			// update shot timer
			shotTimer -= Time.deltaTime;

			// only allow guns to shoot when shot timer is over and the enemy is in the view of the screen
			if (shotTimer < 0f && transform.position.x < 1.8f && transform.position.x > -1.8f)
			{
				foreach (Gun gun in guns)
					gun.Shoot(transform.position);

				// set a new timer, type 4 enemies wait slightly longer
				if (type == 4)
					shotTimer = 0.6f + UnityEngine.Random.value * 2f; // delay between 0.6 and 2.6s
				else
					shotTimer = 0.5f + UnityEngine.Random.value * 2f; // delay between 0.5 and 2.5s
			}
		}
	}

	/// <summary>
	/// Advances travelTime, the spline parameter from 0 to 1, at a steady on-screen speed.
	/// </summary>
	public void UpdatePosition(CatmullRomSpline path)
	{
		if (travelTime < 1f)
		{
			// calculate derivative at this point on the path
			Vector3 derivative = path.DerivativeAt(travelTime);

			// determine where on the path the before next update call
			travelTime += Time.deltaTime * (moveSpeed / e_PixelsPerUnit) / derivative.magnitude;
			if (travelTime >= 1f)
			{
				// Clamped so an enemy stops at the end of its path; isWaveComplete checks for
				// travelTime reaching 1.
				travelTime = 1f;
			}

			// set position
			transform.position = path.PositionAt(travelTime);
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		ShotController shot = other.GetComponent<ShotController>();
		// The dead check stops shots from hitting an enemy that is still playing its death
		// animation.
		if (shot != null && !isDead)
		{
			Hit(1);
			shot.DestroyShot();
		}
	}

	private void Hit(int damage)
	{
		AudioManager.instance.PlaySound2D("hit");

		// reduce health by damage
		health -= damage;

		// flash the white color on the enemy
		StartCoroutine(Flash(0.1f));

		// calculate if the enemy is dead or just recently hit
		if (health <= 0)
		{
			Kill();
		} else
		{
			// update enemy's color to the new health
			baseColor = EnemyManager.s_EnemyColors[health];
		}
	}

	private void Kill()
	{
		// perform kill sequence
		isDead = true;
		timesKilled += 1;
		// Subscribers run before the death animation, while the enemy is still in place and
		// visible.
		if (OnDeath != null) OnDeath(this);
		StartCoroutine(KillSequence());
	}

	public bool NextType()
	{
		// enemies change to their next form after being killed twice
		return (timesKilled >= 2);
	}

	private IEnumerator KillSequence()
	{
		// make enemy grow 25%
		float scale = 1f;
		Vector3 baseScale = transform.localScale;
		while(scale < 1.25f)
		{
			// Steps are per frame and scaled by timeScale, so growth pauses at timeScale 0 and
			// takes about 5 frames at normal speed.
			scale += 0.05f * Time.timeScale;
			transform.localScale = baseScale * scale;
			yield return null;
		}

		// play explode sound and particle sequence
		AudioManager.instance.PlaySound2D("explode1");
		Instantiate(explosionPrefab, transform.position, transform.rotation);

		// hide enemy until next wave begins
		e_SpriteRenderer.enabled = false;
		// reset enemy size back to normal
		transform.localScale = baseScale;
	}

	private IEnumerator Flash(float speed)
	{
		// speed is how long the effect takes (the sprite flashes white to the normal color)
		float flashSpeed = 1f / speed;
		float percent = 0f;
		while (percent <= 1f)
		{
			percent += (Time.deltaTime * flashSpeed);
			Color newColor = Color.Lerp(Color.white, baseColor, percent);
			e_SpriteRenderer.color = newColor;
			yield return null;
		}
		// Lands exactly on baseColor, since percent can overshoot 1 on the last frame.
		e_SpriteRenderer.color = baseColor;
	}
}
