/// <summary>
/// Serializable pairing of a group ID with its selected level ID.
/// </summary>
[System.Serializable]
public class LevelGroupConfiguration
{
    public int groupID;
    public int selectedLevelID; 
}
