// Game rules that need no scene, through the game's own classes on a fresh engine state.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests : IDisposable
{
    readonly string dataDir = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N"));

    public RuleTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Engine.Reset();
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
    }

    static T Make<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    // Campaign controller without the scene's canvases and player: the end of gameplay is only recorded.
    class CampaignGame : MGameController
    {
        public GameResult ended;

        protected override void Awake()
        {
            GameController.instance = this;
            Initialize();
        }

        public override bool EndGameplay(GameResult result)
        {
            ended = result;
            return true;
        }
    }

    // A jump stage that counts what LevelController hands it.
    class CountingStage : JumpStageController
    {
        public int entered;
        public int passed;

        void Awake()
        {
            inputType = StageInputType.jump;
        }

        public override void OnEnterStage(GameEvent e)
        {
            entered++;
            stageState = StageState.active;
        }

        public override void OnPassStage(GameEvent e)
        {
            passed++;
            base.OnPassStage(e);
        }
    }

    // Flags and enemies already in the scene are counted when the controller wakes.
    static CampaignGame StartCampaign()
    {
        GameData.instance.levels = new LevelsGroup[0];
        GameControllerCanvas hud = Make<GameControllerCanvas>("hud");
        hud.lifesText = Make<Text>("lifes");
        hud.flagsText = Make<Text>("flags");
        hud.enemiesText = Make<Text>("enemies");
        hud.levelNameText = Make<Text>("level name");
        GameControllerCanvas.instance = hud;
        CampaignGame game = Make<CampaignGame>("game");
        game.StartGameplay();
        return game;
    }

    static void Kill(SEnemy enemy)
    {
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new EnemyDeathEvent { enemy = enemy });
    }

    [Fact]
    public void CampaignIsWonWhenEveryFlagIsReachedAndEveryEnemyKilled()
    {
        GameFlag flag = Make<GameFlag>("flag");
        SEnemy enemy = Make<SEnemy>("enemy");
        CampaignGame game = StartCampaign();

        Kill(enemy);
        Assert.Equal(GameResult.none, game.ended);

        game.ActivateGameFlag(flag);
        Assert.Equal(GameResult.win, game.ended);
    }

    [Fact]
    public void CampaignCountsTheSameFlagOrEnemyOnce()
    {
        GameFlag flag = Make<GameFlag>("flag");
        SEnemy first = Make<SEnemy>("enemy 1");
        Make<SEnemy>("enemy 2");
        CampaignGame game = StartCampaign();

        game.ActivateGameFlag(flag);
        game.ActivateGameFlag(flag);
        Kill(first);
        Kill(first);

        Assert.Equal(1, game.activatedFlags);
        Assert.Equal(1, game.killedEnemies);
        Assert.Equal(GameResult.none, game.ended);
    }

    [Fact]
    public void LoadedStageIsEnteredAndPassedOnlyOnce()
    {
        LevelController level = Make<LevelController>("level");
        CountingStage stage = Make<CountingStage>("stage");
        EventManager events = SinglentonMonoBehaviour<EventManager>.instance;

        level.LoadStage(new LevelStage { stageController = stage });
        level.TriggerStartStageEnter();
        events.TriggerEvent(new OnJumpStageEnterEvent());
        events.TriggerEvent(new OnJumpStagePassEvent());
        events.TriggerEvent(new OnJumpStagePassEvent());

        Assert.Equal(1, stage.entered);
        Assert.Equal(1, stage.passed);
    }

    [Fact]
    public void RestartRemovesTheAbandonedStagePassListener()
    {
        LevelController level = Make<LevelController>("level");
        CountingStage stage = Make<CountingStage>("stage");

        level.LoadStage(new LevelStage { stageController = stage });
        level.TriggerStartStageEnter();
        level.RemoveCurrentStageOnPassListener();
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnJumpStagePassEvent());

        Assert.Equal(0, stage.passed);
    }
}
