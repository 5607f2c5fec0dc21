/// <summary>
/// Scene objects that put themselves back when the player restarts from the start stage.
/// </summary>
public interface ILevelRestartable
{
    void OnLevelRestart();
}
