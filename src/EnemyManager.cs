using UnityEngine;
using System;

public class EnemyManager : MonoBehaviour
{
	public Enemy[] enemies;
	public GameObject[] enemyTypes;
	public Color[] enemyColors;

	public static Color[] s_EnemyColors;

	private float baseSpeed;
	private float speedModifier;

	private void Start()
	{
		// Copied into a static array so Enemy can look up colours without a reference to the
		// manager.
		s_EnemyColors = new Color[enemyColors.Length];
		for (int i = 0; i < enemyColors.Length; i++)
		{
			s_EnemyColors[i] = enemyColors[i];
		}

		if (Game.s_Mode == ModeType.EASY)
		{
			baseSpeed = 7f;
			speedModifier = 0.125f;
		} else
		{
			baseSpeed = 9f;
			speedModifier = 0.15f;
		}
	}

	public void UpdateEnemies(CatmullRomSpline path)
	{		
		// foreach enemy that is active
		for (int i = 0; i < enemies.Length; i++)
		{
			// Enemies are chained: each one activates the next once it has moved 0.5 units from
			// the path start, which spaces them out along the path.
			if (enemies[i].gameObject.activeSelf)
			{
				enemies[i].UpdatePosition(path);
			}

			// enable the next enemy if the current enemy's distance is at least 0.5 from the start of the path
			if (i != enemies.Length - 1 && !enemies[i + 1].gameObject.activeSelf)
			{
				Vector3 startOfPath = path.PositionAt(0f);
				if (Vector3.Distance(enemies[i].transform.position, startOfPath) >= 0.5f)
				{
					enemies[i + 1].gameObject.SetActive(true);
				}
			}
		}

	}

	public void StartNewWave(int stage, int wave, CatmullRomSpline path, Action<Enemy> onDeath)
	{
		// set new wave enemies, increases speed and health every new wave
		for (int i = 0; i < enemies.Length; i++)
		{
			// destroy old enemy then add new enemy type to list
			if (enemies[i].NextType())
			{
				// The next prefab is indexed by the current type, so enemyTypes[type] must be the
				// form that follows it.
				int nextType = enemies[i].type;
				Destroy(enemies[i].gameObject);
				GameObject enemy = Instantiate(enemyTypes[nextType]);
				enemy.transform.parent = this.transform;
				enemies[i] = enemy.GetComponent<Enemy>();
			}

			if (enemies[i].isDead)
			{
				// New health is 1 + (stage - 1) / 2 in integer division: stages 1 and 2 give 1,
				// stages 3 and 4 give 2.
				enemies[i].Initalize(path, EnemySpeed(stage, wave), 1 + (stage - 1) / 2);
			}
			else
			{
				enemies[i].Initalize(path, EnemySpeed(stage, wave));
			}
			// Initalize clears OnDeath first, so this handler is the only subscriber.
			enemies[i].OnDeath += onDeath;
			if (i != 0)
			{
				// Everything except the first enemy starts hidden; UpdateEnemies then releases
				// them one at a time.
				enemies[i].gameObject.SetActive(false);
			}
		}
	}

	public void StartNewStage(int stage, CatmullRomSpline path, Action<Enemy> onDeath)
	{
		// reset enemy wave to a new type
		for (int i = 0; i < enemies.Length; i++)
		{
			Destroy(enemies[i].gameObject);
			// Stage numbers start at 1, so stage 1 uses enemyTypes[0].
			GameObject enemy = Instantiate(enemyTypes[stage - 1]);
			enemy.transform.parent = this.transform;
			enemies[i] = enemy.GetComponent<Enemy>();
			enemies[i].Initalize(path, EnemySpeed(stage, 1), 1 + (stage - 1) / 2);
			enemies[i].OnDeath += onDeath;
			if (i != 0)
			{
				enemies[i].gameObject.SetActive(false);
			}
		}
	}

	public float EnemySpeed(int stage, int wave)
	{
		// Wave adds a small amount and stage adds a whole unit, e.g. normal stage 2 wave 3 gives 9
		// + 0.3 + 1 = 10.3.
		return (baseSpeed + (speedModifier * (wave - 1) + (stage - 1)));
	}

	public int KillCount()
	{
		int kills = 0;
		for (int i = 0; i < enemies.Length; i++)
		{
			if (enemies[i].isDead) kills++;
		}
		return kills;
	}

	public bool EnemiesDead()
	{
		int isDeadCount = 0;
		for (int i = 0; i < enemies.Length; i++)
		{
			if (enemies[i].isDead) isDeadCount += 1;
		}
		// Assumes a wave of exactly five enemies.
		return (isDeadCount == 5);
	}

	public bool isWaveComplete()
	{
		// true if all enemies are dead
		if (EnemiesDead()) return true;

		bool allEnemiesFinsished = true;

		// if all enemies are either already dead or are dead/finished path
		for (int i = 0; i < enemies.Length; i++)
		{
			// A wave also ends once every surviving enemy has reached the end of its path.
			if (!enemies[i].isDead && enemies[i].travelTime < 1f)
			{
				allEnemiesFinsished = false;
			}
		}

		// wave is either partially complete or complete
		return (allEnemiesFinsished);
	}
}
