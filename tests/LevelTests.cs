// Level scene jobs (JOBS.md L1-L16), typed as a user would through the host's level scenes.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : GameTest
{
    const string C = "Canvas/";
    const string G = "Canvas/gameControllerCanvas/";

    static void Hold(string path, float seconds)
    {
        Run("down " + path);
        Wait(seconds);
        Run("up " + path);
    }

    static bool Shown(string path)
    {
        GameObject go = Find(path);
        return go != null && go.activeInHierarchy;
    }

    [Fact]
    public void L1_Level1StartsWithPlayerEnemyFlagsAndRunStage()
    {
        Run("load Level1");
        Wait(0.5f);
        Assert.Equal(1, MGameController.instance.totalEnemies);
        Assert.Equal(2, MGameController.instance.totalFlags);
        Assert.Equal(150f, SPlayer.instance.maxHealth);
        Assert.Equal(StageState.active, RunStageController.instance.stageState);
        Assert.Contains("Canvas/runStageCanvas", Run("show"));
    }

    // L2, L3, L13, L16: the tutorial's run: the first press starts gameplay, the jump passes the stage,
    // the map event on the way plays its sound, the jump stage's gate loads it with the in-game before-group.
    [Fact]
    public void L2_L3_TutorialRunPassesIntoJumpStage()
    {
        Run("load Level0");
        Wait(1.2f);
        Assert.False(Shown(C + "beforeGameCanvas/weaponMenuButton"));
        Assert.False(Shown(C + "beforeGameCanvas/autoGrabButton"));
        Hold(C + "runStageCanvas/runStartButton", 0.3f);
        Assert.Equal(GameState.gameplay, GameController.instance.gameState);
        Assert.True(CanvasController.instance.beforeGameGroupHided);
        Assert.Equal(RunStageController.RunStageState.isRunning, RunStageController.instance.runStageState);
        Wait(1.5f);
        Assert.Contains("runStageCanvas/leftAngleButton [hold button]", Run("show"));
        Run("click " + C + "runStageCanvas/forcedJumpButton");
        Assert.Equal(RunStageController.RunStageState.end, RunStageController.instance.runStageState);
        Assert.Equal(SCState.physics, SPlayer.instance.controller.controllerState);
        string log = Run("wait 3");
        Assert.Contains("sound: ui_smash", log);
        Assert.Equal(StageState.active, JumpStageController.instance.stageState);
        Assert.Same(JumpStageController.instance, LevelController.instance.currentStage.stageController);
        Assert.False(CanvasController.instance.beforeGameGroupHided);
        Assert.True(Shown(C + "beforeGameCanvas/autoGrabButton"));
        Assert.True(Shown(C + "jumpStageCanvas/jumpStartButton"));
    }

    // L4, L7, L15 (key 2): the jump stage passes on the jump callback; the flag wins the tutorial,
    // pays the first reward and saves the level completed.
    [Fact]
    public void L4_L7_JumpReachesFlagAndWins()
    {
        Run("load Level0");
        Wait(1.2f);
        Run("key Alpha2");
        Wait(1.2f);
        Assert.Equal(StageState.active, JumpStageController.instance.stageState);
        Hold(C + "jumpStageCanvas/jumpStartButton", 0.3f);
        Wait(0.5f);
        Assert.Equal(StageState.none, JumpStageController.instance.stageState);
        Assert.Equal(SCState.physics, SPlayer.instance.controller.controllerState);
        Wait(2f);
        Assert.Equal(GameResult.win, GameController.instance.gameResult);
        Assert.Equal(600, Economy.instance.money);
        Assert.Equal((int)LevelState.unlocked_completed, PlayerPrefs.GetInt(MenuLevelsCanvas.LEVEL_SAVE_STR + 0));
        string show = Run("show");
        Assert.Contains(G + "flagsText: 1/1", show);
        Assert.Contains(G + "winGroup/winGroupNextButton [button]", show);
        Assert.DoesNotContain("winGroupRewardedButton", show);
    }

    // L5: climb forward and back, jump off; climbing to the top goes on to the next stage.
    [Fact]
    public void L5_LadderClimbJumpAndNextStage()
    {
        Run("load Level1");
        Wait(1.2f);
        Run("key Alpha2");
        Wait(2f);
        LadderStageController ladder = LadderStageController.instance;
        Hold(C + "ladderStageCanvas/forwardClimbButton", 1f);
        float up = ladder.ladderClimbProgress;
        Assert.True(up > 0);
        Hold(C + "ladderStageCanvas/backClimbButton", 0.3f);
        Assert.True(ladder.ladderClimbProgress < up);
        Hold(C + "ladderStageCanvas/ladderJumpButton", 0.3f);
        Assert.Equal(StageState.none, ladder.stageState);
        Assert.Equal(SCState.physics, SPlayer.instance.controller.controllerState);

        Run("click " + G + "restartButton");
        Run("key Alpha2");
        Wait(2f);
        Run("down " + C + "ladderStageCanvas/forwardClimbButton");
        Wait(5f);
        Assert.Equal(StageState.active, JumpStageController.instance.stageState);
        Assert.Same(JumpStageController.instance, LevelController.instance.currentStage.stageController);
    }

    // L5: the forced drop and the hang pass the ladder stage too.
    [Fact]
    public void L5_LadderDropAndHangPass()
    {
        Run("load Level1");
        Wait(1.2f);
        foreach (string button in new[] { "dropButton", "hangButton" })
        {
            Run("key Alpha2");
            Wait(2f);
            Run("click " + C + "ladderStageCanvas/" + button);
            Assert.Equal(StageState.none, LadderStageController.instance.stageState);
            Assert.Equal(SCState.physics, SPlayer.instance.controller.controllerState);
            Run("click " + G + "restartButton");
        }
    }

    // L6: gas, then dismount at an angle passes the stage; the gas alone passes it at the end line.
    [Fact]
    public void L6_VehicleGasRideAndDismount()
    {
        Run("load Level2");
        Wait(1.2f);
        VehicleStageController stage = VehicleStageController.instance;
        Hold(C + "vehicleStageCanvas/gasGroup/gasButton", 0.3f);
        Assert.Equal(GameState.gameplay, GameController.instance.gameState);
        Wait(0.5f);
        Assert.True(stage.currentVehicle.mainBodyRB.velocity.x > 0);
        Assert.Contains("dismountGroup/dismountButton [hold button]", Run("show"));
        Hold(C + "vehicleStageCanvas/dismountGroup/dismountButton", 0.2f);
        Assert.Equal(StageState.passed, stage.stageState);
        Assert.Equal(SCState.physics, SPlayer.instance.controller.controllerState);

        Run("load Level2");
        Wait(1.2f);
        Hold(C + "vehicleStageCanvas/gasGroup/gasButton", 0.3f);
        Wait(4f);
        Assert.Equal(StageState.passed, VehicleStageController.instance.stageState);
        Assert.False(Shown(C + "vehicleStageCanvas"));
    }

    // L8: the player's death ends gameplay with the lose screen.
    [Fact]
    public void L8_PlayerDeathLoses()
    {
        Run("load Level1");
        Wait(1.2f);
        Hold(C + "runStageCanvas/runStartButton", 0.3f);
        SPlayer.instance.health = 0;
        Wait(1.5f);
        Assert.Equal(GameResult.lose, GameController.instance.gameResult);
        string show = Run("show");
        Assert.Contains(G + "loseGroup/loseGroupRestartButton [button]", show);
        Assert.DoesNotContain("winGroup", show);
    }

    // L9, L15 (keypad 1): the end screen's rewarded double fails with the ad stand-in; next, restart and menu load.
    [Fact]
    public void L9_EndScreenActions()
    {
        Run("load Level2");
        Wait(1.2f);
        Run("key Keypad1");
        Wait(2f);
        Assert.Equal(750, Economy.instance.money);
        Run("click " + G + "winGroup/winGroupRewardedButton");
        Wait(0.5f);
        Assert.Contains("dialogText: Video error! Try later.", Run("show"));
        Assert.Equal(750, Economy.instance.money);
        Run("click " + G + "winGroup/winGroupNextButton");
        Wait(2f);
        Assert.Equal("Level3", SceneManager.GetActiveScene().name);

        Run("load Level2");
        Wait(1.2f);
        Run("key Keypad2");
        Wait(2f);
        Run("click " + G + "loseGroup/loseGroupRestartButton");
        Wait(2f);
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        Assert.Equal(GameResult.none, GameController.instance.gameResult);
        Run("key Keypad2");
        Wait(2f);
        Run("click " + G + "loseGroup/loseGroupMenuButton");
        Wait(2f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    // L10: pause slows time to a stop, continue brings it back, menu leaves at normal time.
    [Fact]
    public void L10_PauseContinueAndMenu()
    {
        Run("load Level1");
        Wait(1.2f);
        Run("click " + G + "pauseButton");
        Wait(1f);
        Assert.True(Time.timeScale < 0.01f);
        Assert.True(Shown(G + "pauseGroup/continueButton"));
        Run("click " + G + "pauseGroup/continueButton");
        Wait(1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown(G + "pauseGroup"));
        Run("click " + G + "pauseButton");
        Wait(1f);
        Run("click " + G + "pauseGroup/menuButton");
        Wait(2f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    // L11: the restart raises the event, returns to the start stage, re-arms the map events and uses a life.
    [Fact]
    public void L11_InGameRestart()
    {
        Run("load Level0");
        Wait(1.2f);
        OnInGameRestartEvent raised = null;
        SinglentonMonoBehaviour<EventManager>.instance.AddListener<OnInGameRestartEvent>(e => raised = e);
        MapEvent.MapEventTrigger enter = Object.FindObjectOfType<MapEvent>().triggerEnterEvent;
        Hold(C + "runStageCanvas/runStartButton", 0.3f);
        Wait(1.5f);
        Run("click " + C + "runStageCanvas/forcedJumpButton");
        Wait(1f);
        Assert.Equal(MapEvent.EventState.used, enter.currentEventState);
        Run("click " + C + "inGameCanvas/restartButton");
        Assert.NotNull(raised);
        Assert.Same(RunStageController.instance, raised.initialStageController);
        Assert.Equal(MapEvent.EventState.ready_to_use, enter.currentEventState);
        Assert.Equal(1, GameController.instance.lifes);
        Assert.Contains(G + "lifesText: 2/3", Run("show"));
        Wait(1.5f);
        Assert.Equal(StageState.active, RunStageController.instance.stageState);
        Assert.Equal(RunStageController.RunStageState.none, RunStageController.instance.runStageState);
        Assert.True(Shown(C + "runStageCanvas/runStartButton"));
    }

    // L12: in the parkour level, play touches the three checkpoint flags (one in the forced jump's flight, two
    // in the jump stage's jump) and each counts once; the HUD shows the flags and the lifes.
    [Fact]
    public void L12_ParkourCountsFlagsInGameplay()
    {
        Run("load Level3");
        Wait(1.2f);
        Hold(C + "runStageCanvas/runStartButton", 0.3f);
        Wait(1.5f);
        Run("click " + C + "runStageCanvas/forcedJumpButton");
        Wait(3f);
        Assert.Equal(1, PGameController.instance.activatedFlags);
        Assert.Equal(StageState.active, JumpStageController.instance.stageState);
        Hold(C + "jumpStageCanvas/jumpStartButton", 0.3f);
        Wait(3f);
        Assert.Equal(3, PGameController.instance.activatedFlags);
        string show = Run("show");
        Assert.Contains(G + "flagsText: 3/3", show);
        Assert.Contains(G + "lifesText: 3/3", show);
    }

    // L13: enter, stay and exit run after their delay, once or again after the use delay.
    [Fact]
    public void L13_MapEventRepeatRules()
    {
        Run("load Level0");
        Wait(1.2f);
        MapEvent me = Object.FindObjectOfType<MapEvent>();
        Collider limb = SPlayer.instance.controller.physicsController.physicsLimbs[0].col;
        int fired = 0;
        me.triggerEnterEvent.triggerEvent.actionEvent.AddListener(() => fired++);
        me.SendMessage("OnTriggerEnter", limb);
        Assert.Equal(0, fired);
        Wait(0.6f);
        Assert.Equal(1, fired);
        me.SendMessage("OnTriggerEnter", limb);
        Wait(0.6f);
        Assert.Equal(1, fired);

        me.triggerExitEvent.repeatType = MapEvent.EventRepeatType.multiple;
        me.triggerExitEvent.currentEventState = MapEvent.EventState.ready_to_use;
        me.triggerExitEvent.useDelay = 1f;
        int exits = 0;
        me.triggerExitEvent.triggerEvent.actionEvent = new UnityEngine.Events.UnityEvent();
        me.triggerExitEvent.triggerEvent.actionEvent.AddListener(() => exits++);
        me.SendMessage("OnTriggerExit", limb);
        me.SendMessage("OnTriggerExit", limb);
        Assert.Equal(1, exits);
        Wait(1.1f);
        me.SendMessage("OnTriggerExit", limb);
        Assert.Equal(2, exits);
        me.triggerMask = 0;
        Wait(1.1f);
        me.SendMessage("OnTriggerExit", limb);
        Assert.Equal(2, exits);
    }

    // L14: the HUD's texts and level name, the player's health bar, an enemy's world health bar.
    [Fact]
    public void L14_HudAndHealthBars()
    {
        Run("load Level1");
        Wait(1.2f);
        string show = Run("show");
        Assert.Contains(G + "lifesText: 3/3", show);
        Assert.Contains(G + "flagsText: 0/2", show);
        Assert.Contains(G + "enemiesText: 0/1", show);
        Assert.Contains(G + "levelNameText: Armed Rooftops", show);
        RectTransform strip = GameControllerCanvas.instance.healthbar.healthbarStrip;
        float full = strip.sizeDelta.y;
        SPlayer.instance.health = 75;
        Wait(1f);
        Assert.InRange(strip.sizeDelta.y, full * 0.45f, full * 0.55f);

        SEnemy enemy = MGameController.instance.enemies[0];
        WorldHealthbar bar = enemy.GetComponentInChildren<WorldHealthbar>();
        enemy.health = enemy.maxHealth / 2;
        Wait(1f);
        Assert.InRange(bar.value, 0.45f, 0.55f);
        Assert.True(bar.aboveSpriteRenderer.enabled);
    }

    // L15: key R reloads scene 0, the menu.
    [Fact]
    public void L15_KeyRLoadsMenu()
    {
        Run("load Level4");
        Wait(1.2f);
        Run("key R");
        Wait(0.5f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }
}
