/*
 * Owns a map's stage list, the player instance and per-map limits on special equipment, and
 * decides which stage is current. Initialize wraps each configured stage controller in a
 * LevelStage, resets equipment counts, spawns the player and loads the initialization stage.
 * Loading a stage makes it current, publishes its controller as that type's static instance, and
 * registers one-shot listeners for the matching enter and pass events. TriggerStartStageEnter then
 * fires the enter event, which OnStageEnter forwards to that instance. The stage event types
 * declared below each report their own type through GetEventType for this dispatch.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

public class LevelController : MonoBehaviour
{
    public const string NO_WEAPON_TAG = "no-weapon";
    public const string WEAPON_REQUIRED_TAG = "weapon-required";
    public const string JETPACK_REQUIRED_TAG = "jetpack-required";
    public const string HOOK_REQUIRED_TAG = "hook-required";
    public const string PARACHUTE_REQUIRED_TAG = "parachute-required";

	/// <summary>
	/// Global access point read by other components such as HangClimbJump and the stage
	/// controllers.
	/// </summary>
	public static LevelController instance;

	public List<LevelStage> stages;
	/// <summary>
	/// Stage most recently accepted by LoadStage; enter/pass dispatch and ReturnToStartStage act on
	/// its controller.
	/// </summary>
	public LevelStage currentStage;

    /// <summary>
    /// The stage loaded by Initialize and returned to by ReturnToStartStage. RunStageController
    /// also compares its type on reset to decide whether to fade out the run canvas.
    /// </summary>
    [Header("Setup")]
	public LevelStage initializationStage;

    public Transform stickmanPlayerPrefab;

    /// <summary>
    /// Default limits; on every Initialize, startUseCount is copied into useCount, so the running
    /// counts reset per map.
    /// </summary>
    public List<SpecialEquipmentUseLimit> specialEquipmentUseLimits = new List<SpecialEquipmentUseLimit>()
    {
        new SpecialEquipmentUseLimit() { equipmentName = "jetpack", useCount = 1, startUseCount = 1},
        new SpecialEquipmentUseLimit() { equipmentName = "parachute", useCount = 1, startUseCount = 1},
        new SpecialEquipmentUseLimit() { equipmentName = "hook", useCount = 3, startUseCount = 3}
    };

    /// <summary>
    /// False only until the first stage has been initialized in this component's lifetime; it
    /// decides the value of currentStageIsFirst.
    /// </summary>
    private bool firstInitializationPassed = false;
    /// <summary>
    /// True only for the very first stage initialized. SStageHandler passes it on when setting up
    /// camera tracking.
    /// </summary>
    public bool currentStageIsFirst = false;

    public MapConfigurationData initMapData;

    public void Initialize(MapConfigurationData data)
    {
        initMapData = data;
        // Rebuilt on each call, so stages from a previous map are dropped. Its order follows
        // data.stageControllers, which is what the debug number keys index into.
        stages = new List<LevelStage>();

        for (int i = 0; i < data.stageControllers.Length; i++)
        {
            stages.Add(new LevelStage() { stageController = data.stageControllers[i] });
        }

        for(int i = 0; i < specialEquipmentUseLimits.Count; i++)
        {
            specialEquipmentUseLimits[i].useCount = specialEquipmentUseLimits[i].startUseCount;
        }

        // The first call marks the stage as first; any later call, such as for a new map, clears
        // it.
        if (!firstInitializationPassed)
        {
            currentStageIsFirst = true;
            firstInitializationPassed = true;
        }
        else
        {
            currentStageIsFirst = false;
        }

        // Order matters: stage entry uses SPlayer.instance, so the player must exist first.
        // LoadStage must also register its listeners before TriggerStartStageEnter fires them.
        InitializePlayer(data.playerConfiguration);
        LoadStage(initializationStage);
        TriggerStartStageEnter();
    }

    public void ReturnToStartStage()
    {
        // Resets the player and drops the current stage's pass listener, then resets that stage to
        // none before initializing the start stage. That reset must come first, because LoadStage
        // skips stages whose state is not none.
        SPlayer.instance.OnInGameRestart();
        RemoveCurrentStageOnPassListener();
        currentStage.stageController.OnResetToInitialStage();
        InitializeStage(initializationStage.stageController);
    }

    void Update()
    {
        // Debug keys 1 to 5 jump straight to stages 0 to 4, and R reloads scene 0.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            LoadStage(stages[0]);
            TriggerStartStageEnter();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            LoadStage(stages[1]);
            TriggerStartStageEnter();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            LoadStage(stages[2]);
            TriggerStartStageEnter();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            LoadStage(stages[3]);
            TriggerStartStageEnter();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            LoadStage(stages[4]);
            TriggerStartStageEnter();
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            SceneManager.LoadScene(0);
        }
    }

    public void RemoveCurrentStageOnPassListener()
    {
        // Only the pass listener matching the current controller's stage type is removed. The base
        // GetStageType returns null, which matches nothing and so removes nothing.
        var stageType = currentStage.stageController.GetStageType();

        if (stageType == typeof(RunStageController))
        {
            SinglentonMonoBehaviour<EventManager>.instance.RemoveListener<OnRunStagePassEvent>(OnStagePass);
        }
        if (stageType == typeof(JumpStageController))
        {
            SinglentonMonoBehaviour<EventManager>.instance.RemoveListener<OnJumpStagePassEvent>(OnStagePass);
        }
        if (stageType == typeof(LadderStageController))
        {
            SinglentonMonoBehaviour<EventManager>.instance.RemoveListener<OnLadderStagePassEvent>(OnStagePass);
        }
        if (stageType == typeof(VehicleStageController))
        {
            SinglentonMonoBehaviour<EventManager>.instance.RemoveListener<OnVehicleStagePassEvent>(OnStagePass);
        }
    }

    /// <summary>
    /// Linear search by exact name that returns -1 when no limit matches. For example,
    /// GetUsesCount("hook") gives 3 right after Initialize.
    /// </summary>
    public int GetUsesCount(string equipmentName)
    {
        for (int i = 0; i < specialEquipmentUseLimits.Count; i++)
        {
            if (equipmentName == specialEquipmentUseLimits[i].equipmentName)
            {
                return specialEquipmentUseLimits[i].useCount;
            }
        }

        return -1;
    }

    /// <summary>
    /// An unknown name changes nothing, and a name listed twice is decremented in each entry.
    /// </summary>
    public void CountSpecialEquipmentUse(string equipmentName, int useAmount)
    {
        for (int i = 0; i < specialEquipmentUseLimits.Count; i++)
        {
            if (equipmentName == specialEquipmentUseLimits[i].equipmentName)
            {
                specialEquipmentUseLimits[i].useCount -= useAmount;
            }
        }
    }

    public void InitializeStage(StageController stageController)
    {
        // Looks for the LevelStage wrapping this controller; a controller not in the list does
        // nothing.
        for(int i = 0; i < stages.Count; i++)
        {
            var stage = stages[i];
            if(stage.stageController == stageController)
            {
                // The outgoing stage is notified only when switching to a different controller.
                if(currentStage != null && currentStage.stageController != stageController)
                {
                    currentStage.stageController.OnSwitchToNewStage();
                }

                // Apart from the first-stage bookkeeping, every later stage change tells the
                // canvas that an in-game stage was entered.
                if (!firstInitializationPassed)
                {
                    firstInitializationPassed = true;
                    currentStageIsFirst = true;
                }
                else
                {
                    currentStageIsFirst = false;
                    CanvasController.instance.OnEnterInGameStage();
                }

                LoadStage(stage);
                TriggerStartStageEnter();
                break;
            }
        }
    }

    /// <summary>
    /// Spawns a fresh player from the prefab, configures it before publishing it as
    /// SPlayer.instance, then initializes it. Each call instantiates another player object.
    /// </summary>
    public void InitializePlayer(PlayerCustomConfiguration playerCustomConfiguration)
    {
        var playerTransform = Instantiate(stickmanPlayerPrefab);
        playerTransform.GetComponent<SPlayer>().ConfigurePlayer(playerCustomConfiguration);
        SPlayer.instance = playerTransform.GetComponent<SPlayer>();
        SPlayer.instance.Initialize();
    }

    public void TriggerStartStageEnter()
    {
        // Fires only the enter event matching the current stage's input type; any other input type
        // fires nothing.
        switch (currentStage.stageController.inputType)
        {
            case StageInputType.run:
                {
                    SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnRunStageEnterEvent());
                }
                break;
            case StageInputType.jump:
                {
                    SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnJumpStageEnterEvent());
                }
                break;
            case StageInputType.ladder:
                {
                    SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnLadderStageEnterEvent());
                }
                break;
            case StageInputType.vehicle:
                {
                    SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnVehicleStageEnterEvent());
                }
                break;
        }
    }

    public void LoadStage(LevelStage stage)
    {
        // A stage whose state is not none is refused, which leaves currentStage unchanged.
        if(stage.stageController.stageState != StageState.none)
        {
            return;
        }

        currentStage = stage;

        // Publishes the controller as its type's static instance, which OnStageEnter and
        // OnStagePass rely on, and registers once-only listeners. The cast throws
        // InvalidCastException if the controller's class does not match its inputType.
        switch (stage.stageController.inputType)
        {
            case StageInputType.run:
                {
                    RunStageController.instance = (RunStageController)currentStage.stageController;
                    SinglentonMonoBehaviour<EventManager>.instance.AddListenerOnce<OnRunStageEnterEvent>(OnStageEnter);
                    SinglentonMonoBehaviour<EventManager>.instance.AddListenerOnce<OnRunStagePassEvent>(OnStagePass);
                }
                break;
            case StageInputType.jump:
                {
                    JumpStageController.instance = (JumpStageController)currentStage.stageController;
                    SinglentonMonoBehaviour<EventManager>.instance.AddListenerOnce<OnJumpStageEnterEvent>(OnStageEnter);
                    SinglentonMonoBehaviour<EventManager>.instance.AddListenerOnce<OnJumpStagePassEvent>(OnStagePass);
                }
                break;
            case StageInputType.ladder:
                {
                    LadderStageController.instance = (LadderStageController)currentStage.stageController;
                    SinglentonMonoBehaviour<EventManager>.instance.AddListenerOnce<OnLadderStageEnterEvent>(OnStageEnter);
                    SinglentonMonoBehaviour<EventManager>.instance.AddListenerOnce<OnLadderStagePassEvent>(OnStagePass);
                }
                break;
            case StageInputType.vehicle:
                {
                    VehicleStageController.instance = (VehicleStageController)currentStage.stageController;
                    SinglentonMonoBehaviour<EventManager>.instance.AddListenerOnce<OnVehicleStageEnterEvent>(OnStageEnter);
                    SinglentonMonoBehaviour<EventManager>.instance.AddListenerOnce<OnVehicleStagePassEvent>(OnStagePass);
                }
                break;
        }
    }

    /// <summary>
    /// Dispatches on the event's reported type to the currently published instance of that stage
    /// type.
    /// </summary>
    public void OnStageEnter(GameEvent e)
    {
        if (e.GetEventType() == typeof(OnRunStageEnterEvent))
        {
            RunStageController.instance.OnEnterStage((OnRunStageEnterEvent)e);
        }
        else if (e.GetEventType() == typeof(OnJumpStageEnterEvent))
        {
            JumpStageController.instance.OnEnterStage((OnJumpStageEnterEvent)e);
        }
        else if (e.GetEventType() == typeof(OnLadderStageEnterEvent))
        {
            LadderStageController.instance.OnEnterStage((OnLadderStageEnterEvent)e);
        }
        else if (e.GetEventType() == typeof(OnVehicleStageEnterEvent))
        {
            VehicleStageController.instance.OnEnterStage((OnVehicleStageEnterEvent)e);
        }
    }

    /// <summary>
    /// Same dispatch as OnStageEnter, for the pass events registered by LoadStage.
    /// </summary>
    public void OnStagePass(GameEvent e)
    {
        if (e.GetEventType() == typeof(OnRunStagePassEvent))
        {
            RunStageController.instance.OnPassStage((OnRunStagePassEvent)e);
        }
        else if (e.GetEventType() == typeof(OnJumpStagePassEvent))
        {
            JumpStageController.instance.OnPassStage((OnJumpStagePassEvent)e);
        }
        else if (e.GetEventType() == typeof(OnLadderStagePassEvent))
        {
            LadderStageController.instance.OnPassStage((OnLadderStagePassEvent)e);
        }
        else if (e.GetEventType() == typeof(OnVehicleStagePassEvent))
        {
            VehicleStageController.instance.OnPassStage((OnVehicleStagePassEvent)e);
        }
    }
}

/// <summary>
/// Serializable wrapper holding one stage controller in the level's stage list.
/// </summary>
[System.Serializable]
public class LevelStage
{
    public StageController stageController;
}

public class OnRunStageEnterEvent : GameEvent
{
    public System.Type GetEventType() { return typeof(OnRunStageEnterEvent); }
}

public class OnJumpStageEnterEvent : GameEvent
{
    public System.Type GetEventType() { return typeof(OnJumpStageEnterEvent); }
}

/// <summary>
/// Carries the run result. jumpPerformed is false when the jump was forced.
/// </summary>
public class OnRunStagePassEvent : GameEvent
{
    public float runSpeedPercent;
    public float jumpDirectionAngle;
    public bool jumpPerformed;
    public System.Type GetEventType() { return typeof(OnRunStagePassEvent); }
}

public class OnJumpStagePassEvent : GameEvent
{
    public float jumpAngle;
    public System.Type GetEventType() { return typeof(OnJumpStagePassEvent); }
}

public class OnLadderStageEnterEvent : GameEvent
{
    public System.Type GetEventType() { return typeof(OnLadderStageEnterEvent); }
}

public class OnLadderStagePassEvent : GameEvent
{
    public System.Type GetEventType() { return typeof(OnLadderStagePassEvent); }
}

public class OnVehicleStageEnterEvent : GameEvent
{
    public System.Type GetEventType() { return typeof(OnVehicleStageEnterEvent); }
}

public class OnVehicleStagePassEvent : GameEvent
{
    public System.Type GetEventType() { return typeof(OnVehicleStagePassEvent); }
}

/// <summary>
/// HangClimbJump listens for this event to cancel its pending delayed transition.
/// </summary>
public class OnInGameRestartEvent : GameEvent
{
    public StageController initialStageController;
    public StageController lastStageController;
    public System.Type GetEventType() { return typeof(OnInGameRestartEvent); }
}

public class OnPlayerDeathEvent : GameEvent
{
    public SPlayer player;
    public System.Type GetEventType() { return typeof(OnPlayerDeathEvent); }
}

/// <summary>
/// startUseCount is the editable default; useCount is hidden in the inspector and reset from
/// startUseCount on each Initialize.
/// </summary>
[System.Serializable]
public class SpecialEquipmentUseLimit
{
    public string equipmentName;
    public int startUseCount;
    [HideInInspector] public int useCount;
}
