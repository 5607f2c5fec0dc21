/// <summary>
/// States and kinds of the level stages (run, jump, ladder, vehicle) and of their flags.
/// </summary>
public enum StageState
{
    none,
    active,
    passed
}

public enum StageInputType
{
    run,
    jump,
    ladder,
    vehicle
}

public enum StageReplayMode
{
    single,
    multiple
}

public enum StageFlagState
{
    none,
    active
}

public enum ColliderTriggerState
{
    unactive,
    active
}
