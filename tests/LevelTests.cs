// Level scene tests: the campaign level 1 starts up from its data.
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void Level1StartsWithPlayerEnemyFlagsAndRunStage()
    {
        Run("load Level1");
        Wait(0.5f);
        Assert.Equal(1, MGameController.instance.totalEnemies);
        Assert.Equal(2, MGameController.instance.totalFlags);
        Assert.Equal(150f, SPlayer.instance.maxHealth);
        Assert.Equal(StageState.active, RunStageController.instance.stageState);
        Assert.Contains("Canvas/runStageCanvas", Run("show"));
    }
}
