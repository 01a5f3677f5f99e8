/*
 * Drives a destructible enemy part that fires its gun at random intervals. Each player shot costs
 * one of 15 hit points, adds 5 to the score and flashes the sprite white. At zero hit points it
 * swells, explodes and deactivates.
 */
using UnityEngine;
using System.Collections;

public class WingControl : MonoBehaviour {

	public ParticleSystem explosionPrefab;

	public Gun gun;
    SpriteRenderer w_SpriteRenderer;
    Color baseColor;

	int hits = 15;
	float shotTimer;

    // Use this for initialization
    void Start () {

        w_SpriteRenderer = GetComponent<SpriteRenderer>();
        baseColor = w_SpriteRenderer.color;
        // The first shot comes 3 seconds in; later gaps are random between 1 and 3 seconds.
        shotTimer = 3;
	}
	
	// Update is called once per frame
	void Update () {

		shotTimer -= Time.deltaTime;

		if (shotTimer < 0) {

			gun.Shoot(transform.position);
			shotTimer = 1f + Random.value * 2;
		}
	}

    void OnTriggerEnter2D (Collider2D other) {
		if (other.tag == "Player Shot") {

			Hit (1);
			// The shot is destroyed even when Hit ignores it during the death swell.
			other.GetComponent<ShotController> ().DestroyShot ();

		}
	}

	void Hit (int damage) {

		// A hit during the death swell does nothing more.
		if (hits <= 0) {
			return;
		}

		AudioManager.instance.PlaySound2D("hit");

		hits -= damage;

		Game.IncScore(5);

        StartCoroutine(Flash(0.1f));

		if (hits <= 0) {
			StartCoroutine (KillSequence ());
		}
	}

    IEnumerator Flash (float speed) {

        // Example: speed 0.1 gives flashSpeed 10, so the fade from white back to the base colour
        // lasts about 0.1 seconds.
        float flashSpeed = 1 / speed;

        float percent = 0;

        while (percent <= 1) {

            percent += Time.deltaTime * flashSpeed;

            Color newColor = Color.Lerp(Color.white, baseColor, percent);
            w_SpriteRenderer.color = newColor;

            yield return null;
        }

        w_SpriteRenderer.color = baseColor;
    }

	IEnumerator KillSequence () {
		float scale = 1f;

		Vector3 baseScale = transform.localScale;
		while (scale < 1.25f) {
			// Grows by 5% of the base size per frame at normal time scale, so the swell to 125%
			// takes about five frames.
			scale += 0.05f * Time.timeScale;
			transform.localScale = baseScale * scale;
			yield return null;
		}

		AudioManager.instance.PlaySound2D ("explode1");
		Instantiate(explosionPrefab, transform.position, transform.rotation);

		gameObject.SetActive (false);
	}
}
