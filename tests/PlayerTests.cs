// The player, shoot mode and enemies through the host's level scene.
using System.Linq;
using UnityEngine;
using ValdatixUtils.Monetization;
using Xunit;

public class PlayerTests : GameTest
{
    SController c;
    SEnemy enemy;

    const string S = "Canvas/shootModeCanvas/";

    // Level 1 bought with the weapon it needs, and played from its start: the run, then the forced jump that
    // flies toward the ladder.
    void Airborne(string weapon = "rifle", int price = 300, int presses = 1)
    {
        BuyWeapon(weapon, price, presses);
        BuyLevel("Campaign", 1);
        Run("load Level1");
        Wait(1.2f);
        c = SPlayer.instance.controller;
        enemy = Object.FindObjectsOfType<SEnemy>().First();
        RunAndJump();
    }

    // On from the flight: the ladder grabbed and climbed to the jump stage, the jump, shoot mode, and the
    // gun turned down onto the enemy ahead.
    void AimAtTheEnemy(string weapon = "rifle", int price = 300, int presses = 1)
    {
        Airborne(weapon, price, presses);
        Wait(4f);
        Hold("Canvas/ladderStageCanvas/forwardClimbButton", 3f);
        Wait(1f);
        Hold("Canvas/jumpStageCanvas/jumpStartButton", 0.3f);
        Wait(0.5f);
        Run("click Canvas/inGameCanvas/activateShootModeButton");
        Hold(S + "rotateRightButton", 3f);
    }

    static void Fire()
    {
        Run("down " + S + "shootInputButton");
        Run("up " + S + "shootInputButton");
    }

    static float Spring(SController s) { return s.physicsController.physicsLimbs[1].hj.spring.spring; }

    [Fact]
    public void P1_SpawnTakesCustomHealthOutfitAndSavedSettings()
    {
        const string O = "outfitCanvasManager/";
        BuyInShop("outfitMenuButton", O + "group0/content/item1", O + "lockedItemBuyButton", 200); // the helmet
        BuyWeapon("rifle", 300);
        BuyLevel("Campaign", 1);
        Run("load Level1");
        Wait(0.5f);
        string show = Run("show");
        Assert.Matches(@"\nPlayer\(Clone\): at .*, health 150/150.*, wears Helmet", show);
        Assert.Contains("Canvas/gameControllerCanvas/healthbar [health bar, fill 1.00]", show);
        SPlayer p = SPlayer.instance;
        Assert.Null(p.GetComponent<SEnemy>());

        // Auto-grab turned off in High Tower's before-game screen stays off for the next spawn.
        BuyLevel("Parkour", 10);
        Run("load Level4");
        Wait(0.5f);
        Run("click Canvas/beforeGameCanvas/autoGrabButton");
        Run("load Level4");
        Assert.False(SPlayer.instance.controller.controllerSettings.useAutoGrab);
    }

    // Rotating in free flight: after the forced jump the body keeps upright until a rotate button is held;
    // the right button turns it clockwise, the left one back.
    [Fact]
    public void P2_RotateButtonsTurnTheBodyInFlight()
    {
        Run("load Level0");
        Wait(1.2f);
        RunAndJump();
        System.Func<float> tilt = () => Number(Run("show"), @"\nPlayer\(Clone\): at [-0-9.]+ [-0-9.]+, angle ");
        Wait(0.2f);
        Assert.Equal(0f, tilt(), 1);
        Run("down Canvas/inGameCanvas/rotateRightButton");
        Wait(0.2f);
        Run("up Canvas/inGameCanvas/rotateRightButton");
        float right = tilt();
        Assert.True(right < -45, "tilt " + right);
        Run("down Canvas/inGameCanvas/rotateLeftButton");
        Wait(0.2f);
        Run("up Canvas/inGameCanvas/rotateLeftButton");
        Assert.True(tilt() > right + 45, "tilt " + tilt());
    }

    // P3, L5: the hand grabs the ladder on the way, and the ladder is told at the first hand's grab; held, it
    // becomes the ladder stage; the button, shown only while something is held, lets go.
    [Fact]
    public void P3_GrabTheLadderClimbsOnAndTheButtonLetsGo()
    {
        Airborne();
        Assert.False(Find("Canvas/inGameCanvas/grabButton").activeInHierarchy);
        HangClimbLadder climb = Object.FindObjectOfType<HangClimbLadder>();
        int frames = 0;
        for (; frames < 60 && !c.physicsController.isGrabbing; frames++) Wait(GameHost.Dt);
        Assert.True(climb.grabTrigger.isGrabed);
        Wait(1f - frames * GameHost.Dt);
        Assert.True(c.physicsController.isGrabbing);
        Assert.True(Find("Canvas/inGameCanvas/grabButton").activeInHierarchy);
        Wait(1.5f);
        Assert.True(climb.isGrabbingLadder);
        Assert.Equal(SCState.p_to_a, c.controllerState); // blending the ragdoll into the climb pose
        Assert.Equal(StageState.active, LadderStageController.instance.stageState);
        Run("click Canvas/inGameCanvas/grabButton");
        Assert.False(c.physicsController.isGrabbing);
        Assert.False(climb.grabTrigger.isGrabed);
    }

    // P3: in Ledges, the jump's hand grabs the ledge, and held it climbs onto the run stage. The steepest jump meets the rod slowly at the top of its flight: a hand grabs it, frees
    // it, and the player hangs from it alive until the grab button lets go.
    [Fact]
    public void P3_TheLedgeClimbsOntoTheRunStageAndAHandHangsFromTheRod()
    {
        BuyLevel("Campaign", 5);
        Run("load Level5");
        Wait(1.2f);
        Hold("Canvas/jumpStageCanvas/jumpStartButton", 0.3f);
        Wait(2f);
        Assert.True(SPlayer.instance.controller.physicsController.isGrabbing);
        Wait(3f);
        Assert.Equal(StageState.active, RunStageController.instance.stageState);

        Run("load Level5");
        Wait(1.2f);
        Grab rod = Object.FindObjectOfType<Grab>();
        Hold("Canvas/jumpStageCanvas/jumpStartButton", 0.6f);
        Wait(2.5f);
        Assert.False(rod.rodRb.isKinematic);
        Assert.True(SPlayer.instance.controller.physicsController.isGrabbing);
        Assert.True(Number(Run("show"), @"\nPlayer\(Clone\): .*, health ") > 0);
        Run("click Canvas/inGameCanvas/grabButton");
        Assert.False(SPlayer.instance.controller.physicsController.isGrabbing);
    }

    // P4, H2, L8: riding on past the end line carries the rider into the saw, which cuts it: the health
    // and its bar fall until it dies, and the level is lost.
    [Fact]
    public void P4_TheSawCutsTheRiderUntilDeath()
    {
        BuyLevel("Campaign", 2);
        Run("load Level2");
        CircularSaw saw = Find<CircularSaw>("saw");
        bool died = false;
        EventManager.instance.AddListener<OnPlayerDeathEvent>(e => died = true);
        Wait(1f);
        Assert.True(saw.audioSource.mute);
        Hold("Canvas/vehicleStageCanvas/gasGroup/gasButton", 0.3f);
        string cut = "";
        for (int i = 0; i < 200 && !cut.Contains("sound: saw_cut"); i++)
        {
            cut += Run("wait 0.05");
        }
        Assert.Contains("sound: saw_cut", cut);
        Assert.Equal(StageState.passed, VehicleStageController.instance.stageState);
        string show = Run("show");
        // The player line is the rider's ragdoll, carried along by the bike from 0 to the saw.
        Assert.InRange(Number(show, @"\nPlayer\(Clone\): at ") - VehicleStageController.instance.currentVehicle.transform.position.x, -0.5f, 0.5f);
        Assert.False(saw.audioSource.mute);
        float h = Number(show, @"\nPlayer\(Clone\): .*, health ");
        Assert.True(h < 100);
        Assert.True(Number(show, "healthbar \\[health bar, fill ") < 1f); // on its way down
        Assert.True(Number(show, "healthbar \\[health bar, fill ") > h / 100f + 0.1f); // smoothly, behind the health
        Wait(1.5f);
        show = Run("show");
        Assert.Matches(@"\nPlayer\(Clone\): .*, dead", show);
        Assert.Contains("healthbar [health bar, fill 0.00]", show);
        Assert.True(died);
        Assert.Equal(GameResult.lose, GameController.instance.gameResult);
        Assert.Contains("loseGroup/loseGroupRestartButton [button]", show);
    }

    // Level 3's stunt buttons show (the first levels hide them): the second holds Flip.
    [Fact]
    public void P5_StuntButtonPlaysAndLerpBlendsIntoAPose()
    {
        BuyLevel("Parkour", 3);
        Run("load Level3");
        Wait(1.2f);
        RunAndJump();
        Wait(0.5f);
        Assert.Contains("Canvas/inGameCanvas/stuntButton1/stuntIconImage [image, sprite stunt_flip_0]", Run("show"));
        Run("down Canvas/inGameCanvas/stuntButton1");
        Assert.Matches(@"\nPlayer\(Clone\): .*, playing stunt_flip_0", Run("show"));
        Run("up Canvas/inGameCanvas/stuntButton1");
        // The jump stage's gate blends the ragdoll into the stage's pose.
        c = SPlayer.instance.controller;
        bool blended = false;
        for (int i = 0; i < 60 && !blended; i++)
        {
            Wait(0.05f);
            blended = c.controllerState == SCState.p_to_a;
        }
        Assert.True(blended);
        Wait(1.5f);
        Assert.Equal(SCState.animation, c.controllerState);
        Assert.Equal(StageState.active, JumpStageController.instance.stageState);
    }

    [Fact]
    public void P6_JointSliderAppliesAndSavesThePreset()
    {
        // Outside High Tower the slider is hidden, and set refuses it: High Tower shows the default below.
        Run("load Level0");
        Assert.Equal("error: 'Canvas/inGameCanvas/jointParamsStateSlider' is not active", Run("set Canvas/inGameCanvas/jointParamsStateSlider 3"));
        BuyWeapon("rifle", 300); // High Tower needs a weapon
        BuyLevel("Parkour", 10);
        System.Action fly = () =>
        {
            Run("load Level4"); // High Tower's ID shows the slider
            Wait(1.2f);
            RunAndJump();
        };
        fly();
        Assert.Contains("Canvas/inGameCanvas/jointParamsStateSlider [slider, value 6]", Run("show"));
        Run("set Canvas/inGameCanvas/jointParamsStateSlider 3");
        Assert.Equal(250f, Spring(SPlayer.instance.controller));
        Assert.Equal(3, PlayerPrefs.GetInt("jointParamsValue"));

        // The next spawn takes the saved preset, and the slider shows it.
        Wait(3f); // the flight ends on the jump stage
        fly();
        Assert.Contains("Canvas/inGameCanvas/jointParamsStateSlider [slider, value 3]", Run("show"));
        Assert.Equal(250f, Spring(SPlayer.instance.controller));
    }

    // W1: shoot mode in the jump over the ladder, the gun turned down onto the enemy: a hit (the sniper's, nearest
    // first, takes the head and kills), the ammo counts down; leaving shoot mode gives back time; an emptied magazine
    // reloads in the session; the real-time limit ends it too, counted from its own start.
    [Theory]
    [InlineData("rifle", 300, 1)]
    [InlineData("shotgun", 0, 2)]
    [InlineData("sniper", 5000, 1)]
    public void W1_ShootModeFiresTheEquippedGunAtAnEnemy(string weapon, int price, int presses)
    {
        if (weapon == "shotgun") AdManager.rewardedResultForTests = RewardedResult.complete; // its two ads are watched
        AimAtTheEnemy(weapon, price, presses);
        Assert.Equal(SCState.shoot_mode, c.controllerState);
        Assert.True(Time.timeScale < 0.2f);
        string show = Run("show");
        Assert.Contains(S + "ammoText: 10/30", show);
        Assert.Matches(@"\nEnemy0: [^\n]*, health 100/100", show);
        Fire();
        Assert.DoesNotMatch(@"\nEnemy0: [^\n]*, health 100/100", Run("show"));
        Assert.Contains("ammoText: 9/30", Run("show"));
        if (weapon == "sniper")
        {
            Assert.Matches(@"\nEnemy0: [^\n]*, dead", Run("show")); // the level is won at the last flag
            EmptyAndReload();
            return;
        }
        Run("click " + S + "stopShootingButton");
        Wait(1);
        Assert.Equal(SCState.physics, c.controllerState);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Find("Canvas/shootModeCanvas").activeSelf);
        Run("click Canvas/inGameCanvas/activateShootModeButton");
        Assert.Contains("ammoText: 9/30", Run("show"));
        EmptyAndReload();

        Wait(10); // past the first session's 15 s, which ended early
        Assert.Equal(SCState.shoot_mode, c.controllerState);
        Wait(3); // this session's own real-time limit
        Assert.Equal(SCState.physics, c.controllerState);
    }

    // The magazine emptied by a held trigger reloads within the session: the reload sound, a full magazine.
    static void EmptyAndReload()
    {
        Hold(S + "shootInputButton", 1.2f);
        Assert.Contains("ammoText: Reloading...", Run("show"));
        Assert.Contains("sound: rifle_reload", Run("wait 1.5"));
        Assert.Contains("ammoText: 10/20", Run("show"));
    }

    // W2, L14: the enemy takes the flying player as its target, aims and its shots hurt; four rifle hits kill it,
    // its health bar falling with each, and the kill counts.
    [Fact]
    public void W2_TheEnemyAimsShootsAndDiesToShotsCountingAsAKill()
    {
        AimAtTheEnemy();
        EnemyWeaponController ew = enemy.enemyWeaponController;
        Assert.Equal(EnemyWeapnControllerState.attacking, ew.weaponControllerState); // the player is in its range
        Assert.True(ew.followTargetSuccess);
        Assert.Same(SPlayer.instance.controller, ew.targetController);
        Assert.Matches(@"\nPlayer\(Clone\): [^\n]*, health 1[0-4][0-9](\.[0-9]+)?/150", Run("show")); // its shots hit
        Fire();
        Wait(2f); // the bar's smoothing, in slow motion
        string show = Run("show");
        float h = Number(show, @"\nEnemy0: .*, health ");
        Assert.True(h < 100);
        Assert.InRange(Number(show, @"\nEnemy0: .*, health bar "), h / 100f - 0.02f, 0.99f); // falling toward it
        for (int i = 0; i < 3; i++)
        {
            Wait(0.2f); // the rifle's shot delay
            Fire();
        }
        show = Run("show");
        Assert.Matches(@"\nEnemy0: .*, dead", show);
        Assert.Contains("enemiesText: 1/1", show);
    }
}
