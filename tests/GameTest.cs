// Base of the tests that run the game as the host starts it: a fresh data folder, a reset engine, the menu scene loaded.
// (Tests run one at a time: parallelization is disabled by the assembly attribute in RuleTests.cs.)
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public abstract class GameTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Engine.Reset();
        UnityEngine.Random.InitState(0); // each run of a test plays the same
        GameHost.Start();
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
    }

    protected static string Run(string command) { return GameHost.Run(command); }

    protected static void Wait(float seconds) { GameHost.Step(seconds); }

    protected static void Hold(string path, float seconds)
    {
        Run("down " + path);
        Wait(seconds);
        Run("up " + path);
    }

    // The run stage played: a short press starts the run, and in the zone the forced jump leaves it.
    protected static void RunAndJump()
    {
        Hold("Canvas/runStageCanvas/beforeRunGroup/runStartButton", 0.3f);
        Wait(1.5f);
        Run("click Canvas/runStageCanvas/runDirectionGroup/forcedJumpButton");
    }

    // Money the game pays: the tutorial won by the game's debug key (Keypad1), again until there is enough.
    protected static void Earn(int money)
    {
        while (Economy.instance.money < money)
        {
            Run("load Level0");
            Run("key Keypad1");
        }
    }

    protected const string L = "MainMenu/LevelsMenu/Root/";

    // The menu's level select opened, and a group's tab clicked.
    protected static void OpenLevels(string tab = null)
    {
        Run("click MainMenu/CampaignButton");
        Wait(1f);
        if (tab == null) return;
        Run("click " + L + "Tabs/" + tab);
        Wait(0.5f);
    }

    // A locked level bought in the level select's "Buy?" dialog, its price earned first.
    protected static void BuyLevel(string group, int levelID)
    {
        Earn(GameData.instance.GetLevelInfo(levelID).price);
        Run("load Menu");
        OpenLevels(group);
        Run("click " + L + "Groups/" + group + "/Level" + levelID);
        Wait(0.4f);
        Run("click Dialog/Window/Double/Button0");
    }

    // An item bought in a shop of Bike Jump's before-game screen (the level bought first), its price earned
    // first: the shop opened, the item selected, the purchase button pressed and answered Yes, presses times.
    protected static void BuyInShop(string open, string item, string purchase, int price, int presses = 1)
    {
        if (PlayerPrefs.GetInt(MenuLevelsCanvas.LEVEL_SAVE_STR + 2) == (int)LevelState.locked) BuyLevel("Campaign", 2);
        Earn(price);
        Run("load Level2");
        Wait(0.5f);
        Run("click Canvas/beforeGameCanvas/" + open);
        Wait(0.5f);
        Run("click Canvas/" + item);
        for (int i = 0; i < presses; i++)
        {
            Run("click Canvas/" + purchase);
            Run("click Canvas/dialogWindow/doubleButtonGroup/Button1");
        }
    }

    // A weapon bought, and so equipped, in Bike Jump's weapon menu.
    protected static void BuyWeapon(string weapon, int price, int presses = 1)
    {
        BuyInShop("weaponMenuButton", "weaponMenu/weapon_" + weapon, "weaponMenu/purchaseButton", price, presses);
    }

    protected static GameObject Find(string path) { return GameHost.Find(path); }

    protected static T Find<T>(string path) where T : Component { return GameHost.Find(path).GetComponent<T>(); }

    // The number `show` prints right after the text matching `before`, e.g. "platform: at 25.00 " for the platform's height.
    protected static float Number(string show, string before)
    {
        Match m = Regex.Match(show, before + "(-?[0-9.]+)");
        Assert.True(m.Success, "no '" + before + "' in:\n" + show);
        return float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
    }
}
