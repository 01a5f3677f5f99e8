/*
 * Runs the wave-and-stage loop of a run. Update first waits for the stage tally, then for a timed
 * intermission, and then calls NextWave. NextWave advances the wave, stage and boss counters,
 * loads or mirrors an enemy flight path and passes it to enemyManager. In normal waves
 * enemyManager is updated every frame until it reports completion, while boss waves play three
 * warnings and end through BossDied. EnemyDied and PlayerDied are callbacks that award points and
 * drop power-ups, and WaveComplete pays the wave bonus and restarts the intermission. Score
 * thresholds grant extra lives, and the game-over, trial and pause overlays freeze play by setting
 * Time.timeScale to 0.
 */
using UnityEngine;
using TMPro;
using static OuyaSDK;

public class Normal : MonoBehaviour
{
	private const int NORMAL = 0;
	private const int BOSS = 1;
	private int waveMode;

	public EnemyManager enemyManager;
	public Boss boss;
	public GameObject[] bossPrefabs;
	public PathManager pathManager;

	/// <summary>
	/// The current enemy route. LoadPath replaces it on odd waves and the even waves mirror it in
	/// place.
	/// </summary>
	CatmullRomSpline flightPath;
	
	
	/// <summary>
	/// The streak of consecutive perfect waves, which multiplies the perfect bonus.
	/// </summary>
	private int perfectCounter;
	/// <summary>
	/// Counts for the current stage that are passed to the stage tally and cleared when the stage
	/// advances.
	/// </summary>
	private int perfectCountTotal;
	private int powupCounter;
	/// <summary>
	/// Counts kills toward a power-up drop in easy or normal mode.
	/// </summary>
	private int powupKillCount;
	private int killCountTotal;
	/// <summary>
	/// The number of extra lives granted so far, which also selects the next score threshold to
	/// check.
	/// </summary>
	private int oneUps;

	private bool intermission;
	private float intermissionTimer;

	private float bossIntroTimer;
	private int warningCount;

	public StageTally stageTally;


	/// <summary>
	/// Static, so other classes can read the run's progress without a reference to this component.
	/// </summary>
	public static int wave;
	public static int stage;
	public static int bossIndex;

	public GameObject powerUpPrefab;

	public HUDController hud;

	public GameOver gameOver;

	public GameObject pauseOverlay;

	public TrialGameOver trialGameOver;
	public DemoGameOver demoGameOver;

	public GameObject hyperspaceOverlay;
	private void Start()
	{
		wave = 0;
		stage = 1;
		bossIndex = 0;

		hud.SetWaveText("Wave: " + wave.ToString());
		hud.SetStageText("Stage: " + stage.ToString());
		
		perfectCountTotal = 0;
		perfectCounter =  0;
		killCountTotal = 0;
		powupCounter = 0;
		powupKillCount = 0;
		oneUps = 0;
		waveMode = NORMAL;
		intermission = true;
		intermissionTimer = 2f;
		bossIntroTimer = 0f;
		warningCount = 0;


		Game.player.OnDeath += PlayerDied;
	}

	private void Update()
	{
		// Once either game-over screen is active, no input, wave logic or life awards run.
		if(!gameOver.gameObject.activeSelf && !demoGameOver.gameObject.activeSelf)
		{
			bool start = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_A);

			if(start)
			{
				// A timeScale of 0 also stalls every timer here that uses Time.deltaTime.
				if(Time.timeScale == 0f)
				{
					pauseOverlay.SetActive(false);
					Time.timeScale = 1f;
				}else{
					pauseOverlay.SetActive(true);
					Time.timeScale = 0f;
				}
			}

			if(stageTally.gameObject.activeSelf)
			{
				//wait until stage tally complete
			}else if(intermission){
				//Wait inter-wave intermission
				intermissionTimer -= Time.deltaTime;

				if (intermissionTimer <= 0f)
				{
					intermissionTimer = 0f;
					intermission = false;
					NextWave();
				}
			}else if(waveMode == NORMAL){
				enemyManager.UpdateEnemies(flightPath);

				if (enemyManager.isWaveComplete())
				{
					WaveComplete();
				}
			}else if(waveMode == BOSS){

				// NextWave sets bossIntroTimer to 1, so the first warning plays on the first boss
				// frame and the other two follow one second apart.
				if(warningCount < 3)
				{
					bossIntroTimer += Time.deltaTime;

					if (bossIntroTimer >= 1f)
					{
						warningCount++;
						AudioManager.instance.PlaySound2D("warning");
						Game.StartCombatText("WARNING!!!", Vector3.zero, 5);
						bossIntroTimer = 0f;
					}
				}
				// Only the scene's built-in boss is updated here, which is the one used when
				// bossIndex exceeds the prefab count. Spawned prefab bosses report their death
				// through OnDeath instead.
				if(bossIndex > bossPrefabs.Length){
					boss.UpdateBoss();
					
					if (boss.isDead)
					{
						BossDied();
					}
				}
			}

			
			// Each threshold requires the previous life to have been granted, so lives come in
			// order. A large score jump can grant several in one frame.
			if(Game.score >= 6000 && oneUps == 0)
			{
				AwardOneUp();
			}

			if(Game.score >= 15000 && oneUps == 1)
			{
				AwardOneUp();
			}

			if(Game.score >= 35000 && oneUps == 2)
			{
				AwardOneUp();
			}

			if(Game.score >= 80000 && oneUps == 3)
			{
				AwardOneUp();
			}

			

			// This branch runs every frame while lives are negative. Unpurchased copies get the
			// trial screen and purchased ones get the full game-over screen.
			if (Game.player.lives < 0)
			{
				if(PlayerPrefs.GetInt("purchased", 0) == 0)
				{
					trialGameOver.gameObject.SetActive(true);
					trialGameOver.SetGameOver(true);
					Time.timeScale = 0f;
				}else
				{
					gameOver.gameObject.SetActive(true);
					gameOver.Initialize(stage, wave, bossIndex, false);
					Time.timeScale = 0f;
				}
			}

			if (!OuyaInput.IsControllerConnected(0))
			{
				pauseOverlay.SetActive(true);
				Time.timeScale = 0f;
			}
		}
	}

	private void AwardOneUp()
	{
		AudioManager.instance.PlaySound2D("1up");
		oneUps++;
		Game.player.lives++;
		hud.AddLife();
		Game.StartCombatText("Extra Life Awarded!", new Vector3(0f, -0.667f, 0f), 2);
	}

	public void BossDied()
	{
		// The bonus grows by 50 per boss, e.g. bossIndex 3 gives 150 + 100 = 250.
		int bonusPoints = 150 + 50 * (bossIndex - 1);
		Game.IncScore(bonusPoints);
		Game.StartCombatText("Bonus " + bonusPoints + "pts.", Vector3.zero, 2);
		WaveComplete();
	}

	private void WaveComplete()
	{
		if (waveMode == NORMAL)
		{
			if (enemyManager.EnemiesDead())
			{
				Game.StartCombatText("Perfect", new Vector3(0f, 0.667f, 0f), 1);
			}
			// CalculateBonusPoints also updates the perfect streaks and may drop a power-up, so it
			// must run once per wave.
			int bonusPoints = CalculateBonusPoints();
			if (bonusPoints == 0)
			{
				Game.StartCombatText("No Bonus", Vector3.zero, 3);
			}
			else
			{
				Game.StartCombatText("+" + bonusPoints + " Bonus Points!", Vector3.zero, 0);
			}
			Game.IncScore(bonusPoints);
		}

		// Odd stages end after wave 10 and even stages end after boss wave 11. The hyperspace
		// overlay shows on every even stage except stage 10.
		if(stage % 2 == 1 && wave == 10)
		{
			stageTally.gameObject.SetActive(true);
			stageTally.Activate(Game.score, killCountTotal, perfectCountTotal, CalculateStageMultiplier(), Game.player.lives);
		}else if(stage % 2 == 0 && wave == 11)
		{
			stageTally.gameObject.SetActive(true);
			stageTally.Activate(Game.score, killCountTotal, perfectCountTotal, CalculateStageMultiplier(), Game.player.lives);
			if(stage != 10)
			{
				hyperspaceOverlay.SetActive(true);
			}
		}

		// The one-second intermission only starts counting after the tally closes.
		intermission = true;
		intermissionTimer = 1f;
	}

	private void NextWave()
	{
		// Waves 1 to 10 are normal, and wave 11 exists only as the boss wave of an even stage. Any
		// later value means the stage is over.
		wave++;
		if (wave > 10)
		{
			if(stage % 2 == 0 && wave == 11)
			{
				waveMode = BOSS;
				bossIndex++;

				if (bossIndex >= 6)
				{
					gameOver.gameObject.SetActive(true);
					gameOver.Initialize(stage, wave, bossIndex, false);
					Time.timeScale = 0f;
				}
				else
				{
					// Bosses 1 to bossPrefabs.Length are spawned from prefabs. Higher indexes
					// reuse the scene boss with the zero-based index.
					if (bossIndex <= bossPrefabs.Length)
					{
						GameObject b = Instantiate(bossPrefabs[bossIndex - 1], transform.position, transform.rotation);
						b.GetComponent<BossController>().OnDeath += BossDied;
					}
					else
					{
						boss.gameObject.SetActive(true);
						boss.Initalize(bossIndex - 1); //Go to Appropriate Boss
					}
					bossIntroTimer = 1f;
					warningCount = 0;
					Game.StartCombatText("BOSS APPROACHING...", new Vector3(0f, 0.667f), 4);
				}

				
			}else{
				stage++;
				killCountTotal = 0;
				perfectCountTotal = 0;
				
				// Passing stage 10 ends the run with the last flag true, and stage is held at 10
				// for display.
				if(stage > 10)
				{
					stage = 10;
					gameOver.gameObject.SetActive(true);
					gameOver.Initialize(stage, wave, bossIndex, true);
					Time.timeScale = 0f;
				}else
				{
					waveMode = NORMAL;
					// Because wave is reset to 1, the test below always holds, so a new stage
					// loads a fresh path.
					wave = 1;
					perfectCounter = 0;
					if ((wave - 1) % 2 == 0)
					{
						LoadPath(((stage - 1) % 2) * 5 + ((wave - 1) / 2));
					}else
					{
						flightPath.MirrorControlPoints();
					}
					enemyManager.StartNewStage(stage, flightPath, EnemyDied);
					
					if(stage == 3 && PlayerPrefs.GetInt("purchased", 0) == 0)
					{
						trialGameOver.gameObject.SetActive(true);
						trialGameOver.SetGameOver(false);
						Time.timeScale = 0f;
					}
				}
			}
			
		}else{
			// Odd waves load a path and the following even wave mirrors it. For example, stage 2
			// wave 5 loads index 1 * 5 + 2 = 7, so odd stages use paths 0 to 4 and even stages use
			// paths 5 to 9.
			if ((wave - 1) % 2 == 0)
			{
				LoadPath(((stage - 1) % 2) * 5 + ((wave - 1) / 2));
			}else
			{
				flightPath.MirrorControlPoints();
			}
			enemyManager.StartNewWave(stage, wave, flightPath, EnemyDied);
		}

		hud.SetWaveText("Wave: " + (wave == 11 ? "B" : wave.ToString()));
		hud.SetStageText("Stage: " + stage.ToString());
	}

	public int CalculateStageMultiplier()
	{
		// Integer division pairs the stages: stages 1 and 2 give 1, stages 3 and 4 give 2, and
		// stages 9 and 10 give 5.
		return ((stage - 1) / 2) + 1;
	}

	public int CalculatePoints()
	{
		int totalKills = enemyManager.KillCount();
		return (totalKills * 5 * CalculateStageMultiplier());
	}

	public int CalculateBonusPoints()
	{
		int totalKills = enemyManager.KillCount();
		// A perfect wave pays 25 per wave of the streak. For example, the third perfect wave in a
		// row on stage 4 gives 25 * 3 * 2 = 150.
		if (totalKills == enemyManager.enemies.Length)
		{
			perfectCountTotal++;
			perfectCounter++;
			powupCounter++;

			if(Game.s_Mode == ModeType.HARD && powupCounter == 2 && Game.player.getNumShots() < 3)
			{
				powupCounter = 0;
				PowerUp powerUp = Instantiate(powerUpPrefab, new Vector3(0f, 2.75f), Quaternion.identity).GetComponent<PowerUp>();
				powerUp.SetVelocity(new Vector3(0f, -4f));
			}

			return (25 * perfectCounter * (CalculateStageMultiplier()));
		}
		// Any survivor breaks both streaks, and the bonus falls back to the per-kill rate.
		perfectCounter = 0;
		powupCounter = 0;

		return (totalKills * 5 * CalculateStageMultiplier());
	}

	private void EnemyDied(Enemy enemy)
	{
		Game.shakeRadius = 0.1f;
		killCountTotal++;
		int points = CalculatePoints();
		Game.IncScore(points);
		Game.StartCombatText(points + "pts.", enemy.transform.position, 0);

		// Outside hard mode, kills count toward a drop only while the player has fewer than 3
		// shots: every 8th kill in easy mode and every 10th in normal mode.
		if(Game.s_Mode != ModeType.HARD && Game.player.getNumShots() < 3)
		{
			//Add Power Up Kill Check
			powupKillCount++;
			if ((Game.s_Mode == ModeType.EASY && powupKillCount >= 8)
				|| Game.s_Mode == ModeType.NORMAL && powupKillCount >= 10)
			{
				powupKillCount = 0;
				PowerUp powerUp = Instantiate(powerUpPrefab, enemy.transform.position, enemy.transform.rotation).GetComponent<PowerUp>();
				// The horizontal speed points back toward the centre, e.g. an enemy at x = 3
				// throws the power-up at -2.
				powerUp.SetVelocity(new Vector3(-enemy.transform.position.x / 1.5f, 5f));
			}
		}
	}

	public void PlayerDied()
	{
		powupCounter = 0;
		powupKillCount = 0;
		Game.shakeRadius = 0.2f;
		
		if(Game.s_Mode != ModeType.HARD)
		{
			PowerUp powerUp = Instantiate(powerUpPrefab, Game.player.transform.position, Game.player.transform.rotation).GetComponent<PowerUp>();
			powerUp.SetVelocity(new Vector3(-Game.player.transform.position.x / 1.5f, 8f));
		}
	}

	public void LoadPath(int p)
	{
		SplinePath path = pathManager.GetPath(p);
		// A new spline is built each time, so any earlier mirroring is discarded.
		flightPath = new CatmullRomSpline(path.controlPoints, path.isLooping);
	}
}
