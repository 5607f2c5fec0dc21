public enum SCState
{
    animation,
    physics,
    p_to_a,
    shoot_mode
}

public enum SCondition
{
    alive,
    dead
}

public enum SOrientation
{
    none,
    left,
    right
}

public enum SPLimbType
{
    root,
    child
}

public enum GrabLimbState
{
    none,
    grab
}

public enum ControllTorqueType
{
    ground,
    air,
    hanging
}

/// <summary>
/// Saved as an int ("jointParamsValue", slider default 6); member names equal the preset names.
/// </summary>
public enum JointsParamsState
{
    weak_6_joint,
    weak_5_joint,
    weak_4_joint,
    weak_3_joint,
    weak_2_joint,
    weak_1_joint,
    default_joint
}

public enum EquipTargetType
{
    animation_model,
    physics_model
}
