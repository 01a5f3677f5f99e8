/*
 * Grows an explosion sprite from 1 to about 1.25 times its scale and then schedules the object's
 * destruction after the particle system's start lifetime. It then keeps growing the sprite to 1.5
 * while fading it out, and finally hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleController : MonoBehaviour
{
	public SpriteRenderer blast;
	private void Start()
	{
		StartCoroutine(ExplosionSequence());
	}

	private IEnumerator ExplosionSequence()
	{
		float scale = 1f;
		Vector3 baseScale = blast.transform.localScale;
		while (scale < 1.25f)
		{
			// The steps are taken per frame and scaled by timeScale, so a paused game freezes the
			// effect.
			scale += 0.05f * Time.timeScale;
			blast.transform.localScale = baseScale * scale;
			yield return null;
		}
		Destroy(this.gameObject, this.gameObject.GetComponent<ParticleSystem>().main.startLifetimeMultiplier);

		float alpha = 1f;
		while (scale < 1.5f)
		{
			scale += 0.05f * Time.timeScale;
			alpha -= 0.2f * Time.timeScale;
			if (alpha < 0f)
			{
				alpha = 0f;
			}
			blast.transform.localScale = baseScale * scale;
			blast.color = new Color(1f, 1f, 1f, alpha);
			yield return null;
		}
		blast.enabled = false;
	}
}
