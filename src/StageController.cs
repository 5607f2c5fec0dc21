/*
 * Base for stage controllers: it tracks stage state and raises inspector-assigned Unity events on
 * enter, pass and reset. Entering or starting gameplay sets active, while failing or a single-play
 * pass sets passed. A multiple-replay pass returns to none, so LoadStage will accept the stage
 * again, and a reset also returns to none. Subclasses override GetStageType, which returns null
 * here.
 */
using UnityEngine;
using UnityEngine.Events;

public class StageController : MonoBehaviour
{
    public string stageName;

    public StageInputType inputType;

    public StageState stageState;
    public StageReplayMode stageReplayMode;

    public UnityEvent OnEnterUnityEvent;
    public UnityEvent OnPassUnityEvent;
    public UnityEvent OnResetUnityEvent;

    public virtual void OnEnterStage(GameEvent e)
    {
        stageState = StageState.active;

        if(OnEnterUnityEvent != null)
        {
            OnEnterUnityEvent.Invoke();
        }
    }

    public virtual void OnStartStageGameplay(GameEvent e)
    {
        stageState = StageState.active;
    }

    public virtual void OnFailStage(GameEvent e)
    {
        stageState = StageState.passed;
    }

    public virtual void OnPassStage(GameEvent e)
    {
        // Only multiple-replay stages can be loaded again after passing, because LoadStage accepts
        // only state none.
        if(stageReplayMode == StageReplayMode.multiple)
        {
            stageState = StageState.none;
        }
        else
        {
            stageState = StageState.passed;
        }

        if(OnPassUnityEvent != null)
        {
            OnPassUnityEvent.Invoke();
        }
    }

    public virtual void OnResetToInitialStage()
    {
        stageState = StageState.none;

        if (OnResetUnityEvent != null)
        {
            OnResetUnityEvent.Invoke();
        }
    }

    public virtual void OnSwitchToNewStage()
    {

    }

    public virtual System.Type GetStageType()
    {
        return null;
    }
}
