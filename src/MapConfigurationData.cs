/// <summary>
/// Per-level map setup handed to LevelController.Initialize: the stage controllers and the player
/// configuration.
/// </summary>
[System.Serializable]
public class MapConfigurationData
{
    public StageController[] stageControllers;
    public PlayerCustomConfiguration playerConfiguration;
}
