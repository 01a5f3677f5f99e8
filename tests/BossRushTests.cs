/*
 * Runs boss rush games through the Play harness with the mode unlocked in PlayerPrefs beforehand.
 * Each test drives menu keys and waits, then reads labels by name. To reach an ending quickly,
 * tests set static state such as the player's lives or BossRush.timer directly. The checks cover
 * the per-boss bonus and Perfect texts, the end tally, pausing, the clock's cap and the score
 * board entry a failed rush leaves.
 */
using UnityEngine;
using Xunit;

public class BossRushTests
{
    /// <summary>
    /// Stores 1 under "bossrush mode", the same value the Normal ending test expects once boss rush
    /// is unlocked.
    /// </summary>
    private static Play Unlocked() { return new Play(prefs: _ => PlayerPrefs.SetInt("bossrush mode", 1)); }

    [Fact]
    public void FiveBossesWithBonusesPerfectsTallyAndGameOver()
    {
        using (Play play = Unlocked())
        {
            play.Do("press O", "wait 1", "press RIGHT", "press RIGHT");
            Assert.Equal("BossRush Mode\\nHiScore: 000", play.Text("ModeInfo"));
            Assert.Contains("Scene: BossRush", play.Do("press O", "wait 1"));
            Assert.Equal("Time: 000.00", play.Text("Time"));
            play.Do("wait 2.5");
            Assert.Equal("Boss: 1", play.Text("BossNumber"));
            Assert.NotEqual("Time: 000.00", play.Text("Time"));
            // With the player's collider off, no enemy fire costs a life, so every boss below
            // should end Perfect.
            Game.player.GetComponent<CircleCollider2D>().enabled = false;
            for (int boss = 1; boss <= 5; boss++)
            {
                play.Do("wait 2");
                Assert.Equal("Boss: " + boss, play.Text("BossNumber"));
                play.KillBoss();
                string end = play.Watch(0.5);
                // The bonus grows by 50 per boss: 150 for the first, 400 for the fifth.
                Assert.Contains("CombatText: Bonus " + (100 + 50 * boss) + "pts.", end);
                Assert.Contains("CombatText: Perfect", end);
                play.Do("wait 1");
            }
            play.Do("wait 5");
            Assert.Equal("05", play.Text("TallyPerfectsValue"));
            Assert.Equal("x3.0", play.Text("TallyLivesValue"));
            int score = Game.score;
            play.Do("wait 4");
            Assert.Equal("GAME OVER", play.Text("GameOverText"));
            Assert.True(Game.score > score);
            Assert.Equal("Score: " + Game.score.ToString("#,###,000"), play.Text("GameOverScore"));
        }
    }

    [Fact]
    public void ALifeLostCostsThePerfectAndPauseHoldsTheClock()
    {
        using (Play play = Unlocked())
        {
            play.StartGame("BossRush");
            play.Do("wait 3");
            Play.ShootPlayer();
            play.Do("wait 1.2");
            Assert.Equal(2, Game.player.lives);
            Game.player.GetComponent<CircleCollider2D>().enabled = false;
            play.Do("press A");
            string time = play.Text("Time");
            Assert.Equal("PAUSED", play.Text("Paused"));
            play.Do("wait 1");
            Assert.Equal(time, play.Text("Time"));
            play.Do("press A");
            play.KillBoss();
            string end = play.Watch(0.5);
            // The lost life leaves the bonus unchanged but takes away the Perfect.
            Assert.Contains("CombatText: Bonus 150pts.", end);
            Assert.DoesNotContain("Perfect", end);
        }
    }

    [Fact]
    public void LosingEveryLifeEndsTheRushWithItsBossOnTheBoardAndTheClockStopsAt999_99()
    {
        using (new Scores())
        using (Play play = Unlocked())
        {
            play.StartGame("BossRush");
            play.Do("wait 3");
            // From 999.9, half a second would pass 1000, yet the label holds at 999.99.
            BossRush.timer = 999.9f;
            play.Do("wait 0.5");
            Assert.Equal("Time: 999.99", play.Text("Time"));
            Game.player.lives = 1;
            Play.ShootPlayer();
            play.Do("wait 1.5");
            Assert.Equal("GAME OVER", play.Text("GameOverText"));
            Assert.Equal(0f, Time.timeScale);
            // This path through the menus leads from game over to a score board whose header reads
            // Boss and whose entry records the rush ending at boss 1.
            play.Do("wait 1", "press DOWN", "press O", "wait 1", "press O", "wait 1", "press RIGHT", "press RIGHT", "press DOWN", "press O");
            Assert.Equal("Boss", play.Text("Header"));
            Assert.Equal("1", play.Text("Stage"));
        }
    }
}
