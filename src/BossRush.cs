/*
 * Runs the boss rush mode as a cycle of intermission, boss spawn, fight and boss death, with a
 * running clock, a pause toggle on controller button A and a game-over check. Bosses up to
 * bossPrefabs.Length are spawned from prefabs and report death through BossController.OnDeath;
 * later ones reuse the scene's Boss object, which this class updates each frame and polls for
 * isDead. After the fifth boss a tally screen halts everything, and the next intermission ends the
 * run. Each boss's bonus and a perfect count, broken when the player dies, feed the score and the
 * tally.
 */
using UnityEngine;
using TMPro;
using static OuyaSDK;

public class BossRush : MonoBehaviour
{
    public TextMeshProUGUI bossText;
    public TextMeshProUGUI timeText;
    /// <summary>
    /// Number of the current boss, starting at 1; 0 before the first spawn.
    /// </summary>
    public static int bossIndex;
    public static float timer;
    /// <summary>
    /// True between bosses; while set the clock stops and the next boss spawns when
    /// intermissionTimer runs out.
    /// </summary>
    private bool intermission;
    private float intermissionTimer;
    private float introTimer;
    private int warningCount;

    //Boss instance
    public Boss boss;
    public GameObject[] bossPrefabs;

    private bool perfect;
    private int perfectCounter;

    public BossRushTally tally;
    public HUDController hud;
    public GameOver gameOver;
    public GameObject pauseOverlay;

    // Start is called before the first frame update
    void Start()
    {
        

        bossIndex = 0;
        timer = 0f;
        bossText.text = "Boss: " + bossIndex;
        timeText.text = "Time: " + timer.ToString("000.00");
        intermission = true;
        intermissionTimer = 2f;
        perfect = true;
        perfectCounter = 0;
        introTimer = 0f;
        warningCount = 0;
        Game.player.OnDeath += PlayerDied;
    }

    // Update is called once per frame
    void Update()
    {
        if(!gameOver.gameObject.activeSelf)
        {

            bool start = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_A);
            if(start)
            {
                // Toggles pause by switching timeScale between 0 and 1.
                if(Time.timeScale == 0f)
                {
                    pauseOverlay.SetActive(false);
                    Time.timeScale = 1f;
                }
                else
                {
                    pauseOverlay.SetActive(true);
                    Time.timeScale = 0f;
                }
            }


            if (tally.gameObject.activeSelf)
            {
                //Don't do anything or update timer
            }
            else if(intermission)
            {
                intermissionTimer -= Time.deltaTime;
                if(intermissionTimer <= 0f)
                {
                    intermissionTimer = 0f;
                    intermission = false;

                    bossIndex++;
                    // After the fifth boss the next intermission ends the run, reporting 5 bosses
                    // cleared.
                    if (bossIndex >= 6)
                    {
                        //End game
                        gameOver.gameObject.SetActive(true);
                        gameOver.Initialize(0, 0, bossIndex - 1, false);
                        Time.timeScale = 0f;
                    }
                    else
                    {
                        // Boss number n uses prefab n-1 while prefabs last; after that the Boss
                        // component gets type bossIndex - 1, e.g. with two prefabs the third boss
                        // is type 2.
                        if(bossIndex <= bossPrefabs.Length)
                        {
                            GameObject go = Instantiate(bossPrefabs[bossIndex - 1], transform.position, transform.rotation);
                            go.GetComponent<BossController>().OnDeath += BossDied;
                        }
                        else
                        {
                            boss.gameObject.SetActive(true);
                            boss.Initalize(bossIndex - 1);
                        }
                        perfect = true;

                        // introTimer starts full, so the first of three warnings plays on the
                        // first fight frame and the rest follow one per second.
                        introTimer = 1f;
                        warningCount = 0;

                        Game.StartCombatText("BOSS APPROACHING...", new Vector3(0f, 0.667f), 4);

                        bossText.text = "Boss: " + bossIndex;
                    }
                }
            }
            else
            {
                timer += Time.deltaTime;
                // Capped so the time always fits the 000.00 format.
                if (timer > 999.99f)
                {
                    timer = 999.99f;
                }
                if(warningCount < 3)
                {
                    introTimer += Time.deltaTime;
                    if(introTimer >= 1f)
                    {
                        warningCount++;
                        AudioManager.instance.PlaySound2D("warning");
                        Game.StartCombatText("WARNING!!!", Vector3.zero, 5);
                        introTimer = 0f;
                    }
                }
                // Once the boss dies, BossDied sets intermission and this branch stops running, so
                // BossDied runs once per kill.
                if (bossIndex > bossPrefabs.Length)
                {
                    boss.UpdateBoss();
                    if (boss.isDead)
                    {
                        BossDied();
                    }
                }
            }
            if (Game.player.lives < 0)
            {
                gameOver.gameObject.SetActive(true);
                // The score is posted with the boss reached, which the boss rush board shows.
                gameOver.Initialize(0, 0, bossIndex, false);
                Time.timeScale = 0f;
            }

            timeText.text = "Time: " + timer.ToString("000.00");

            // A disconnected controller forces the pause overlay.
            if(!OuyaInput.IsControllerConnected(0))
            {
                pauseOverlay.SetActive(true);
                Time.timeScale = 0f;
            }
        }
    }

    public void BossDied()
    {
        // The bonus grows by 50 per boss: 150 for the first, 350 for the fifth.
        int bonus = 150 + 50 * (bossIndex - 1);
        Game.IncScore(bonus);
        Game.StartCombatText("Bonus " + bonus + "pts.", Vector3.zero, 2);
        if (perfect)
        {
            perfectCounter++;
            Game.StartCombatText("Perfect", new Vector3(0f, 0.667f), 1);
        }
        intermission = true;
        intermissionTimer = 3f;
        // After the fifth boss the tally is shown, and the intermission that follows it lasts only
        // 1 second.
        if (bossIndex == 5)
        {
            tally.gameObject.SetActive(true);
            tally.Activate(Game.score, perfectCounter, timer, Game.player.lives);
            intermissionTimer = 1f;
        }
    }

    public void PlayerDied()
    {
        // Marks the current fight as not perfect; the flag is reset when the next boss spawns.
        perfect = false;
        Game.shakeRadius = 0.2f;
    }
}
