/// <summary>
/// Level progress and menu button enums. LevelState is saved as an int under
/// "level-progress"+levelID; every completed state is at or above completed1Stars.
/// </summary>
public enum LevelState
{
    locked = 0,
    unlocked = 1,
    completed1Stars = 2,
    unlocked_completed = 2,
    unlocked_completed_3 = 3
}

public enum LevelType
{
    normal,
    tutorial
}

public enum LevelsMenuEditMode
{
    none,
    edit
}

public enum MenuLevelButtonState
{
    locked = 0,
    unlocked = 1,
    completed = 2
}

public enum MenuLevelButtonType
{
    parkour = 0,
    knockout = 1
}
