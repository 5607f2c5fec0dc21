/*
 * Parkour controller that registers the static instance and, in Awake, collects every GameFlag in
 * the scene to set the flag total. Flag activations during gameplay are counted once each and
 * refresh the canvas stats. This class adds no win check, and EndGameplay returns the base result
 * unchanged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class PGameController : GameController
{
    public static PGameController instance;

    public List<GameFlag> gameFlags;
    List<GameFlag> activatedFlagsQueue;

    [HideInInspector]
    public int totalFlags;
    [HideInInspector]
    public int activatedFlags;

    protected override void Awake()
    {
        base.Awake();
        instance = this;

        activatedFlagsQueue = new List<GameFlag>();

        // The scan runs without any condition, so flags assigned in the inspector are replaced.
        gameFlags = new List<GameFlag>((GameFlag[])FindObjectsOfType(typeof(GameFlag)));
        totalFlags = gameFlags.Count;
        activatedFlags = 0;
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void StartGame()
    {
        base.StartGame();

        GameControllerCanvas.instance.UpdateStats();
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
        return base.EndGameplay(_result);
    }

    public override void RestartLevel()
    {
        base.RestartLevel();
    }

    public override void InGameRestart()
    {
        base.InGameRestart();
    }

    public override void ActivateGameFlag(GameFlag flag)
    {
        base.ActivateGameFlag(flag);
        // A flag activated again, or activated outside gameplay state, leaves the count unchanged.
        if (gameState == GameState.gameplay && !activatedFlagsQueue.Contains(flag))
        {
            activatedFlags++;
            activatedFlagsQueue.Add(flag);
            GameControllerCanvas.instance.UpdateStats();
        }
    }

    public override GameType GetGameType()
    {
        return GameType.parkour;
    }
}
