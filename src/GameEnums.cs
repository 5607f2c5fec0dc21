/// <summary>
/// Game-wide state of a level scene: what GameController is doing, which mode runs and how it
/// ended.
/// </summary>
public enum GameState
{
    beforeGameplay,
    gameplay,
    ended
}

public enum GameType
{
    campaign,
    parkour,
    killer
}

public enum GameResult
{
    none,
    win,
    lose
}
