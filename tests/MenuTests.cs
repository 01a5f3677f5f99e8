/*
 * Checks the title-side menus end to end through Play, which boots a fresh game for each test,
 * drives it with typed commands such as press, wait, click and screen, and returns what those
 * commands print. Each test builds its Play in a using block, so Dispose resets the runtime and
 * clears the purchase flag before the next test; a prefs lambda seeds PlayerPrefs before the game
 * boots. The leaderboard tests open a Scores block first, so the game's requests reach a local
 * score server, and fill it through Post; without that block the requests fail, and one test
 * depends on that failure.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void BootReadsTheStoreShowsTheLoadingPercentAndLoadsTitle()
    {
        // An empty boot command replaces the default "wait 5", so the Intro has not advanced yet
        // and the test sets its timing itself.
        using (Play play = new Play(boot: ""))
        {
            Assert.Null(play.Text("PercentText"));
            // The pattern [1-9][0-9] accepts only 10 to 99, so at 2.1 seconds loading must be
            // under way but not yet finished.
            string shown = play.Do("wait 2.1", "screen");
            Assert.Matches("PercentText: [1-9][0-9]%", shown);
            string rest = play.Do("wait 1");
            Assert.Contains("Scene: Title", rest);
            // The -1 default tells an unset key apart from a stored 0, so this shows that boot
            // wrote "purchased" and did not merely leave it unset.
            Assert.Equal(Environment.UserName, PlayerPrefs.GetString("username"));
            Assert.Equal(0, PlayerPrefs.GetInt("purchased", -1));
        }
    }

    [Fact]
    public void TitleShowsTheTrialMenuAndMovesTheSelectionWithinItsEnds()
    {
        using (Play play = new Play())
        {
            string screen = play.Screen();
            Assert.Contains("PlayLabel: PLAY", screen);
            Assert.Contains("OptionsLabel: OPTIONS", screen);
            Assert.Contains("QuitLabel: BUY!", screen);
            Assert.Contains("TrialLabel: Trial Version", screen);
            Assert.Contains("Version: v1.0", screen);
            Assert.Contains("selected: Play", screen);
            // The selection stops at both ends. From Options, two DOWN presses reach Quit and stay
            // there. From Quit, three UP presses reach Play in two and hold on the third.
            Assert.Contains("selected: Options", play.Do("press DOWN", "screen"));
            Assert.Contains("selected: Quit", play.Do("press DOWN", "press DOWN", "screen"));
            Assert.Contains("selected: Play", play.Do("press UP", "press UP", "press UP", "screen"));
        }
    }

    [Fact]
    public void ModeSelectShowsHiScoresAndRefusesTheLockedMode()
    {
        // The easy hiscore is written before boot, so mode select reads it on first display; no
        // Normal score is seeded.
        using (Play play = new Play(prefs: _ => PlayerPrefs.SetInt("easy hiscore", 12345)))
        {
            play.Do("press O", "wait 1");
            // The "\\n" is a literal backslash-n in the shown text. An unset score prints as 000,
            // and 12345 prints with a thousands separator.
            Assert.Equal("Normal Mode\\nHiScore: 000", play.Text("ModeInfo"));
            play.Do("press LEFT");
            Assert.Equal("Easy Mode\\nHiScore: 12,345", play.Text("ModeInfo"));
            play.Do("press RIGHT", "press RIGHT");
            // BossRush shows as locked because this test sets no "bossrush mode" pref.
            Assert.Equal("BossRush Mode\\nLocked", play.Text("ModeInfo"));
            Assert.Contains("selected: ModeBack", play.Screen());
            // While the mode is locked, neither clicking Start nor pressing UP moves anything: the
            // selection stays on ModeBack and the scene stays Title.
            play.Do("click Start", "press UP", "wait 1");
            Assert.Contains("selected: ModeBack", play.Screen());
            Assert.Equal("Title", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            play.Do("press A", "wait 1");
            Assert.Equal("PLAY", play.Text("PlayLabel"));
        }
    }

    [Fact]
    public void StartFadesOutAndLoadsTheChosenMode()
    {
        using (Play play = new Play())
        {
            // PLAY opens mode select on Normal, LEFT moves to Easy, and O starts it; the
            // one-second wait covers the fade before the scene changes.
            string shown = play.Do("press O", "wait 1", "press LEFT", "press O", "wait 1");
            Assert.Contains("Scene: Easy", shown);
            Assert.Equal(ModeType.EASY, Game.s_Mode);
        }
    }

    [Fact]
    public void OptionsStepTheVolumesBetween0And10AndKeepThem()
    {
        using (Play play = new Play())
        {
            // The volumes start at 10 and move in steps of one: two LEFT presses take Master to
            // 08.
            play.Do("press DOWN", "press O", "wait 1", "press LEFT", "press LEFT");
            Assert.Equal("Master Volume: 08", play.Text("MasterVolume"));
            // RIGHT puts Master back to 09, LEFT takes Music to 09, and twelve LEFT presses on
            // Effects bottom out at 00 rather than going negative.
            play.Do("press RIGHT", "press DOWN", "press LEFT", "press DOWN");
            for (int i = 0; i < 12; i++) play.Do("press LEFT");
            Assert.Equal("Master Volume: 09", play.Text("MasterVolume"));
            Assert.Equal("Music Volume: 09", play.Text("MusicVolume"));
            Assert.Equal("Effects Volume: 00", play.Text("EffectsVolume"));
            // Two UP presses go back from Effects to Master; three RIGHT presses from 09 stop at
            // 10.
            play.Do("press UP", "press UP");
            for (int i = 0; i < 3; i++) play.Do("press RIGHT");
            Assert.Equal("Master Volume: 10", play.Text("MasterVolume"));
        }
        // keepPrefs keeps the prefs file, so a second boot reloads the volumes saved in the first
        // run, and the 00 setting reaches the AudioManager as 0.
        using (Play again = new Play(keepPrefs: true))
        {
            again.Do("press DOWN", "press O", "wait 1");
            Assert.Equal("Music Volume: 09", again.Text("MusicVolume"));
            Assert.Equal(0f, AudioManager.instance.effectsVolume);
        }
    }

    [Fact]
    public void ControlsAndCreditsOpenAndCloseAndALinkOpensItsAddress()
    {
        using (Play play = new Play())
        {
            // After Master, Music and Effects, the fourth option is Controls; O opens its layout.
            play.Do("press DOWN", "press O", "wait 1", "press DOWN", "press DOWN", "press DOWN", "press O");
            Assert.NotNull(play.Text("ControlLayout"));
            // A closes the layout and puts the selection back on the Controls entry.
            play.Do("press A");
            Assert.Null(play.Text("ControlLayout"));
            Assert.Contains("selected: Controls", play.Screen());
            play.Do("press DOWN", "press O");
            // The link opens nothing; the host prints an OpenURL line, and the test checks for it.
            Assert.Contains("OpenURL: https://www.example.com/art", play.Do("click ArtLink"));
            play.Do("press O");
            Assert.Null(play.Text("ArtLink"));
            Assert.Contains("selected: Credits", play.Screen());
        }
    }

    /// <summary>
    /// Building the WWW with a body sends the posted JSON to the named page. Nothing here waits for
    /// the request, so the board test counts on the entries being stored by the time it opens the
    /// board.
    /// </summary>
    private static void Post(string page, string json)
    {
        new WWW("http://scores.example/" + page, Encoding.UTF8.GetBytes(json));
    }

    [Fact]
    public void LeaderboardListsTheModesScoresAndFiltersToThePlayersRow()
    {
        using (new Scores())
        {
            // Type 1 entries appear on the Normal board below and the type 3 entry on the Boss
            // board; the player's own entry uses the OS user name, so the filter can find it.
            Post("bia_submitscore.php", "{\"type\":1,\"username\":\"amy\",\"score\":500,\"stage\":2,\"wave\":11,\"boss\":1}");
            Post("bia_submitscore.php", "{\"type\":1,\"username\":\"" + Environment.UserName + "\",\"score\":900,\"stage\":3,\"wave\":4,\"boss\":1}");
            Post("bia_submitscore.php", "{\"type\":3,\"username\":\"cy\",\"score\":700,\"stage\":0,\"wave\":0,\"boss\":4}");
            using (Play play = new Play(prefs: _ => PlayerPrefs.SetInt("bossrush mode", 1)))
            {
                // O opens mode select, DOWN moves to the leaderboard entry, and O opens the board
                // on Normal Mode.
                play.Do("press O", "wait 1", "press DOWN", "press O");
                string board = play.Screen();
                Assert.Contains("Header: Stage", board);
                Assert.Contains("LeaderboardInfo: Normal Mode\\nTop 15", board);
                // Rows are ordered by score, 900 ahead of 500. The Stage column shows stage 3,
                // wave 4 as 3-4 and stage 2, wave 11 as 2-B. Carriage returns are stripped so the
                // newlines compare alike on every platform.
                Assert.Contains("Rank: 1.\nName: " + Environment.UserName + "\nScore: 900\nStage: 3-4\nRank: 2.\nName: amy\nScore: 500\nStage: 2-B", board.Replace("\r", ""));
                // RIGHT moves to the filter and O applies it, leaving only the player's row under
                // a "My Score" heading.
                play.Do("press RIGHT", "press O");
                Assert.Equal("Normal Mode\\nMy Score: " + Environment.UserName, play.Text("LeaderboardInfo"));
                Transform entries = Play.Find<Transform>("Entries");
                // After filtering, the first row keeps a white, half-clear background and the
                // second gets a blue tint.
                Assert.Equal(new Color(1f, 1f, 1f, 0.5f), entries.GetChild(0).GetComponent<Image>().color);
                Assert.Equal(new Color(0.13f, 0.44f, 0.8f, 0.75f), entries.GetChild(1).GetComponent<Image>().color);

                // A leaves the filter, and RIGHT and O switch to the Boss board. Its header reads
                // Boss and its column shows the boss value, 4, in place of a stage.
                play.Do("press A", "press RIGHT", "press O");
                board = play.Screen();
                Assert.Contains("Header: Boss", board);
                Assert.Contains("Name: cy\nScore: 700\nStage: 4", board.Replace("\r", ""));
                Assert.DoesNotContain("amy", board);
            }
        }
    }

    [Fact]
    public void TheBoardScrollsUpWithTheStickAndTheDPadAlike()
    {
        using (new Scores())
        using (Play play = new Play())
        {
            play.Do("press O", "wait 1", "press DOWN", "press O");
            ScrollRect scroll = Play.Find<ScrollRect>("LeaderboardList");
            // The list is put at its bottom so that every later move is measured from 0.
            scroll.verticalNormalizedPosition = 0f;
            play.Do("hold UP", "wait 0.25", "release UP");
            // Holding UP for 0.25 s moves the list a quarter of its range, and the stick at -1
            // moves it up at the same rate, reaching 0.5. DOWN for 0.5 s brings it back to 0.
            Assert.Equal(0.25f, scroll.verticalNormalizedPosition, 2);
            play.Do("axis LS_Y -1", "wait 0.25", "axis LS_Y 0");
            Assert.Equal(0.5f, scroll.verticalNormalizedPosition, 2);
            play.Do("hold DOWN", "wait 0.5", "release DOWN");
            Assert.Equal(0f, scroll.verticalNormalizedPosition, 2);
        }
    }

    [Fact]
    public void AnUnreachableScoreServerLeavesTheBoardEmpty()
    {
        // Without a Scores block the requests go to a closed port, so the board prints an error,
        // keeps its heading, lists no rows and still lets the selection reach Filter.
        using (Play play = new Play())
        {
            string shown = play.Do("press O", "wait 1", "press DOWN", "press O", "wait 1", "screen");
            Assert.Contains("Error:", shown);
            Assert.Contains("LeaderboardInfo: Normal Mode\\nTop 15", shown);
            Assert.DoesNotContain("Rank:", shown);
            Assert.Contains("selected: Filter", play.Do("press RIGHT", "screen"));
        }
    }

    [Fact]
    public void BuyingAsksTheStoreAndUnpaidTheTrialStays()
    {
        using (Play play = new Play())
        {
            // Two DOWN presses reach BUY!. The store is set to unpaid, so it reports no purchase,
            // and the labels and the stored purchased value stay at their trial settings.
            string shown = play.Do("press DOWN", "press DOWN", "press O", "wait 1");
            Assert.Contains("Purchase not made", shown);
            Assert.Equal("BUY!", play.Text("QuitLabel"));
            Assert.Equal("Trial Version", play.Text("TrialLabel"));
            Assert.Equal(0, PlayerPrefs.GetInt("purchased", -1));
        }
    }

    [Fact]
    public void QuitAsksFirstThenFadesOutAndEnds()
    {
        // Once the store reports the product as bought, the third entry reads QUIT and the trial
        // label is gone.
        using (Play play = new Play(bought: true))
        {
            Assert.Equal("QUIT", play.Text("QuitLabel"));
            Assert.Null(play.Text("TrialLabel"));
            play.Do("press DOWN", "press DOWN", "press O", "wait 1");
            Assert.NotNull(play.Text("QuitQuestion"));
            // RIGHT then O closes the question without quitting.
            play.Do("press RIGHT", "press O");
            Assert.Null(play.Text("QuitQuestion"));
            Assert.False(Runtime.quit);
            // The second time, O confirms; the two-second wait covers the fade before the quit is
            // printed and Runtime.quit is set.
            play.Do("press O", "wait 1", "press O");
            Assert.Contains("Application.Quit", play.Do("wait 2"));
            Assert.True(Runtime.quit);
        }
    }
}
