// Drives the host as a player does: a fresh game per test, with its own PlayerPrefs file, typed
// commands, and what they print.
using System;
using System.IO;
using System.Linq;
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
