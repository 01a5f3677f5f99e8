/*
 * Each test loads a scene, finds a tally object by name, switches it on and feeds it one run's
 * figures through Activate. It then steps play time with "wait" commands and checks the shown text
 * and Game.score. The rows are read after six waits, and the score after two more.
 */
using UnityEngine;
using Xunit;

public class TallyTests
{
    [Fact]
    public void StageTallyShowsItsRowsAndAddsTheBonusOnce()
    {
        using (Play play = new Play())
        {
            Runtime.LoadScene("Normal");
            StageTally tally = Play.Find<StageTally>("StageTally");
            // The object is switched on before Activate is called.
            tally.gameObject.SetActive(true);
            // 20 kills and 4 perfects: 1 + 0.2 + 0.2 = 1.4, times the stage's 2 is 2.8.
            tally.Activate(1000, 20, 4, 2, 3);
            play.Do("wait 6");
            Assert.Equal("1,000pts.", play.Text("TallyScoreValue"));
            Assert.Equal("20", play.Text("TallyKillsValue"));
            // Four perfects are shown padded to two digits.
            Assert.Equal("04", play.Text("TallyPerfectsValue"));
            Assert.Equal("x2.8", play.Text("TallyMultiplierValue"));
            Assert.Equal("x3.0", play.Text("TallyLivesValue"));
            Assert.Equal("3,360", play.Text("TallyBonusValue"));
            // Six waits in, the bonus is on screen but has not yet been added to the score.
            Assert.Equal(0, Game.score);
            play.Do("wait 2");
            Assert.Equal(3360, Game.score);
            // After the bonus is added, the tally switches itself off.
            Assert.False(tally.gameObject.activeSelf);
            play.Do("wait 1");
            // A further wait leaves the score unchanged, so the bonus is added only once.
            Assert.Equal(3360, Game.score);
        }
    }

    [Fact]
    public void BossRushTallyRewardsPerfectsAndTimeUnder225Seconds()
    {
        using (Play play = new Play())
        {
            Runtime.LoadScene("BossRush");
            BossRushTally tally = Play.Find<BossRushTally>("BossRushTally");
            tally.gameObject.SetActive(true);
            // 10 perfects in 165 s: 1 + 1.0 + 0.5 = 2.5, and (300 + 1000) * 2.5 = 3250, times 2 lives.
            tally.Activate(500, 10, 165f, 2);
            play.Do("wait 6");
            Assert.Equal("165.00", play.Text("TallyTimeValue"));
            Assert.Equal("x2.5", play.Text("TallyMultiplierValue"));
            // This matches the 3250 from the comment above, doubled for 2 lives.
            Assert.Equal("6,500", play.Text("TallyBonusValue"));
            play.Do("wait 2");
            Assert.Equal(6500, Game.score);
        }
    }

    [Fact]
    public void BossRushTallyGivesNoTimeBonusPast225SecondsAndNoneWithoutLives()
    {
        using (Play play = new Play())
        {
            Runtime.LoadScene("BossRush");
            BossRushTally tally = Play.Find<BossRushTally>("BossRushTally");
            tally.gameObject.SetActive(true);
            // The run takes 300 s, past 225 s, and has 0 perfects, so the multiplier stays at 1.0;
            // with 0 lives the bonus is 0.
            tally.Activate(500, 0, 300f, 0);
            play.Do("wait 6");
            Assert.Equal("x1.0", play.Text("TallyMultiplierValue"));
            Assert.Equal("0", play.Text("TallyBonusValue"));
        }
    }
}
