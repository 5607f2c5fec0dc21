// Playing a level, typed as a user would through the host's level scenes.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : GameTest
{
    const string C = "Canvas/";
    const string G = "Canvas/gameControllerCanvas/";

    static bool Shown(string path)
    {
        GameObject go = Find(path);
        return go != null && go.activeInHierarchy;
    }

    // Waits, frame by frame, and gives the most helper skeletons that the ragdoll's blends held at once.
    static int MostBlendSkeletons(float seconds)
    {
        int most = 0;
        for (float t = 0; t < seconds; t += GameHost.Dt)
        {
            Wait(GameHost.Dt);
            most = Mathf.Max(most, Object.FindObjectsOfType<SAController>().Count(a => a.name == "AnimationSkeleton(Clone)"));
        }
        return most;
    }

    // Level 1's run and forced jump: a hand grabs the ladder on the way, and the ladder stage starts.
    static void ToLadder()
    {
        Wait(1.2f);
        RunAndJump();
        Wait(4.2f);
        Assert.Equal(StageState.active, LadderStageController.instance.stageState);
    }

    [Fact]
    public void L1_Level1StartsWithPlayerEnemyFlagsAndRunStage()
    {
        BuyWeapon("rifle", 300); // Armed Rooftops needs a weapon
        BuyLevel("Campaign", 1);
        Run("load Level1");
        Wait(0.5f);
        Assert.Equal(1, MGameController.instance.totalEnemies);
        Assert.Equal(2, MGameController.instance.totalFlags);
        Assert.Equal(150f, SPlayer.instance.maxHealth);
        Assert.Equal(StageState.active, RunStageController.instance.stageState);
        Assert.Contains("Canvas/runStageCanvas", Run("show"));
    }

    // L2, L3, L4, L7, L16: the tutorial played through: the first press starts gameplay, the jump passes the
    // run stage, the jump stage's gate loads it with the in-game before-group, blending once though three spine
    // limbs cross it; its jump passes on the jump callback, and the flag wins the tutorial, pays the first reward
    // and saves the level completed.
    [Fact]
    public void L2_L3_L4_L7_TutorialPlayedThroughWins()
    {
        Run("load Level0");
        Wait(1.2f);
        Assert.False(Shown(C + "beforeGameCanvas/weaponMenuButton"));
        Assert.False(Shown(C + "beforeGameCanvas/autoGrabButton"));
        // Before the run only the run button is shown; in the zone only the angle and forced-jump buttons.
        string before = Run("show");
        Assert.Contains("runStageCanvas/beforeRunGroup/runStartButton [hold button]", before);
        Assert.DoesNotContain("runDirectionGroup", before);
        Assert.StartsWith("error:", Run("click " + C + "runStageCanvas/runDirectionGroup/forcedJumpButton"));
        Hold(C + "runStageCanvas/beforeRunGroup/runStartButton", 0.3f);
        Assert.Equal(GameState.gameplay, GameController.instance.gameState);
        Assert.True(CanvasController.instance.beforeGameGroupHided);
        Assert.Equal(RunStageController.RunStageState.isRunning, RunStageController.instance.runStageState);
        Wait(1.7f); // in the zone, past the run button's fade-out
        string zone = Run("show");
        Assert.Contains("runStageCanvas/runDirectionGroup/leftAngleButton [hold button]", zone);
        Assert.DoesNotContain("runStartButton", zone);
        Run("click " + C + "runStageCanvas/runDirectionGroup/forcedJumpButton");
        Assert.Equal(RunStageController.RunStageState.end, RunStageController.instance.runStageState);
        Assert.Equal(SCState.physics, SPlayer.instance.controller.controllerState);
        Assert.Equal(1, MostBlendSkeletons(3f));
        Assert.Equal(StageState.active, JumpStageController.instance.stageState);
        Assert.Same(JumpStageController.instance, LevelController.instance.currentStage.stageController);
        Assert.False(CanvasController.instance.beforeGameGroupHided);
        Assert.True(Shown(C + "beforeGameCanvas/autoGrabButton"));
        Assert.True(Shown(C + "jumpStageCanvas/jumpStartButton"));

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
        BuyWeapon("rifle", 300); // Armed Rooftops needs a weapon
        BuyLevel("Campaign", 1);
        Run("load Level1");
        ToLadder();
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
        ToLadder();
        Run("down " + C + "ladderStageCanvas/forwardClimbButton");
        Wait(5f);
        Assert.Equal(StageState.active, JumpStageController.instance.stageState);
        Assert.Same(JumpStageController.instance, LevelController.instance.currentStage.stageController);
    }

    // L5: the forced drop and the hang pass the ladder stage too; the hang holds the player at the hands'
    // height until the grab button lets go.
    [Fact]
    public void L5_LadderDropAndHangPass()
    {
        const string player = "Player\\(Clone\\): at [-0-9.]+ ";
        BuyWeapon("rifle", 300); // Armed Rooftops needs a weapon
        BuyLevel("Campaign", 1);
        Run("load Level1");
        foreach (string button in new[] { "dropButton", "hangButton" })
        {
            ToLadder();
            Run("click " + C + "ladderStageCanvas/" + button);
            Assert.Equal(StageState.none, LadderStageController.instance.stageState);
            Assert.Equal(SCState.physics, SPlayer.instance.controller.controllerState);
            if (button == "dropButton") Run("click " + G + "restartButton");
        }
        float y = Number(Run("show"), player);
        Wait(3f);
        Assert.InRange(Number(Run("show"), player), y - 3, y + 1);
        Run("click " + C + "inGameCanvas/grabButton");
        Wait(1f);
        Assert.True(Number(Run("show"), player) < y - 5);
    }

    // L6: the rider stays on the bike while it rides; a dismount at an angle passes the stage and flies over
    // the saw into the jump stage's gate; the jump falls into the run stage's gate, which blends once.
    [Fact]
    public void L6_VehicleGasRideDismountIntoTheNextStages()
    {
        BuyLevel("Campaign", 2);
        Run("load Level2");
        Wait(1f);
        Hold(C + "vehicleStageCanvas/gasGroup/gasButton", 0.3f);
        Assert.Equal(GameState.gameplay, GameController.instance.gameState);
        Rigidbody bike = VehicleStageController.instance.currentVehicle.mainBodyRB;
        float x = bike.position.x;
        Wait(3f);
        string show = Run("show");
        Assert.True(bike.position.x > x + 2);
        Assert.True(SPlayer.instance.controller.physicsController.physicsLimbs[0].t.position.x > x + 2); // the rider on it
        Assert.Contains("dismountGroup/dismountButton [hold button]", show);
        Hold(C + "vehicleStageCanvas/dismountGroup/dismountButton", 0.2f);
        Assert.Equal(StageState.passed, VehicleStageController.instance.stageState);
        Assert.Equal(SCState.physics, SPlayer.instance.controller.controllerState);
        Wait(2f);
        Assert.Equal(StageState.active, JumpStageController.instance.stageState);
        Hold(C + "jumpStageCanvas/jumpStartButton", 0.3f);
        Wait(2f);
        Assert.Equal(1, MostBlendSkeletons(2f));
        Assert.Equal(StageState.active, RunStageController.instance.stageState);
    }

    // L9, L15 (keypad 1): the end screen's rewarded double fails with the ad stand-in, and a later press asks
    // again; next goes to the menu while the next level is locked and to it once bought; restart and menu load.
    [Fact]
    public void L9_EndScreenActions()
    {
        BuyLevel("Campaign", 2);
        Run("load Level2");
        Wait(1.2f);
        Run("key Keypad1");
        Wait(2f);
        Assert.Equal(550, Economy.instance.money);
        for (int i = 0; i < 2; i++)
        {
            Run("click " + G + "winGroup/winGroupRewardedButton");
            Wait(0.5f);
            Assert.Contains("dialogText: Video error! Try later.", Run("show"));
            Run("click " + C + "dialogWindow/singleButtonGroup/Button0");
            Wait(0.5f);
            Assert.DoesNotContain("Video error!", Run("show"));
        }
        Assert.Equal(550, Economy.instance.money);
        Run("click " + G + "winGroup/winGroupNextButton");
        Wait(2f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name); // Parkour Run is locked
        Assert.Equal((int)LevelState.locked, PlayerPrefs.GetInt(MenuLevelsCanvas.LEVEL_SAVE_STR + 3));

        BuyLevel("Parkour", 3);
        Run("load Level2");
        Wait(1.2f);
        Run("key Keypad1");
        Wait(2f);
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
        Run("load Level0");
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
        BuyLevel("Campaign", 2);
        Run("load Level0");
        Wait(1.2f);
        OnInGameRestartEvent raised = null;
        SinglentonMonoBehaviour<EventManager>.instance.AddListener<OnInGameRestartEvent>(e => raised = e);
        MapEvent.MapEventTrigger enter = Object.FindObjectOfType<MapEvent>().triggerEnterEvent;
        RunAndJump();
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
        Assert.True(Shown(C + "runStageCanvas/beforeRunGroup/runStartButton"));

        // On a vehicle start stage the restart brings the gas back, and the bike rides to the end line again.
        Run("load Level2");
        Wait(1.2f);
        Hold(C + "vehicleStageCanvas/gasGroup/gasButton", 0.3f);
        Wait(0.5f);
        Run("click " + C + "gameControllerCanvas/restartButton");
        Wait(1.5f);
        Assert.Contains("vehicleStageCanvas/gasGroup/gasButton [hold button]", Run("show"));
        Hold(C + "vehicleStageCanvas/gasGroup/gasButton", 0.3f);
        Wait(6f);
        Assert.Equal(StageState.passed, VehicleStageController.instance.stageState);

        // After the restart the bike waits for the gas, and L6's gas and dismount fly into the jump stage's gate as
        // on a fresh load (Level2's jump stage: JumpStageController.instance is still Level0's destroyed one).
        Run("click " + G + "restartButton");
        Wait(1.5f);
        Assert.Equal(0f, VehicleStageController.instance.currentVehicle.mainBodyRB.position.x, 2);
        Hold(C + "vehicleStageCanvas/gasGroup/gasButton", 0.3f);
        Wait(3f);
        Hold(C + "vehicleStageCanvas/dismountGroup/dismountButton", 0.2f);
        Wait(2f);
        Assert.Equal(StageState.active, Object.FindObjectOfType<JumpStageController>().stageState);
    }

    // L12: in the parkour level, play touches the three checkpoint flags (one in the forced jump's flight, two
    // in the jump stage's jump) and each counts once; the HUD shows the flags and the lifes.
    [Fact]
    public void L12_ParkourCountsFlagsInGameplay()
    {
        BuyLevel("Parkour", 3);
        Run("load Level3");
        Wait(1.2f);
        RunAndJump();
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

    // L13: the tutorial's flight leaves an exit event (once), crosses a stay event (again after its use delay)
    // and enters an enter event whose sound comes after its delay.
    [Fact]
    public void L13_MapEventsFireAsThePlayerPasses()
    {
        Run("load Level0");
        Wait(1.2f);
        MapEvent.MapEventTrigger enter = Object.FindObjectOfType<MapEvent>().triggerEnterEvent;
        RunAndJump();
        var steps = new System.Collections.Generic.List<string>();
        int entered = -1;
        for (int i = 0; i < 30; i++)
        {
            steps.Add(Run("wait 0.1"));
            if (entered < 0 && enter.currentEventState == MapEvent.EventState.used) entered = i;
        }
        System.Func<string, int> count = sound => steps.Sum(s => s.Split('\n').Count(l => l == "sound: " + sound));
        Assert.Equal(1, count("ui_swoosh"));
        Assert.True(count("glass_break_1") >= 2);
        Assert.All(steps, s => Assert.True(s.Split('\n').Count(l => l == "sound: glass_break_1") <= 1));
        Assert.Equal(1, count("ui_smash"));
        Assert.True(steps.FindIndex(s => s.Contains("sound: ui_smash")) >= entered + 4);
    }

    // L14: the HUD's texts and level name, the player's health bar, an enemy's world health bar (they fall
    // with hits in the saw and shoot-mode tests).
    [Fact]
    public void L14_HudAndHealthBars()
    {
        BuyWeapon("rifle", 300); // Armed Rooftops needs a weapon
        BuyLevel("Campaign", 1);
        Run("load Level1");
        Wait(1.2f);
        string show = Run("show");
        Assert.Contains(G + "lifesText: 3/3", show);
        Assert.Contains(G + "flagsText: 0/2", show);
        Assert.Contains(G + "enemiesText: 0/1", show);
        Assert.Contains(G + "levelNameText: Armed Rooftops", show);
        Assert.Contains(G + "healthbar [health bar, fill 1.00]", show);
        Assert.Contains(", health 100/100, health bar 1.00", show);
    }

    // L15: key R reloads scene 0, the menu.
    [Fact]
    public void L15_KeyRLoadsMenu()
    {
        Run("load Level0");
        Wait(1.2f);
        Run("key R");
        Wait(0.5f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }
}
