/*
 * Moves an enemy shot each frame along direction, scaled by speed over the sprite's pixels per
 * unit, grows it to its prefab size, and destroys it once it passes the screen bounds. Rockets
 * speed up and drift horizontally toward the player, lasers only speed up, and each player shot it
 * touches is destroyed and enlarges it.
 */
using UnityEngine;

public class EnemyShotController : MonoBehaviour
{
	// types of shots
	public enum Type { Normal, Rocket, Laser, Charge };
	public Type type;
	public float speed;
	
	private Vector3 halfSize;

	[HideInInspector]
	public Vector3 direction;

	private float s_PixelsPerUnit;
	private SpriteRenderer s_SpriteRenderer;

	private float baseScale;
	private float scale;
	private float powScale;

	private void Start()
	{
		// initalize components
		s_SpriteRenderer = GetComponent<SpriteRenderer>();
		halfSize = s_SpriteRenderer.bounds.extents;
		s_PixelsPerUnit = s_SpriteRenderer.sprite.pixelsPerUnit;

		// adjust speed if the player is on easy mode (easy --> 1/1.25, normal --> 1/1)
		if (Game.s_Mode == ModeType.EASY)
			speed /= 1.25f;

		// rockets start at half speed
		if (type == Type.Rocket)
			speed /= 2;

		baseScale = transform.localScale.x;
		// Starts 2 units below the prefab scale; Update adds baseScale per second, so a baseScale
		// of 4 starts at 2 and reaches full size after half a second.
		scale = baseScale - 2f;
		powScale = 0f;
		transform.localScale = Vector3.one * scale;
	}

	private void Update()
	{
		if(type == Type.Rocket)
		{
			speed += 0.1f;
			if (Game.player.transform.position.x > transform.position.x)
			{
				direction.x += 0.01f;
			} 
			else if (Game.player.transform.position.x < transform.position.x)
			{
				direction.x -= 0.01f;
			}
		}
		else if (type == Type.Laser)
		{
			speed += 0.2f;
		}

		// increase size until max size is reached
		scale += Time.deltaTime * baseScale;
		if (scale >= baseScale)
		{
			scale = baseScale;
		}
		transform.localScale = Vector3.one * (scale + powScale);

		Vector3 shotDirection = direction * speed / s_PixelsPerUnit;
		// The step scales with timeScale rather than deltaTime, so distance is per frame and a
		// zero timeScale freezes the shot.
		transform.position = transform.position + shotDirection * Time.timeScale;

		// destroy object when off screen
		if (transform.position.y - halfSize.y > 2.5f || transform.position.y + halfSize.y < -2.5f || transform.position.x - halfSize.x > 2f || transform.position.x + halfSize.x < -2f)
		{
			DestroyShot();
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		ShotController shot = other.GetComponent<ShotController>();
		if (shot != null)
		{
			powScale++;
			shot.DestroyShot();
		}
	}

	public void DestroyShot()
	{
		Destroy(gameObject);
	}
}
