// Base of the tests that run the game as the host starts it: a fresh data folder, a reset engine, the menu scene loaded.
// (Tests run one at a time: parallelization is disabled by the assembly attribute in RuleTests.cs.)
using System;
using System.IO;
using UnityEngine;

public abstract class GameTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Engine.Reset();
        GameHost.Start();
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
    }

    protected static string Run(string command) { return GameHost.Run(command); }

    protected static void Wait(float seconds) { GameHost.Step(seconds); }

    protected static GameObject Find(string path) { return GameHost.Find(path); }

    protected static T Find<T>(string path) where T : Component { return GameHost.Find(path).GetComponent<T>(); }
}
