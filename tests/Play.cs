// Drives the host as a player does: a fresh game per test, with its own PlayerPrefs file, typed
// commands, and what they print.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
    public static readonly string prefsFile = Path.Combine(Path.GetTempPath(), "game-tests-prefs.json");
    public readonly StringWriter output = new StringWriter();

    /// <summary>Boots from Intro to Title; keepPrefs carries the last run's PlayerPrefs over.</summary>
    public Play(bool bought = false, bool keepPrefs = false, Action<int> prefs = null, string scene = "Intro", string boot = "wait 5")
    {
        Runtime.Reset();
        if (!keepPrefs) File.Delete(prefsFile);
        PlayerPrefs.path = prefsFile;
        prefs?.Invoke(0);
        OuyaSDK.SetPurchased("BIA_PRODUCT", bought);
        Host.Start(scene, output);
        if (scene == "Intro") Do(boot);
    }

    public string Do(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string c in commands) Host.Execute(c);
        return output.ToString().Substring(start);
    }

    public string Screen() { return Do("screen"); }

    /// <summary>The text an active object of that name shows, as `screen` prints it.</summary>
    public string Text(string name)
    {
        string line = Screen().Split('\n').Select(l => l.TrimEnd('\r')).FirstOrDefault(l => l.StartsWith(name + ": "));
        return line == null ? null : line.Substring(name.Length + 2);
    }

    /// <summary>From the title: PLAY, the mode (Easy, Normal or BossRush), Start.</summary>
    public void StartGame(string mode)
    {
        Do("press O", "wait 1");
        if (mode == "Easy") Do("press LEFT");
        if (mode == "BossRush") Do("press RIGHT", "press RIGHT");
        Do("press O", "wait 1");
    }

    /// <summary>Every `screen` over the next seconds, four a second.</summary>
    public string Watch(double seconds)
    {
        string seen = "";
        for (double t = 0; t < seconds; t += 0.25) seen += Do("wait 0.25", "screen");
        return seen;
    }

    /// <summary>A player shot made where the target is, so it hits on the next frame.</summary>
    public static void Shoot(Component target)
    {
        UnityEngine.Object.Instantiate(Game.player.shotPrefeb, target.transform.position, Quaternion.identity);
    }

    /// <summary>An enemy shot made on the player.</summary>
    public static void ShootPlayer()
    {
        GameObject shot = Find<Boss>("Boss").gunTypes[0].GetComponent<Gun>().shotPrefab;
        UnityEngine.Object.Instantiate(shot, Game.player.transform.position, Quaternion.identity);
    }

    /// <summary>Shoots each enemy of the running wave as it comes until all are dead.</summary>
    public void KillWave()
    {
        EnemyManager manager = Find<EnemyManager>("EnemyManager");
        for (int i = 0; i < 400 && manager.KillCount() < manager.enemies.Length; i++)
        {
            foreach (Enemy e in manager.enemies.Where(e => e.gameObject.activeInHierarchy && !e.isDead)) Shoot(e);
            Do("wait 0.1");
        }
    }

    /// <summary>Shoots the current boss and whatever shields it (satellites, wings) until it is dead.</summary>
    public void KillBoss()
    {
        for (int i = 0; i < 3000; i++)
        {
            Boss sceneBoss = Find<Boss>("Boss");
            BossController prefabBoss = Runtime.SceneObjects().Select(o => o.GetComponent<BossController>()).FirstOrDefault(b => b != null && b.hits > 0);
            bool sceneBossAlive = sceneBoss.gameObject.activeSelf && !sceneBoss.isDead;
            if (prefabBoss == null && !sceneBossAlive) return;
            foreach (GameObject o in Runtime.SceneObjects().Where(o => o.activeInHierarchy && (o.GetComponent<Satellite>() != null || o.GetComponent<WingControl>() != null)))
                Shoot(o.transform);
            if (prefabBoss != null) Shoot(prefabBoss);
            else Shoot(sceneBoss);
            Do("wait 0.05");
        }
    }

    /// <summary>Runs until the next wave has started.</summary>
    public void NextWave()
    {
        int wave = Normal.wave, stage = Normal.stage;
        for (int i = 0; i < 200 && wave == Normal.wave && stage == Normal.stage; i++) Do("wait 0.1");
    }

    public static T Find<T>(string name)
    {
        return Runtime.SceneObjects().First(o => o.name == name).GetComponent<T>();
    }

    public void Dispose()
    {
        Runtime.Reset();
        OuyaSDK.SetPurchased("BIA_PRODUCT", false);
    }
}

/// <summary>A score server on this machine that the game's requests reach, as with http_proxy.</summary>
public sealed class Scores : IDisposable
{
    // Outside a Scores block the game's requests go to a closed port on this machine.
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void NoServer() { HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1"); }

    private readonly IWebProxy previous = HttpClient.DefaultProxy;

    public Scores()
    {
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + new ScoreServer(0).Port);
    }

    public void Dispose() { HttpClient.DefaultProxy = previous; }
}
