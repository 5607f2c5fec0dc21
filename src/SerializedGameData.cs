/// <summary>
/// Save keys of the generated parkour / knockout level grid (value 0 locked, 1 unlocked, 2
/// completed).
/// </summary>
public class SerializedGameData
{
    public static readonly SerializedGameData instance = new SerializedGameData();

    public string GetKillerFormat(int index)
    {
        return "killer-level-" + index;
    }

    public string GetParkourFormat(int index)
    {
        return "parkour-level-" + index;
    }
}
