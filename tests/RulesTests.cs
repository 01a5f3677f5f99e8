/*
 * Checks gameplay rules in the Easy, Normal and BossRush modes. Each test starts a game through
 * Play.StartGame, and most then turn off the player's CircleCollider2D. Shots are made with
 * Play.Shoot at the target's position and take effect on the next frame, so every check follows a
 * wait. Hit spaces its shots one wait apart, while tests that fire several shots before a single
 * wait check what happens when they land together. Boss tests start through RushTo, which sets
 * BossRush.bossIndex so that the chosen boss comes next.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulesTests
{
    /// <summary>
    /// Returns the first active scene object that has a T, in SceneObjects order, or null when
    /// there is none.
    /// </summary>
    private static T Live<T>() where T : Component
    {
        return Runtime.SceneObjects().Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary>Boss rush, with the boss number set so that the given boss comes next.</summary>
    private static Play RushTo(int boss)
    {
        Play play = new Play(prefs: _ => PlayerPrefs.SetInt("bossrush mode", 1));
        play.StartGame("BossRush");
        // Set after the game has started and before the 2.5-second wait, so the rush moves on to
        // the boss given here.
        BossRush.bossIndex = boss - 1;
        Game.player.GetComponent<CircleCollider2D>().enabled = false;
        play.Do("wait 2.5");
        return play;
    }

    /// <summary>
    /// Each shot is followed by a 0.05 s wait, so every hit lands on its own frame and none share
    /// one.
    /// </summary>
    private static void Hit(Play play, Component target, int times)
    {
        for (int i = 0; i < times; i++)
        {
            Play.Shoot(target);
            play.Do("wait 0.05");
        }
    }

    [Fact]
    public void EasyDropsAPowerUpEveryEighthKill()
    {
        using (Play play = new Play())
        {
            play.StartGame("Easy");
            play.Do("wait 2.5");
            Game.player.GetComponent<CircleCollider2D>().enabled = false;
            // The first wave is cleared and the next one reached before the kill count goes on.
            play.KillWave();
            play.NextWave();
            EnemyManager manager = Play.Find<EnemyManager>("EnemyManager");
            for (int i = 0; i < 200 && manager.KillCount() < 3; i++)
            {
                // Take(3 - KillCount) caps the shots so no more than three enemies of this wave
                // die; together with the first wave's kills, the single PowerUp must come from the
                // eighth kill.
                foreach (Enemy e in manager.enemies.Where(e => e.gameObject.activeInHierarchy && !e.isDead).Take(3 - manager.KillCount())) Play.Shoot(e);
                play.Do("wait 0.1");
            }
            Assert.Single(Runtime.SceneObjects(), o => o.name == "PowerUp");
        }
    }

    [Fact]
    public void EnemiesTakeTheirNextFormAfterTwoDeathsAndSpeedUpByWaveAndStage()
    {
        using (Play play = new Play())
        {
            play.StartGame("Normal");
            play.Do("wait 2.5");
            Game.player.GetComponent<CircleCollider2D>().enabled = false;
            EnemyManager manager = Play.Find<EnemyManager>("EnemyManager");
            // For wave 2 and stage 3 the speed is 10.3, later set against the 9.3 of the enemies
            // that start the third wave.
            Assert.Equal(10.3f, manager.EnemySpeed(2, 3), 3);
            play.KillWave();
            play.NextWave();
            // After the first wave dies once, the next wave still uses the first form.
            Assert.Equal("Enemy0", manager.enemies[0].name);
            play.KillWave();
            play.NextWave();
            // After a second clear, every enemy has the next form: type 2, moving at 9.3.
            Assert.All(manager.enemies, e => Assert.Equal("Enemy1", e.name));
            Assert.Equal(2, manager.enemies[0].type);
            Assert.Equal(9.3f, manager.enemies[0].moveSpeed, 3);
        }
    }

    [Fact]
    public void TheShieldMeterHasStartMiddleAndEndBars()
    {
        using (Play play = new Play())
        {
            play.StartGame("Easy");
            // Two enemy shots land 0.1 s apart. After 2.2 s the meter's children show the start,
            // near-end and end bar sprites in that order.
            Play.ShootPlayer();
            play.Do("wait 0.1");
            Play.ShootPlayer();
            play.Do("wait 2.2");
            Image[] bars = Play.Find<Transform>("ShieldMeter").GetComponentsInChildren<Image>();
            Assert.Equal(new[] { "ShieldBarStart", "ShieldBarNearEnd", "ShieldBarEnd" }, bars.Select(b => b.sprite.name));
        }
    }

    [Fact]
    public void OneShotVolleysStopAtThreeLiveShotsAndFreeTheirPlaceWhenGone()
    {
        using (Play play = new Play())
        {
            play.StartGame("Normal");
            Game.player.GetComponent<CircleCollider2D>().enabled = false;
            // Four presses without a wait leave three Shot objects; the fourth is refused.
            play.Do("press O", "press O", "press O", "press O");
            Assert.Equal(3, Runtime.SceneObjects().Count(o => o.name == "Shot"));
            // After 1.2 s the earlier shots are gone, so a single new press makes exactly one
            // shot.
            play.Do("wait 1.2", "press O");
            Assert.Single(Runtime.SceneObjects(), o => o.name == "Shot");
        }
    }

    [Fact]
    public void BossTwoChangesFormAtFifteenHitsAndTeleports()
    {
        using (Play play = RushTo(2))
        {
            BossTwo boss = Live<BossTwo>();
            // The wait comes before the first shot.
            play.Do("wait 1.5");
            Hit(play, boss, 15);
            // After fifteen single hits the count reads 15 and the sprite changes to the second
            // form.
            Assert.Equal(15, boss.hits);
            Assert.Equal("BossTwoSecondForm", boss.GetComponent<SpriteRenderer>().sprite.name);
            // 0.6 s later the collider is off and the teleport effect is shown; a second later the
            // collider is back on.
            play.Do("wait 0.6");
            Assert.False(boss.GetComponent<CircleCollider2D>().enabled);
            Assert.True(boss.teleportRenderer.gameObject.activeSelf);
            play.Do("wait 1");
            Assert.True(boss.GetComponent<CircleCollider2D>().enabled);
        }
    }

    [Fact]
    public void BossThreeIsShieldedUntilItsSatellitesFallAndShieldsAgainAtTwenty()
    {
        using (Play play = RushTo(3))
        {
            BossThree boss = Live<BossThree>();
            play.Do("wait 1.5");
            // hits counts down. Three shots while the satellites stand leave it at 40, and the
            // shield's Hit flag is set and clears within 0.3 s.
            Hit(play, boss, 3);
            Assert.Equal(40, boss.hits);
            Assert.True(boss.energyShield.GetComponent<Animator>().GetBool("Hit"));
            play.Do("wait 0.3");
            Assert.False(boss.energyShield.GetComponent<Animator>().GetBool("Hit"));
            // ToList takes a copy first, so satellites destroyed inside the loop do not disturb
            // the enumeration.
            foreach (Satellite s in Runtime.SceneObjects().Select(o => o.GetComponent<Satellite>()).Where(s => s != null).ToList())
            {
                Hit(play, s, 4);
                // The fifth shot kills it; the sixth, on the same frame, finds it dying.
                Play.Shoot(s);
                Play.Shoot(s);
                play.Do("wait 0.2");
                Assert.Single(Runtime.SceneObjects(), o => o.name.StartsWith("SatelliteExplosion"));
                play.Do("wait 0.5");
            }
            Assert.False(boss.energyShield.gameObject.activeSelf);
            // With the satellites gone the boss takes damage: twenty shots bring hits from 40 to
            // 20, the shield returns, and two new satellites appear.
            Hit(play, boss, 20);
            Assert.Equal(20, boss.hits);
            Assert.True(boss.energyShield.gameObject.activeSelf);
            Assert.Equal(2, Runtime.SceneObjects().Count(o => o.GetComponent<Satellite>() != null));
        }
    }

    [Fact]
    public void TheWingedBossIsShieldedUntilBothWingsFall()
    {
        using (Play play = RushTo(4))
        {
            Boss boss = Play.Find<Boss>("Boss");
            Assert.Equal(3, boss.type);
            // While the wings stand, three shots leave hits at 30.
            Hit(play, boss, 3);
            Assert.Equal(30, boss.hits);
            // Sixteen shots on one frame: the wing takes fifteen, 75 points, and no more.
            for (int i = 0; i < 16; i++) Play.Shoot(boss.leftWing);
            play.Do("wait 0.2");
            Assert.Equal(75, Game.score);
            // Once the right wing has taken fifteen spaced hits, the boss reaches its second phase
            // within five seconds. From then on shots count: three take hits from 30 to 27.
            Hit(play, boss.rightWing, 15);
            play.Do("wait 5");
            Assert.Equal(Boss.Phase.SECOND, boss.phase);
            Hit(play, boss, 3);
            Assert.Equal(27, boss.hits);
        }
    }

    [Fact]
    public void TheLastBossLaunchesEscortShips()
    {
        using (Play play = RushTo(5))
        {
            Boss boss = Play.Find<Boss>("Boss");
            Assert.Equal(4, boss.type);
            // Seventy-five shots fired before one wait later bring this count to zero.
            Assert.Equal(75, boss.hits);
            // It sweeps its path once, then holds at the start while four ships launch.
            for (int i = 0; i < 60 && boss.phase != Boss.Phase.SECOND; i++) play.Do("wait 0.25");
            Assert.Equal(Boss.Phase.SECOND, boss.phase);
            play.Do("wait 1.7");
            Assert.Equal(4, Runtime.SceneObjects().Count(o => o.GetComponent<BossEnemy>() != null));
            play.Do("wait 0.5");
            Assert.Equal(Boss.Phase.THIRD, boss.phase);
            // The boss dies with its ships about: each ship swells once, not again each frame, and explodes.
            BossEnemy[] ships = Runtime.SceneObjects().Select(o => o.GetComponent<BossEnemy>()).Where(e => e != null).ToArray();
            // The ships' scale before the boss dies is kept, so the swell is measured against it.
            float size = ships[0].transform.localScale.x;
            for (int i = 0; i < 75; i++) Play.Shoot(boss);
            play.Do("wait 0.2");
            Assert.True(boss.isDead);
            // Each ship grows to between 1.25 and 1.31 times its size and no further, and all four
            // ships explode.
            Assert.All(ships, e => Assert.InRange(e.transform.localScale.x, size * 1.25f, size * 1.31f));
            Assert.Equal(4, Runtime.SceneObjects().Count(o => o.name.StartsWith("EnemyExplosion")));
        }
    }
}
