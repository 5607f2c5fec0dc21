/*
 * Places the player's animated body at the start of a stage according to the stage's type.
 * InitializeWithStage checks GetStageType against the run, jump and ladder controller types; any
 * other type does nothing. Run and jump stages switch the controller to animation, disable the
 * physics body and lerp it to the animation. After 1 s they play the idle clip, move to the spawn
 * point and set camera tracking. Ladder stages do the equivalent setup immediately, at the
 * ladder's start point.
 */
using UnityEngine;

public class SStageHandler : MonoBehaviour
{
    public SPlayer player;
    public SController controller;
    public SPController physicsController;
    public SAController animationController;

    public void InitializeWithStage(StageController stage)
    {
        // These are separate ifs, but GetStageType returns a single type, so at most one branch
        // runs.
        if(stage.GetStageType() == typeof(RunStageController))
        {
            InitializeRunStage((RunStageController)stage);
        }
        if(stage.GetStageType() == typeof(JumpStageController))
        {
            InitializeJumpStage((JumpStageController)stage);
        }
        if(stage.GetStageType() == typeof(LadderStageController))
        {
            InitializeLadderStage((LadderStageController)stage);
        }
    }
    
    protected void InitializeRunStage(RunStageController runStageController)
    {
        controller.controllerState = SCState.animation;

        // Rotation is applied at once; position is set only in the delayed action.
        animationController.animationObjectTransform.rotation = Quaternion.FromToRotation(Vector3.right, runStageController.playerInitializationPoint.right);

        controller.EnableSPhysicsObject(false);
        controller.ShowSAnimationObjectGraphics(true);
        controller.lerpController.LerpPhysicsToAnimation(controller, null);

        // Runs after 1 s, so currentStageIsFirst is read then rather than at call time.
        SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() =>
        {
            animationController.PlayRunIdleAnimation();
            animationController.animationObjectTransform.position = runStageController.playerInitializationPoint.position;

            CameraFollow.instance.TrackSLimbsHolder(animationController, LevelController.instance.currentStageIsFirst, "spine0");
        }, 1);

    }

    protected void InitializeJumpStage(JumpStageController jumpStageController)
    {
        controller.controllerState = SCState.animation;
        animationController.animationObjectTransform.rotation = Quaternion.FromToRotation(Vector3.right, jumpStageController.playerInitializationPoint.right);

        controller.EnableSPhysicsObject(false);
        controller.ShowSAnimationObjectGraphics(true);
        controller.lerpController.LerpPhysicsToAnimation(controller, null);

        // Same 1 s delay as the run stage, with the jump idle clip instead.
        SinglentonMonoBehaviour<CoroutineManager>.instance.RunAction(() =>
        {
            animationController.PlayJumpIdleAnimation();
            animationController.animationObjectTransform.position = jumpStageController.playerInitializationPoint.position;

            CameraFollow.instance.TrackSLimbsHolder(animationController, LevelController.instance.currentStageIsFirst, "spine0");
        }, 1);
    }

    public void InitializeLadderStage(LadderStageController ladderStageController)
    {
        controller.controllerState = SCState.animation;

        controller.EnableSPhysicsObject(false);
        controller.ShowSAnimationObjectGraphics(true);

        // No delay or lerp here: the clip, the point from GetPlayerLadderPoint(0f) and the ladder
        // rotation are applied at once.
        animationController.PlayLadderClimbAnimation();
        animationController.animationObjectTransform.position = ladderStageController.GetPlayerLadderPoint(0f);
        animationController.animationObjectTransform.rotation = ladderStageController.GetLadderRotation();

        CameraFollow.instance.TrackSLimbsHolder(animationController, LevelController.instance.currentStageIsFirst, "spine0");
    }
}
