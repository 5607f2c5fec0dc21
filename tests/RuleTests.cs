// Level rules that no job test reaches, played through the host's level scenes.
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests : GameTest
{
    const string C = "Canvas/";

    // A campaign level is won only when every flag is reached and every enemy killed: in level 4 the
    // flag on the run's jump counts first, and the level is won only once a bought rifle kills the enemy.
    [Fact]
    public void CampaignIsWonOnlyWhenEveryFlagIsReachedAndEveryEnemyKilled()
    {
        BuyWeapon("rifle", 300);
        BuyLevel("Parkour", 10);
        Run("load Level4");
        Wait(1f);
        RunAndJump();
        Wait(4.5f); // a hand grabs the ledge, and the jump stage is climbed onto
        string show = Run("show");
        Assert.Contains("flagsText: 1/1", show);
        Assert.Contains("enemiesText: 0/1", show);
        Assert.Equal(GameResult.none, GameController.instance.gameResult);

        Hold(C + "jumpStageCanvas/jumpStartButton", 0.3f);
        Wait(0.5f);
        Run("click " + C + "inGameCanvas/activateShootModeButton");
        Hold(C + "shootModeCanvas/rotateRightButton", 2.6f);
        Hold(C + "shootModeCanvas/shootInputButton", 6f);
        Assert.Contains("enemiesText: 1/1", Run("show"));
        Assert.Equal(GameResult.win, GameController.instance.gameResult);
    }

    // A loaded stage is entered once: key 1 during the run fires the run stage's enter again, which
    // its spent listener ignores, so the run goes on.
    [Fact]
    public void LoadedStageIsEnteredOnce()
    {
        Run("load Level0");
        Wait(1.2f);
        Hold(C + "runStageCanvas/beforeRunGroup/runStartButton", 0.3f);
        Run("key Alpha1");
        Wait(0.5f);
        Assert.Equal(RunStageController.RunStageState.isRunning, RunStageController.instance.runStageState);
    }
}
