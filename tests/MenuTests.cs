// Main menu jobs (JOBS.md M), through the host's menu scene.
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void M1_BootBuildsMenuAndWritesDefaults()
    {
        MainMenuCanvas menu = Find<MainMenuCanvas>("MainMenu");
        Assert.Same(menu, MainMenuCanvas.instance);
        Assert.Same(menu.levelsMenu, MenuLevelsCanvas.instance);
        Assert.Same(menu.dialogWindow, DialogWindow.instance);

        SceneTransition transition = SceneTransition.instance;
        Assert.NotNull(transition);
        Assert.Null(transition.transform.parent);

        Assert.Equal(500, Economy.instance.money);
        Assert.Equal((int)LevelState.unlocked, PlayerPrefs.GetInt("level-progress0"));
        Assert.Equal("none", PlayerPrefs.GetString("current-weapon"));
        Assert.Equal("stunt_stretch_0", PlayerPrefs.GetString("cell_0"));
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataDir, "PlayerPrefs.json")));

        Assert.Equal(10, EffectsManager.instance.GetComponentsInChildren<BloodParticle>(true).Length);
        Assert.Equal(10, EffectsManager.instance.GetComponentsInChildren<DustParticle>(true).Length);

        // The transition is kept: loading the menu again reuses it.
        Run("load Menu");
        Assert.Same(transition, SceneTransition.instance);
        Assert.Single(Object.FindObjectsOfType<SceneTransition>());
    }
}
