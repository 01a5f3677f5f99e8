/*
 * Plays Normal and Easy games through the Play harness, which presses keys, sets axes, waits game
 * time and reads labels and combat texts by name. Tests jump ahead by writing static state such as
 * Normal.stage, Normal.wave or the player's lives. They keep enemy fire off the player by turning
 * off its collider. Together they check movement and firing, scores and wave bonuses, power-ups,
 * lives and shields, stage tallies, bosses, pause, and the trial and full game-over screens.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Splitting on the part gives one more piece than there are matches: "a,b,c" split on ","
    /// yields three pieces, so two matches.
    /// </summary>
    private static int Count(string text, string part) { return text.Split(part).Length - 1; }

    [Fact]
    public void NormalGameMovesFiresKillsAndScoresAWave()
    {
        using (Play play = new Play())
        {
            play.StartGame("Normal");
            play.Do("wait 2");
            string screen = play.Screen();
            Assert.Contains("scene: Normal", screen);
            Assert.Contains("ScoreLabel: Score", screen);
            Assert.Contains("Wave: Wave: 1", screen);
            Assert.Contains("Stage: Stage: 1", screen);

            // Holding RIGHT for 0.25 s moves the player 1 unit, so it travels 4 units a second;
            // half a second of the stick at -1 then takes it from 1 to -1.
            play.Do("hold RIGHT", "wait 0.25", "release RIGHT");
            Assert.Equal(1f, Game.player.transform.position.x, 2);
            play.Do("axis LS_X -1", "wait 0.5", "axis LS_X 0");
            Assert.Equal(-1f, Game.player.transform.position.x, 2);
            play.Do("press O", "axis R2 1", "wait 0.1", "axis R2 0");
            // A press of O together with R2 held for 0.1 s leaves exactly two shots in the scene.
            Assert.Equal(2, Runtime.SceneObjects().Count(o => o.name == "Shot"));

            // From here on, enemy fire can't hit the player, so the wave can end Perfect.
            Game.player.GetComponent<CircleCollider2D>().enabled = false;
            EnemyManager manager = Play.Find<EnemyManager>("EnemyManager");
            Play.Shoot(manager.enemies[0]);
            Assert.Contains("CombatText: 5pts.", play.Do("wait 0.1", "screen"));
            Assert.Equal(5, Game.score);
            play.KillWave();
            string end = play.Watch(1);
            Assert.Contains("CombatText: Perfect", end);
            Assert.Contains("CombatText: +25 Bonus Points!", end);
            // The expected total adds 5, 10, 15, 20 and 25 for the five kills, plus the 25-point
            // bonus.
            Assert.Equal(5 + 10 + 15 + 20 + 25 + 25, Game.score);
            play.NextWave();
            Assert.Equal("Wave: 2", play.Text("Wave"));
        }
    }

    [Fact]
    public void AWaveWithNoKillsGivesNoBonusAndBreaksThePerfectStreak()
    {
        using (Play play = new Play())
        {
            play.StartGame("Normal");
            Game.player.GetComponent<CircleCollider2D>().enabled = false;
            play.Do("wait 2.5");
            play.KillWave();
            play.NextWave();
            play.KillWave();
            // A second Perfect wave in a row pays +50. A wave left to run out with no kills pays
            // nothing, and the next Perfect wave drops back to +25.
            Assert.Contains("CombatText: +50 Bonus Points!", play.Watch(0.5));
            play.NextWave();
            Assert.Contains("CombatText: No Bonus", play.Watch(40));
            play.NextWave();
            play.KillWave();
            Assert.Contains("CombatText: +25 Bonus Points!", play.Watch(0.5));
        }
    }

    [Fact]
    public void EveryTenthKillDropsAPowerUpThatAddsAShot()
    {
        using (Play play = new Play())
        {
            play.StartGame("Normal");
            play.Do("wait 2.5");
            Game.player.GetComponent<CircleCollider2D>().enabled = false;
            play.KillWave();
            play.NextWave();
            // Five kills leave no power-up, and ten leave exactly one.
            Assert.DoesNotContain(Runtime.SceneObjects(), o => o.name == "PowerUp");
            play.KillWave();
            GameObject powerUp = Runtime.SceneObjects().Single(o => o.name == "PowerUp");
            // The collider is turned back on so that touching the power-up registers.
            Game.player.GetComponent<CircleCollider2D>().enabled = true;
            powerUp.transform.position = Game.player.transform.position;
            play.Do("wait 0.1");
            Assert.Equal(2, Game.player.getNumShots());
            play.Do("press O");
            Assert.Equal(2, Runtime.SceneObjects().Count(o => o.name == "Shot"));
        }
    }

    [Fact]
    public void DeathCostsALifeDropsAPowerUpAndRespawns()
    {
        using (Play play = new Play())
        {
            play.StartGame("Normal");
            Transform lives = Play.Find<Transform>("Lives");
            // The Lives row shows one icon fewer than the lives held: 2 icons for the 3 lives at
            // the start, and 1 after a death leaves 2.
            Assert.Equal(2, lives.childCount);
            Play.ShootPlayer();
            play.Do("wait 0.2");
            Assert.Contains(Runtime.SceneObjects(), o => o.name == "PowerUp");
            play.Do("wait 1");
            Assert.Equal(2, Game.player.lives);
            Assert.Equal(1, lives.childCount);
            Assert.True(Game.player.GetComponent<SpriteRenderer>().enabled);
            // Invincible for a second after the respawn.
            Play.ShootPlayer();
            play.Do("wait 0.5");
            Assert.Equal(2, Game.player.lives);
        }
    }

    [Fact]
    public void ExtraLivesComeAtEachThresholdOnce()
    {
        using (Play play = new Play())
        {
            play.StartGame("Normal");
            Game.IncScore(5999);
            play.Do("wait 0.1");
            Assert.Equal(3, Game.player.lives);
            // Reaching 6,000 points awards the first extra life.
            Game.IncScore(1);
            Assert.Contains("CombatText: Extra Life Awarded!", play.Do("wait 0.1", "screen"));
            Assert.Equal(4, Game.player.lives);
            // A total of 86,000 brings three more lives, and a further 100,000 brings none, so
            // each threshold pays once; the Lives row still shows one icon fewer than the lives.
            Game.IncScore(80000);
            play.Do("wait 0.1");
            Assert.Equal(7, Game.player.lives);
            Game.IncScore(100000);
            play.Do("wait 0.1");
            Assert.Equal(7, Game.player.lives);
            Assert.Equal(6, Play.Find<Transform>("Lives").childCount);
        }
    }

    [Fact]
    public void TheTenthWaveEndsTheStageWithItsTally()
    {
        using (Play play = new Play())
        {
            play.StartGame("Normal");
            play.Do("wait 2.5");
            Game.player.GetComponent<CircleCollider2D>().enabled = false;
            // Setting the wave to 10 makes this the stage's last wave, so killing it brings the
            // tally.
            Normal.wave = 10;
            play.KillWave();
            play.Do("wait 6");
            Assert.Equal("05", play.Text("TallyKillsValue"));
            Assert.Equal("01", play.Text("TallyPerfectsValue"));
            // 1 + 0.05 + 0.05 = 1.1; (50 + 50) * 1.1 = 110, for 3 lives.
            Assert.Equal("x1.1", play.Text("TallyMultiplierValue"));
            Assert.Equal("330", play.Text("TallyBonusValue"));
            int before = Game.score;
            play.NextWave();
            // Moving on adds the 330 tally bonus to the score and starts stage 2 at wave 1.
            Assert.Equal(before + 330, Game.score);
            Assert.Equal("Stage: 2", play.Text("Stage"));
            Assert.Equal("Wave: 1", play.Text("Wave"));
            // Even stages fly paths 5-9.
            Vector3 start = Play.Find<SplinePath>("Path5").controlPoints[1];
            // Enemies start where Path5's open spline begins, at its second control point, since
            // an open spline's position at 0 is its first inner point.
            Assert.True(Vector3.Distance(start, Play.Find<EnemyManager>("EnemyManager").enemies[0].transform.position) < 0.05f);
        }
    }

    [Fact]
    public void TheSecondStageEndsWithTheFirstBossThenHyperspaceAndUnboughtTheTrial()
    {
        using (Play play = new Play())
        {
            play.StartGame("Normal");
            play.Do("wait 2.5");
            Game.player.GetComponent<CircleCollider2D>().enabled = false;
            // Ending wave 10 of stage 2 brings the first boss, announced by the intro texts and a
            // wave label of B.
            Normal.stage = 2;
            Normal.wave = 10;
            play.KillWave();
            string intro = play.Watch(4.5);
            Assert.Contains("CombatText: BOSS APPROACHING...", intro);
            Assert.Contains("CombatText: WARNING!!!", intro);
            Assert.Contains("Wave: Wave: B", intro);
            FirstBoss boss = Runtime.SceneObjects().Select(o => o.GetComponent<FirstBoss>()).Single(b => b != null);
            int score = Game.score;
            for (int i = 0; i < 19; i++)
            {
                Play.Shoot(boss);
                play.Do("wait 0.05");
            }
            // The last two shots land on the same frame: the second hits the swelling wreck.
            Play.Shoot(boss);
            Play.Shoot(boss);
            play.Do("wait 0.05");
            // The gain counts 20 hits at 5 points plus the 150 bonus, so the twenty-first shot,
            // landing on the wreck, scores nothing.
            Assert.Equal(score + 20 * 5 + 150, Game.score);
            string end = play.Watch(1);
            Assert.Contains("CombatText: Bonus 150pts.", end);
            Assert.True(boss == null);
            Assert.True(Play.Find<Hyperspace>("Hyperspace").gameObject.activeSelf);
            Assert.True(Play.Find<StageTally>("StageTally").gameObject.activeSelf);
            play.Do("wait 9");
            // Without a purchase, the game stops at stage 3, showing the trial message in place of
            // a game over.
            Assert.Equal(3, Normal.stage);
            Assert.NotNull(play.Text("TrialMessage"));
            Assert.Null(play.Text("TrialGameOverText"));
            Assert.Equal(0f, Time.timeScale);
        }
    }

    [Fact]
    public void AfterTheTenthStageTheGameEndsAndUnlocksBossRush()
    {
        using (Play play = new Play(bought: true))
        {
            play.StartGame("Normal");
            play.Do("wait 2.5");
            Game.player.GetComponent<CircleCollider2D>().enabled = false;
            // Jumping to the end of stage 10 and calling BossDied with bossIndex 5 gives a 350
            // bonus, matching 100 + 50 × 5 from the boss rush formula.
            Normal.stage = 10;
            Normal.wave = 11;
            Normal.bossIndex = 5;
            Play.Find<Normal>("Normal").BossDied();
            Assert.Contains("CombatText: Bonus 350pts.", play.Screen());
            play.Do("wait 10");
            Assert.Equal("Boss Rush Unlocked!", play.Text("BossRushUnlocked"));
            Assert.False(Play.Find<Hyperspace>("Hyperspace").gameObject.activeSelf);
            // The unlock is kept as 1 under "bossrush mode", the flag the boss rush tests preset.
            Assert.Equal(1, PlayerPrefs.GetInt("bossrush mode"));
        }
    }

    [Fact]
    public void EasyShieldAbsorbsAHitThenBreaksAndComesBackStronger()
    {
        using (Play play = new Play())
        {
            play.StartGame("Easy");
            // Easy starts at shield level 1. Here the meter has one more child than the level: two
            // at level 1, three at level 2.
            Assert.Equal("1", play.Text("ShieldText"));
            Assert.Equal(2, Play.Find<Transform>("ShieldMeter").childCount);
            Play.ShootPlayer();
            play.Do("wait 0.1");
            // The first hit breaks the shield and costs no life.
            Assert.Equal("No Shield", play.Text("ShieldText"));
            Assert.Equal(3, Game.player.lives);
            Assert.False(Game.player.shieldObject.activeSelf);
            Play.ShootPlayer();
            // A hit with no shield costs a life, and within 2.2 s the shield returns one level
            // higher.
            play.Do("wait 2.2");
            Assert.Equal(2, Game.player.lives);
            Assert.Equal("2", play.Text("ShieldText"));
            Assert.True(Game.player.shieldObject.activeSelf);
            Assert.Equal(3, Play.Find<Transform>("ShieldMeter").childCount);
        }
    }

    [Fact]
    public void NormalHasNoShieldMeter()
    {
        using (Play play = new Play())
        {
            play.StartGame("Normal");
            // Text gives null for a label that isn't on screen.
            Assert.Null(play.Text("ShieldText"));
            Assert.False(Game.player.shieldObject.activeSelf);
        }
    }

    [Fact]
    public void PauseStopsTimeSetsTheVolumeAndQuitsToTitle()
    {
        using (Play play = new Play())
        {
            play.StartGame("Normal");
            Game.player.GetComponent<CircleCollider2D>().enabled = false;
            play.Do("wait 3", "press A");
            Assert.Equal("PAUSED", play.Text("Paused"));
            Assert.Equal(0f, Time.timeScale);
            // The enemy's position is recorded to show it doesn't move during a second of pause.
            Vector3 enemy = Play.Find<EnemyManager>("EnemyManager").enemies[0].transform.position;
            play.Do("wait 1");
            Assert.Equal(enemy, Play.Find<EnemyManager>("EnemyManager").enemies[0].transform.position);
            play.Do("press A");
            Assert.Null(play.Text("Paused"));
            Assert.Equal(1f, Time.timeScale);

            // Losing the controller pauses the game by itself.
            play.Do("controller off", "wait 0.1");
            Assert.Equal("PAUSED", play.Text("Paused"));
            play.Do("controller on", "press DOWN", "press LEFT");
            // DOWN reaches the volume row and LEFT sets it to 09, which is a master volume of 0.9,
            // shown as two digits of tenths.
            Assert.Equal("Master Volume: 09", play.Text("PauseMasterVolume"));
            Assert.Equal(0.9f, AudioManager.instance.masterVolume, 3);
            // The quit row leaves the pause and restores normal time on the title.
            Assert.Contains("Scene: Title", play.Do("press DOWN", "press O", "wait 1"));
            Assert.Equal(1f, Time.timeScale);
        }
    }

    [Fact]
    public void UnboughtLosingEveryLifeBringsTheTrialGameOver()
    {
        using (Play play = new Play())
        {
            play.StartGame("Normal");
            Game.IncScore(1234);
            Game.player.lives = 1;
            Play.ShootPlayer();
            play.Do("wait 2.5");
            Assert.Equal("GAME OVER", play.Text("TrialGameOverText"));
            Assert.Equal("Score: 1,234", play.Text("TrialScore"));
            // Pressing O on the trial game over reports no purchase, leaves "purchased" at 0 and
            // keeps the trial score on screen.
            Assert.Contains("Purchase not made", play.Do("press O", "wait 0.5"));
            Assert.Equal(0, PlayerPrefs.GetInt("purchased"));
            Assert.NotNull(play.Text("TrialScore"));
            Assert.Contains("Scene: Title", play.Do("press DOWN", "press O", "wait 1"));
        }
    }

    [Fact]
    public void GameOverSavesTheHiScoreAndSendsTheScore()
    {
        using (new Scores())
        {
            // The stored hiscore of 100 is below the 2,500 scored, so the game over screen shows
            // the old value beside a New HiScore notice.
            using (Play play = new Play(bought: true, prefs: _ => PlayerPrefs.SetInt("normal hiscore", 100)))
            {
                play.StartGame("Normal");
                play.Do("wait 2.5");
                Game.IncScore(2500);
                Game.player.lives = 1;
                Play.ShootPlayer();
                play.Do("wait 2.5");
                Assert.Equal("Score: 2,500", play.Text("GameOverScore"));
                Assert.Equal("HiScore: 100", play.Text("GameOverHiScore"));
                Assert.Equal("New HiScore!", play.Text("NewHiScore"));
                Assert.Contains("Scene: Title", play.Do("press DOWN", "press O", "wait 1"));
                // By the time the title is back, the new hiscore has been saved.
                Assert.Equal(2500, PlayerPrefs.GetInt("normal hiscore"));
                play.Do("press O", "wait 1");
                Assert.Equal("Normal Mode\\nHiScore: 2,500", play.Text("ModeInfo"));
                play.Do("press DOWN", "press O");
                // The score board shows the run's score with thousands separators.
                Assert.Equal("2,500", play.Text("Score"));
                Assert.Equal("1-1", play.Text("Stage"));
            }
        }
    }

    [Fact]
    public void PlayAgainReloadsTheModeWithoutANewHiScore()
    {
        using (Play play = new Play(bought: true, prefs: _ => PlayerPrefs.SetInt("normal hiscore", 9000)))
        {
            play.StartGame("Normal");
            Game.player.lives = 1;
            Play.ShootPlayer();
            play.Do("wait 2.5");
            // The score stays under the stored 9000, so no New HiScore notice appears and the
            // stored hiscore is left as it was.
            Assert.Null(play.Text("NewHiScore"));
            // Pressing O on this game over starts Normal again with time running.
            Assert.Contains("Scene: Normal", play.Do("press O", "wait 0.1"));
            Assert.Equal(9000, PlayerPrefs.GetInt("normal hiscore"));
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
