/*
 * Drives the Animator's "Hit" bool: HitStart sets it only when unset, HitEnd clears it.
 */
using UnityEngine;

public class EnergyShield : MonoBehaviour
{
	private Animator shieldAnimator;

	private void Awake()
	{
		shieldAnimator = GetComponent<Animator>();
	}

	public void HitStart()
	{
		if (!shieldAnimator.GetBool("Hit"))
			shieldAnimator.SetBool("Hit", true);
	}

	public void HitEnd()
	{
		shieldAnimator.SetBool("Hit", false);
	}
}
