        /*
         * Shows one level button in a menu grid and passes its clicks to the owning
         * MenuLevelButtonsGroup, along with its stored level ID and type. SetState records the new
         * state and toggles two sets of objects: completedGroup items are active only when the
         * state is completed, and lockedGroup only when it is locked.
         */
        using UnityEngine;
        using UnityEngine.UI;

public class MenuLevelButton : MonoBehaviour {
    public GameObject[] completedGroup;
    public GameObject lockedGroup;
    public Text levelIDText;
    public MenuLevelButtonsGroup manager;
    public MenuLevelButtonState state;
    public int levelID;
    public int levelType;

    /// <summary>
    /// The number shown is passed in separately from levelID; MenuLevelButtonsGroup passes levelID
    /// plus one.
    /// </summary>
    public void SetLevelID(int id) {
        levelIDText.text = id.ToString();
    }

    public void HandleClick() {
        manager.HandleButtonClick(levelID, levelType);
    }

    /// <summary>
    /// A value outside the three listed cases still updates state but changes no objects.
    /// </summary>
    public void SetState(MenuLevelButtonState _state) {
        state = _state;

        switch (_state) {
            case MenuLevelButtonState.locked:
                SetLocked();
                break;
            case MenuLevelButtonState.unlocked:
                SetUnlocked();
                break;
            case MenuLevelButtonState.completed:
                SetCompleted();
                break;
        }
    }

    protected void SetCompleted() {
        for (int i = 0; i < completedGroup.Length; i++) {
            completedGroup[i].SetActive(true);
        }
        lockedGroup.SetActive(false);
    }

    protected void SetUnlocked() {
        for (int i = 0; i < completedGroup.Length; i++) {
            completedGroup[i].SetActive(false);
        }
        lockedGroup.SetActive(false);
    }

    protected void SetLocked() {
        for (int i = 0; i < completedGroup.Length; i++) {
            completedGroup[i].SetActive(false);
        }
        lockedGroup.SetActive(true);
    }
}
