using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of the level scene's game controller (campaign MGameController, parkour PGameController):
/// starts the scene up, runs the game state, pays the reward and saves progress, restarts, and
/// leaves the scene.
/// </summary>
public abstract class GameController : MonoBehaviour
{
    public static GameController instance;

    public CanvasController canvasController;
    public LevelController levelController;
    public MapConfigurationData mapData;

    public int levelID;
    public bool mapIsConfigured;

    /// <summary>
    /// The HUD shows lifes + 1 / maxLifes + 1; an in-game restart during gameplay uses one.
    /// </summary>
    public int maxLifes = 2;
    public int lifes;

    public GameState gameState;
    public GameResult gameResult;
    public bool isAbleToRestart;

    /// <summary>
    /// Runs before the subclass's own start-up: instances and canvases must exist for it.
    /// </summary>
    protected virtual void Awake()
    {
        instance = this;
        LevelController.instance = levelController;
        LevelInfo info = GameData.instance.GetCurrentLevelInfo();
        if (info != null)
        {
            levelID = info.levelID;
        }
        lifes = maxLifes;
        gameState = GameState.beforeGameplay;
        gameResult = GameResult.none;
        canvasController.Initialize();
    }

    /// <summary>
    /// Every Awake has run, so enemies and flags are counted before the player is spawned.
    /// </summary>
    protected virtual void Start()
    {
        if (SceneTransition.instance != null)
        {
            SceneTransition.instance.Activate(false, () => { });
        }
        StartGame();
        levelController.Initialize(mapData);
    }

    protected virtual void Update()
    {
    }

    public virtual void StartGame()
    {
        gameState = GameState.beforeGameplay;
    }

    public virtual void EndGame()
    {
        isAbleToRestart = false;
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Called by the first input of every stage, so only the first call changes anything.
    /// </summary>
    public virtual void StartGameplay()
    {
        if (gameState == GameState.beforeGameplay)
        {
            gameState = GameState.gameplay;
        }
    }

    /// <summary>
    /// Accepts the first result only; a win pays the level's reward and saves the level as
    /// completed.
    /// </summary>
    public virtual bool EndGameplay(GameResult result)
    {
        if (gameState == GameState.ended)
        {
            return false;
        }
        gameState = GameState.ended;
        gameResult = result;
        if (result == GameResult.win)
        {
            PayWinReward();
        }
        EndGame();
        return true;
    }

    void PayWinReward()
    {
        string key = MenuLevelsCanvas.LEVEL_SAVE_STR + levelID;
        bool completedBefore = PlayerPrefs.GetInt(key, 0) >= (int)LevelState.completed1Stars;
        LevelInfo info = GameData.instance.GetCurrentLevelInfo();

        // The first reward is for the first completion, the last one for replays.
        int reward = 0;
        if (info.rewards != null && info.rewards.Length > 0)
        {
            reward = completedBefore ? info.rewards[info.rewards.Length - 1] : info.rewards[0];
        }
        GameData.instance.SetLastReward(reward);
        Economy.instance.money += reward;
        GameControllerCanvas.instance.UpdateMoneyText();

        if (!completedBefore)
        {
            info.levelState = LevelState.unlocked_completed;
            PlayerPrefs.SetInt(key, (int)LevelState.unlocked_completed);
        }
    }

    /// <summary>
    /// Back to the start stage: the restart event, every stage loadable again, map events reset.
    /// </summary>
    public virtual void InGameRestart()
    {
        if (!isAbleToRestart || gameState == GameState.ended)
        {
            return;
        }

        if (gameState == GameState.gameplay && lifes > 0)
        {
            lifes--;
        }

        LevelStage current = levelController.currentStage;
        SinglentonMonoBehaviour<EventManager>.instance.TriggerEvent(new OnInGameRestartEvent()
        {
            initialStageController = levelController.initializationStage.stageController,
            lastStageController = current.stageController
        });

        // The current stage is reset by LevelController; the others are only made loadable again.
        for (int i = 0; i < levelController.stages.Count; i++)
        {
            if (levelController.stages[i].stageController != current.stageController)
            {
                levelController.stages[i].stageController.stageState = StageState.none;
            }
        }
        levelController.ReturnToStartStage();

        MonoBehaviour[] behaviours = FindObjectsOfType<MonoBehaviour>();
        for (int i = 0; i < behaviours.Length; i++)
        {
            ILevelRestartable restartable = behaviours[i] as ILevelRestartable;
            if (restartable != null)
            {
                restartable.OnLevelRestart();
            }
        }

        GameControllerCanvas.instance.UpdateStats();
    }

    public virtual void ActivateGameFlag(GameFlag flag)
    {
        // Counting is done by the subclasses.
    }

    public virtual void RestartLevel()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        LeaveScene(() => SceneManager.LoadScene(sceneName));
    }

    /// <summary>
    /// The next level when it is unlocked (free or bought); else, as after the last level, the menu.
    /// </summary>
    public void NextLevel()
    {
        LevelInfo next = GameData.instance.GetLevelInfo(levelID + 1);
        if (next == null || PlayerPrefs.GetInt(MenuLevelsCanvas.LEVEL_SAVE_STR + next.levelID, 0) == (int)LevelState.locked)
        {
            GotoMenu();
            return;
        }
        LeaveScene(() => SceneManager.LoadScene(next.sceneName));
    }

    /// <summary>
    /// The menu is build index 0.
    /// </summary>
    public virtual void GotoMenu()
    {
        LeaveScene(() => SceneManager.LoadScene(0));
    }

    /// <summary>
    /// Normal time again (pause and slow motion run on the time scale), then the load behind the
    /// scene transition when there is one.
    /// </summary>
    void LeaveScene(System.Action load)
    {
        SinglentonMonoBehaviour<SlowmotionManager>.instance.ResetTimeScale();
        if (SceneTransition.instance != null)
        {
            SceneTransition.instance.Activate(true, load);
        }
        else
        {
            load();
        }
    }

    public abstract GameType GetGameType();

    public virtual System.Type GetGameControllerType()
    {
        return typeof(GameController);
    }
}
