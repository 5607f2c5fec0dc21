// The player, shoot mode and enemies (issue 8, jobs P1-P6, W1-W2) through the host's level scene.
// No joint solver: where the game needs one to move a body, a test places it (and holds the ragdoll up).
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    SController c;
    SEnemy enemy;

    // Level 1 after the run stage's jump, the ragdoll held in the air.
    void Airborne(string weapon = "none")
    {
        GameData.instance.PPSetCurrentWeaponName(weapon);
        Run("load Level1");
        Wait(1);
        c = SPlayer.instance.controller;
        enemy = Object.FindObjectsOfType<SEnemy>().First();
        Run("down Canvas/runStageCanvas/runStartButton");
        Run("up Canvas/runStageCanvas/runStartButton");
        RunStageController.instance.OnSlowmotionEnd();
        foreach (SPhysicsLimb l in c.physicsController.physicsLimbs) l.rb.useGravity = false;
        Wait(0.1f);
    }

    static void Place(SPhysicsLimb[] limbs, Vector3 spine2At)
    {
        Vector3 d = spine2At - limbs[2].t.position;
        foreach (SPhysicsLimb l in limbs) l.t.position += d;
    }

    static float Spring(SController s) { return s.physicsController.physicsLimbs[1].hj.spring.spring; }

    [Fact]
    public void P1_SpawnTakesCustomHealthAndSavedSettings()
    {
        PlayerPrefs.SetInt("autoGrab", 0);
        PlayerPrefs.SetInt("jointParamsValue", 2);
        Run("load Level1");
        Wait(0.5f);
        SPlayer p = SPlayer.instance;
        Assert.Equal(150f, p.maxHealth);
        Assert.Equal(150f, p.health);
        Assert.Null(p.GetComponent<SEnemy>());
        Assert.False(p.controller.controllerSettings.useAutoGrab);
        Assert.Equal(JointsParamsState.weak_4_joint, p.controller.physicsController.jointParamsState);
        Assert.Equal(200f, Spring(p.controller)); // the saved preset on the very first spawn
        Assert.Equal(1f, GameControllerCanvas.instance.healthbar.targetValue);
    }

    // Rotating in free flight: after the forced jump the body keeps upright until a rotate button is held;
    // the right button turns it clockwise, the left one back.
    [Fact]
    public void P2_RotateButtonsTurnTheBodyInFlight()
    {
        Run("load Level0");
        Wait(1.2f);
        Run("down Canvas/runStageCanvas/runStartButton");
        Wait(0.3f);
        Run("up Canvas/runStageCanvas/runStartButton");
        Wait(1.5f);
        Run("click Canvas/runStageCanvas/forcedJumpButton");
        Transform root = SPlayer.instance.controller.physicsController.physicsLimbs[0].t;
        System.Func<float> tilt = () => Vector3.SignedAngle(Vector3.up, root.up, Vector3.forward);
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

    [Fact]
    public void P3_GrabTheLadderClimbsOnAndTheButtonLetsGo()
    {
        Airborne();
        HangClimbLadder climb = Object.FindObjectOfType<HangClimbLadder>();
        GameObject rung = new GameObject("rung");
        rung.layer = LayerMask.NameToLayer("grabable");
        rung.AddComponent<BoxCollider>();
        rung.transform.SetParent(climb.grabTrigger.transform, false);
        rung.transform.position = c.physicsController.grabLimbs[0].grabPoint.position;
        Wait(0.1f);
        Assert.True(c.physicsController.isGrabbing);
        Assert.True(climb.grabTrigger.isGrabed);
        Assert.True(Find("Canvas/inGameCanvas/grabButton").activeInHierarchy);
        Wait(1.5f);
        Assert.True(climb.isGrabbingLadder);
        Assert.Equal(SCState.p_to_a, c.controllerState); // blending the ragdoll into the climb pose
        Run("click Canvas/inGameCanvas/grabButton");
        Assert.False(c.physicsController.isGrabbing);
        Assert.False(climb.grabTrigger.isGrabed);
    }

    [Fact]
    public void P4_DamageLowersHealthAndTheBarFollowsUntilDeath()
    {
        Airborne();
        bool died = false;
        EventManager.instance.AddListener<OnPlayerDeathEvent>(e => died = true);
        SPhysicsLimb head = c.physicsController.physicsLimbs[3];
        head.GetDamage(new BulletDamageArgs { damage = 10, weaponName = "rifle" });
        float h = SPlayer.instance.health;
        Assert.True(h < 150);
        Assert.Equal(h / 150f, GameControllerCanvas.instance.healthbar.targetValue, 3);
        head.GetDamage(new ExplosionDamageArgs { damage = 1000 });
        Assert.Equal(SCondition.dead, SPlayer.instance.condition);
        Assert.True(died);
        Assert.Equal(0f, GameControllerCanvas.instance.healthbar.targetValue);
        Assert.Equal(GameState.ended, GameController.instance.gameState);
    }

    [Fact]
    public void P5_StuntButtonPlaysAndLerpBlendsIntoAPose()
    {
        Airborne();
        string stunt = PlayerPrefs.GetString("cell_0");
        Run("click Canvas/inGameCanvas/stuntButton0");
        Assert.Equal(stunt, c.animationController.anim.stateName);
        bool done = false;
        c.lerpController.LerpPhysicsToAnimation(c, () => done = true);
        Assert.Equal(SCState.p_to_a, c.controllerState);
        Wait(1);
        Assert.True(done);
        Assert.Equal(SCState.animation, c.controllerState);
    }

    [Fact]
    public void P6_JointSliderAppliesAndSavesThePreset()
    {
        Airborne();
        Run("set Canvas/inGameCanvas/jointParamsStateSlider 3");
        Assert.Equal(250f, Spring(c));
        Assert.Equal(3, PlayerPrefs.GetInt("jointParamsValue"));
    }

    [Theory]
    [InlineData("rifle")]
    [InlineData("shotgun")]
    [InlineData("sniper")]
    public void W1_ShootModeFiresTheEquippedGunAtAnEnemy(string weapon)
    {
        Airborne(weapon);
        Run("click Canvas/inGameCanvas/activateShootModeButton");
        Wait(0.5f);
        Assert.Equal(SCState.shoot_mode, c.controllerState);
        Assert.True(Time.timeScale < 0.2f);
        Assert.Contains("Canvas/shootModeCanvas/ammoText: 10/30", Run("show"));
        SWeaponIK ik = c.weaponController.weaponIK;
        float aim = ik.aimingAngle;
        Run("down Canvas/shootModeCanvas/rotateRightButton");
        Wait(0.2f);
        Run("up Canvas/shootModeCanvas/rotateRightButton");
        Assert.True(ik.aimingAngle < aim);
        Transform muzzle = c.weaponController.currentWeapon.shootPoint;
        Place(enemy.p.physicsLimbs, muzzle.position + muzzle.right * 4);
        Run("down Canvas/shootModeCanvas/shootInputButton");
        Run("up Canvas/shootModeCanvas/shootInputButton");
        Assert.True(enemy.health < 100);
        Assert.Contains("ammoText: 9/30", Run("show"));
        Run("click Canvas/shootModeCanvas/stopShootingButton");
        Wait(1);
        Assert.Equal(SCState.physics, c.controllerState);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Find("Canvas/shootModeCanvas").activeSelf);
        Run("click Canvas/inGameCanvas/activateShootModeButton");
        Assert.Contains("ammoText: 9/30", Run("show"));
        Wait(16); // the real-time limit
        Assert.Equal(SCState.physics, c.controllerState);
    }

    [Fact]
    public void W2_EnemyShootsThePlayerAndItsDeathCountsAsAKill()
    {
        Airborne();
        EnemyWeaponController ew = enemy.enemyWeaponController;
        Place(c.physicsController.physicsLimbs, enemy.p.physicsLimbs[2].t.position + new Vector3(-5, 6, 0));
        Wait(1.5f);
        Assert.Equal(EnemyWeapnControllerState.attacking, ew.weaponControllerState);
        Assert.True(ew.followTargetSuccess);
        // The hands would swing the gun onto the target: hold it there.
        Transform gun = ew.currentWeapon.weaponT;
        gun.GetComponent<Rigidbody>().isKinematic = true;
        gun.position = ew.physicsArmsIKRoot.position;
        gun.rotation = Quaternion.FromToRotation(ew.currentWeapon.shootPoint.right, ew.target.position - gun.position) * gun.rotation;
        Wait(0.1f);
        Assert.True(SPlayer.instance.health < 150);
        SPhysicsLimb spine = enemy.p.physicsLimbs[2];
        spine.GetDamage(new ExplosionDamageArgs { damage = 60 });
        Assert.Equal(enemy.health / 100f, enemy.healthbar.targetValue, 3);
        spine.GetDamage(new ExplosionDamageArgs { damage = 60 });
        Assert.Equal(SCondition.dead, enemy.condition);
        Wait(0.1f);
        Assert.Contains("enemiesText: 1/1", Run("show"));
    }
}
