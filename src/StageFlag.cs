using UnityEngine;

/// <summary>
/// The flag shown at a run or jump stage; its active graphics are visible while the stage is
/// current.
/// </summary>
public class StageFlag : MonoBehaviour
{
    public StageFlagState state;
    public GameObject activeGraphics;

    public void SetFlagState(StageFlagState flagState)
    {
        state = flagState;
        if (activeGraphics != null)
        {
            activeGraphics.SetActive(flagState == StageFlagState.active);
        }
    }
}
