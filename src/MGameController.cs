/*
 * Campaign controller: the level is won once activated flags and killed enemies reach their
 * totals, and it is lost when the player dies. Initialize runs from Awake; it registers the static
 * instance, subscribes to both death events and may rebuild the flag and enemy lists from the
 * scene. Enemy deaths and flag activations are deduplicated through private lists, refresh the
 * canvas stats and then call CheckGameState.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class MGameController : GameController
{
    public static MGameController instance;

    public List<GameFlag> gameFlags;
    List<GameFlag> activatedFlagsQueue;

    public List<SEnemy> enemies;
    List<SEnemy> killedEnemiesQueue;

    public int totalEnemies;
    public int killedEnemies;

    [HideInInspector]
    public int totalFlags;
    [HideInInspector]
    public int activatedFlags;

    protected override void Awake()
    {
        base.Awake();
        Initialize();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        // Keypad1 sets both counters to their totals so CheckGameState ends the level as a win,
        // Keypad2 forces a loss, and W pauses the editor through Debug.Break.
        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            activatedFlags = totalFlags;
            killedEnemies = totalEnemies;
            CheckGameState();
        }
        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            EndGameplay(GameResult.lose);
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            Debug.Break();
        }
    }

    public override void StartGame()
    {
        base.StartGame();

        for (int i = 0; i < enemies.Count; i++)
        {
            enemies[i].ConfigureEnemy();
        }
    }

    public override void EndGame()
    {
        base.EndGame();
    }

    public override void StartGameplay()
    {
        base.StartGameplay();
    }

    public override bool EndGameplay(GameResult _result)
    {
        // The shoot-mode and end-screen steps run only when the base call returns true, and that
        // result is returned to the caller.
        if (base.EndGameplay(_result))
        {
            if (SPlayer.instance.controller.weaponController.state == SWeaponControllerState.shoot)
            {
                SPlayer.instance.controller.weaponController.EndShootMode();
                SinglentonMonoBehaviour<SlowmotionManager>.instance.StopSlowmotion();
            }
            GameControllerCanvas.instance.ShowGameplayEndScreen();
            return true;
        }
        return false;
    }

    public override void RestartLevel()
    {
        base.RestartLevel();
    }

    public override void InGameRestart()
    {
        base.InGameRestart();
    }

    public void Initialize()
    {
        instance = this;

        SinglentonMonoBehaviour<EventManager>.instance.AddListener<EnemyDeathEvent>(OnEnemyDeath);
        SinglentonMonoBehaviour<EventManager>.instance.AddListener<OnPlayerDeathEvent>(OnPlayerDeath);

        killedEnemiesQueue = new List<SEnemy>();
        activatedFlagsQueue = new List<GameFlag>();
        
        // When the base flag mapIsConfigured is true, the inspector lists and counts are kept.
        // Otherwise every GameFlag and SEnemy in the scene is collected and both progress counters
        // restart at zero.
        if (!mapIsConfigured)
        {
            Debug.LogError("Configure map!");
            gameFlags = new List<GameFlag>((GameFlag[])FindObjectsOfType(typeof(GameFlag)));
            totalFlags = gameFlags.Count;
            activatedFlags = 0;

            enemies = new List<SEnemy>((SEnemy[])FindObjectsOfType(typeof(SEnemy)));
            totalEnemies = enemies.Count;
            killedEnemies = 0;
        }

        GameControllerCanvas.instance.UpdateStats();
    }

    public void OnEnemyDeath(EnemyDeathEvent e)
    {
        // Repeated death events for the same enemy count once, but CheckGameState still runs for a
        // repeat.
        if (!killedEnemiesQueue.Contains(e.enemy))
        {
            killedEnemiesQueue.Add(e.enemy);
            killedEnemies = killedEnemiesQueue.Count;

            GameControllerCanvas.instance.UpdateStats();
        }
        CheckGameState();
    }

    public override void ActivateGameFlag(GameFlag flag)
    {
        base.ActivateGameFlag(flag);
        // A flag counts only during gameplay state and only on its first activation.
        if (gameState == GameState.gameplay && !activatedFlagsQueue.Contains(flag))
        {
            activatedFlags++;
            activatedFlagsQueue.Add(flag);
            GameControllerCanvas.instance.UpdateStats();
        }

        CheckGameState();
    }

    public override void GotoMenu()
    {
        base.GotoMenu();
    }

    public void CheckGameState()
    {
        // A total of zero satisfies its half of the test at once. For example, with 0 flags and 3
        // enemies the third distinct death ends the level as a win.
        if (activatedFlags >= totalFlags && killedEnemies >= totalEnemies)
        {
            EndGameplay(GameResult.win);
        }
    }

    public void OnPlayerDeath(OnPlayerDeathEvent e)
    {
        EndGameplay(GameResult.lose);
    }

    public override GameType GetGameType()
    {
        return GameType.campaign;
    }

    public override System.Type GetGameControllerType()
    {
        return typeof(MGameController);
    }
}
