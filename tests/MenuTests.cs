// The main menu, the level select and the shared pieces (transition, dialogs, rate dialog), typed as a user would through the host's menu scene.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test drives the game through Run command strings and checks the text they return, the
/// active scene, the singletons and PlayerPrefs.
/// </summary>
public class MenuTests : GameTest
{
    [Fact]
    public void M1_BootBuildsMenuAndWritesDefaults()
    {
        // The object found by name must be the same instance the static fields hold, so the menu's
        // levels canvas and dialog window are the ones reached through their own singletons.
        MainMenuCanvas menu = Find<MainMenuCanvas>("MainMenu");
        Assert.Same(menu, MainMenuCanvas.instance);
        Assert.Same(menu.levelsMenu, MenuLevelsCanvas.instance);
        Assert.Same(menu.dialogWindow, DialogWindow.instance);

        SceneTransition transition = SceneTransition.instance;
        Assert.NotNull(transition);
        // A null parent means the transition sits at the scene root, apart from the menu's
        // hierarchy.
        Assert.Null(transition.transform.parent);

        // Boot writes the defaults: 500 money, level 0 unlocked, no current weapon and the first
        // cell's stunt.
        Assert.Equal(500, Economy.instance.money);
        Assert.Equal((int)LevelState.unlocked, PlayerPrefs.GetInt("level-progress0"));
        Assert.Equal("none", PlayerPrefs.GetString("current-weapon"));
        Assert.Equal("stunt_stretch_0", PlayerPrefs.GetString("cell_0"));

        // The true argument counts inactive children too, so all ten pooled particles of each kind
        // are counted, whether shown or not.
        Assert.Equal(10, EffectsManager.instance.GetComponentsInChildren<BloodParticle>(true).Length);
        Assert.Equal(10, EffectsManager.instance.GetComponentsInChildren<DustParticle>(true).Length);

        // The transition is kept: loading the menu again reuses it.
        Run("load Menu");
        // Reloading keeps the first transition as the singleton, and only one copy exists
        // afterwards.
        Assert.Same(transition, SceneTransition.instance);
        Assert.Single(Object.FindObjectsOfType<SceneTransition>());
    }

    [Fact]
    public void M2_LevelsMenuShowsSavedStatesAndClosesOnlyAfterItsDebounce()
    {
        // Level2 is bought and then won through Keypad1, so the menu has a completed level to
        // show.
        BuyLevel("Campaign", 2);
        Run("load Level2");
        Run("key Keypad1"); // won: 300$ + 250$
        Run("load Menu");
        // Opening the levels menu plays a swoosh, and the 0.7 s wait lets it finish appearing.
        Assert.Contains("sound: swoosh", Run("click MainMenu/CampaignButton"));
        Wait(0.7f);
        string s = Run("show");
        Assert.Contains(L + "Money: 550$", s);
        Assert.Contains(L + "Groups/Campaign/Level0 [button]", s);
        Assert.DoesNotContain("Level0/Lock", s);
        // Level1 stays locked: it is gray, shows its 300$ price, one of two difficulty stars lit
        // and its weapon tag with no tick.
        Assert.Contains(L + "Groups/Campaign/Level1 [button, gray]", s);
        Assert.Contains(L + "Groups/Campaign/Level1/Lock/Price: 300$", s);
        Assert.Contains(L + "Groups/Campaign/Level1/Difficulty/Star1 [image, yellow]", s);
        Assert.Contains(L + "Groups/Campaign/Level1/Difficulty/Star2 [image, gray]", s);
        Assert.Contains(L + "Groups/Campaign/Level1/Tags/weapon-required: weapon-required", s);
        Assert.DoesNotContain("Tick", s);
        // Level2 shows Completed and no lock because it was bought and won.
        Assert.Contains(L + "Groups/Campaign/Level2/Completed: Completed", s);
        Assert.DoesNotContain("Level2/Lock", s);

        // Back within 1 s of opening is dropped; later it closes and saves every level.
        Run("click " + L + "BackButton");
        // The first back click came inside the 1 s debounce, so the back button is still listed.
        Wait(0.7f);
        Assert.Contains(L + "BackButton", Run("show"));
        Run("click " + L + "BackButton");
        Wait(0.7f);
        Assert.DoesNotContain("LevelsMenu", Run("show"));
        // The -1 default tells an absent key apart from a written locked state, so closing must
        // have saved level 10 as well.
        Assert.Equal((int)LevelState.locked, PlayerPrefs.GetInt("level-progress10", -1));

        // Back in the menu after buying the rifle in a level, Level1's weapon tag is met and shows its tick.
        BuyWeapon("rifle", 300);
        Run("load Menu");
        Wait(1f);
        OpenLevels();
        Assert.Contains(L + "Groups/Campaign/Level1/Tags/weapon-required/Tick: met", Run("show"));
    }

    [Fact]
    public void M3_TabAndSwipeSwitchGroupsAndADroppedSwipeKeepsTheGroupID()
    {
        // Opening on Parkour shows only that group, and the inactive Campaign tab is gray.
        OpenLevels("Parkour");
        string s = Run("show");
        Assert.Contains(L + "Groups/Parkour/Level3", s);
        Assert.DoesNotContain("Groups/Campaign", s);
        Assert.Contains(L + "Tabs/Campaign [button, gray]", s);

        // The second swipe comes within the 0.4 s debounce: dropped, and the ID stays with the shown group.
        Run("swipe right");
        Run("swipe left");
        Wait(0.5f);
        s = Run("show");
        Assert.Contains(L + "Groups/Campaign/Level0", s);
        Assert.DoesNotContain("Groups/Parkour", s);
        // The right swipe reached Campaign, group 0; the dropped left swipe did not move the ID to
        // 1.
        Assert.Equal(0, MenuLevelsCanvas.instance.currentGroupID);

        // After the debounce a left swipe goes back to Parkour, group 1.
        Run("swipe left");
        Wait(0.5f);
        Assert.Contains(L + "Groups/Parkour/Level3", Run("show"));
        Assert.Equal(1, MenuLevelsCanvas.instance.currentGroupID);
    }

    [Fact]
    public void M5_X2_BuyingALockedLevel_NoKeepsAll_YesPaysUnlocksAndSaves()
    {
        // The load command refuses a locked level whether it is named or given by build index, and
        // the scene stays on Menu.
        Assert.Equal("error: Level3 is locked", Run("load Level3"));
        Assert.Equal("error: Level3 is locked", Run("load 05")); // its build index in another form
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        OpenLevels("Parkour");
        Run("click " + L + "Groups/Parkour/Level3");
        Wait(0.4f);
        string s = Run("show");
        Assert.Contains("Dialog/Window/Text: Buy?", s);
        Assert.Contains("Dialog/Window/Double/Button1/Text: No", s);
        // The buy dialog uses the two-button group: Button0 is the green yes and Button1 the red
        // no.
        Assert.Contains("Dialog/Window/Double/Button0 [button, green]", s);
        Assert.Contains("Dialog/Window/Double/Button1 [button, red]", s);
        Assert.DoesNotContain("Single", s);
        Run("click Dialog/Window/Double/Button1");
        Wait(0.4f);
        Assert.DoesNotContain("Dialog/", Run("show"));
        // Saying no closes the dialog with the 500 money untouched.
        Assert.Equal(500, Economy.instance.money);

        Run("click " + L + "Groups/Parkour/Level3");
        Wait(0.4f);
        Assert.Contains("sound: purchase", Run("click Dialog/Window/Double/Button0"));
        // Yes pays 400 (500 to 100), plays the purchase sound and writes Level3 as unlocked, so
        // the load that failed above now succeeds.
        Assert.Equal(100, Economy.instance.money);
        Assert.Equal((int)LevelState.unlocked, PlayerPrefs.GetInt("level-progress3"));
        s = Run("show");
        Assert.Contains(L + "Money: 100$", s);
        Assert.DoesNotContain("Level3/Lock", s);
        Assert.Contains("loaded Level3", Run("load Level3"));
    }

    [Fact]
    public void M5_TooDearOrUnmetTagsRefuseWithErrorAndBounce_MetTagsOffer()
    {
        OpenLevels("Campaign");
        // Level1's 300$ fits in 500, but its weapon-required tag is unmet, so the click plays an
        // error, bounces the tag and opens no dialog.
        Assert.Contains("sound: error", Run("click " + L + "Groups/Campaign/Level1"));
        string s = Run("show");
        Assert.Contains("Level1/Tags/weapon-required: weapon-required [scale", s);
        Assert.DoesNotContain("Buy?", s);
        Assert.Equal(500, Economy.instance.money);

        BuyWeapon("rifle", 300);
        Earn(300);
        Run("load Menu");
        OpenLevels("Parkour");
        Assert.Contains("sound: error", Run("click " + L + "Groups/Parkour/Level10"));
        s = Run("show");
        // With the rifle bought and 300 earned, Level10's 2 000$ price is still out of reach, so
        // the price label bounces.
        Assert.Contains("Level10/Lock/Price: 2 000$ [scale", s);
        Assert.DoesNotContain("Buy?", s);

        Run("swipe right");
        Wait(0.5f);
        // Now that the rifle meets Level1's tag, the same click offers the buy dialog.
        Run("click " + L + "Groups/Campaign/Level1");
        Assert.Contains("Dialog/Window/Text: Buy?", Run("show"));
    }

    [Fact]
    public void M6_SocialButtonsOpenTheirAddressHalfASecondLater()
    {
        string[] buttons = { "Youtube", "Facebook", "Vk", "MoreGames" };
        string[] urls =
        {
            "https://video.example/channel/studio-channel?sub_confirmation=1", "https://social.example/studio-page/",
            "https://network.example/studiogames", "http://store.example/apps/dev?id=0000000000000000000"
        };
        for (int i = 0; i < buttons.Length; i++)
        {
            // The click sound plays at once, but the address is not opened in the same step; the
            // 0.52 s wait covers the half-second delay.
            string r = Run("click MainMenu/" + buttons[i] + "Button");
            Assert.Contains("sound: click", r);
            Assert.DoesNotContain("Opening URL", r);
            Assert.Contains("log: Opening URL: " + urls[i], Run("wait 0.52"));
        }
    }

    [Fact]
    public void M7_MiniModeNoticeFadesOutAfter2sWithA3sCooldown()
    {
        Assert.Contains("sound: click", Run("click MainMenu/MiniModeButton"));
        Assert.Contains("MainMenu/MiniModeComingSoon: Mini mode: coming soon!", Run("show"));
        // At 1 s the notice is still in its 3 s cooldown, so a click makes no sound.
        Wait(1f);
        Assert.DoesNotContain("sound", Run("click MainMenu/MiniModeButton"));
        // At 2.6 s the notice has faded out after its 2 s; at 3.1 s the cooldown is over and the
        // click sounds again.
        Wait(1.6f);
        Assert.DoesNotContain("MiniModeComingSoon", Run("show"));
        Wait(0.5f);
        Assert.Contains("sound: click", Run("click MainMenu/MiniModeButton"));
    }

    [Fact]
    public void M8_F10DeletesEverySavedValue()
    {
        Assert.True(PlayerPrefs.HasKey("money"));
        Assert.Contains("log: PlayerPrefs Cleared!", Run("key F10"));
        Assert.False(PlayerPrefs.HasKey("money"));
        Assert.False(PlayerPrefs.HasKey("level-progress0"));
    }

    // M4, X1: a level button's transition covers the menu and takes the clicks for a while, and a second level's
    // transition asked for meanwhile is dropped: the first level loads after 0.6 s. Its start fades the cover
    // out, taking the clicks again; pause's menu leaves behind the cover.
    [Fact]
    public void M4_X1_TransitionBlocksInputRunsItsLoadAndDropsCallsMeanwhile()
    {
        // Level2 is bought so that its button would otherwise start a load, which the transition
        // then has to drop.
        BuyLevel("Campaign", 2);
        Assert.Contains("ad: interstitial requested", Run("click " + L + "Groups/Campaign/Level0"));
        Assert.Contains("SceneTransition(Clone)/Cover [image, black]", Run("show"));
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        // While the cover is up, clicks are refused.
        Assert.StartsWith("refused", Run("click " + L + "Groups/Campaign/Level2"));
        Wait(0.4f);
        // At 0.4 s clicks go through again, but the second level's transition is dropped: there is
        // no new interstitial request, and Level0 loads at 0.65 s.
        Assert.DoesNotContain("ad:", Run("click " + L + "Groups/Campaign/Level2"));
        Wait(0.25f);
        Assert.Equal("Level0", SceneManager.GetActiveScene().name);

        // The level's start still has the cover up, so the pause click is refused until the cover
        // fades.
        Assert.StartsWith("refused", Run("click Canvas/gameControllerCanvas/pauseButton"));
        Wait(0.65f);
        Assert.DoesNotContain("Cover", Run("show"));
        Run("click Canvas/gameControllerCanvas/pauseButton");
        Wait(1f);
        Run("click Canvas/gameControllerCanvas/pauseGroup/menuButton");
        // Leaving through the pause menu brings the cover back before the menu loads.
        Assert.Contains("SceneTransition(Clone)/Cover [image, black]", Run("show"));
        Wait(0.65f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void X3_RateDialogLightsStarsShowsThanksAndOnlyFiveStarsOpenTheStore()
    {
        Run("click MainMenu/RateButton");
        Wait(0.4f);
        // Ratings below five open nothing.
        Assert.DoesNotContain("Opening URL", Run("click RateDialog/Root/Stars/Star2"));
        Assert.DoesNotContain("Opening URL", Run("click RateDialog/Root/Stars/Star4"));
        Wait(0.2f);
        string s = Run("show");
        // After 0.2 s the stars up to Star2 are lit and Star3 is gray.
        Assert.Contains("Stars/Star2 [button, yellow", s);
        Assert.Contains("Stars/Star3 [button, gray", s);
        Wait(0.7f);
        s = Run("show");
        // The thanks panel then replaces the stars, and its OK button closes the dialog.
        Assert.Contains("RateDialog/Root/Thanks/Text: Thanks!", s);
        Assert.DoesNotContain("Stars", s);
        Run("click RateDialog/Root/Thanks/OkButton");
        Wait(0.4f);
        Assert.DoesNotContain("RateDialog", Run("show"));

        Run("load Menu");
        Run("click MainMenu/RateButton");
        Wait(0.4f);
        // On a fresh menu Star4, the five-star choice, opens the store address.
        Assert.Contains("log: Opening URL: market://details?id=com.example.app", Run("click RateDialog/Root/Stars/Star4"));
    }
}
