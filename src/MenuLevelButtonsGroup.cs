        /*
         * Builds a grid of level buttons from a prefab under contentRoot, lays them out by index
         * and sets their state from saved progress. CreateButtons clears old children,
         * instantiates buttonsCount copies, links each one to this group and records their
         * RectTransforms in group.buttons. UpdateButtonStates and UpdateButtonsPositions both walk
         * that list, so CreateButtons must run before either. UpdateButtonStates reads one integer
         * per button index from PlayerPrefs: 0 locked, 1 unlocked, 2 completed.
         */
        using System.Collections.Generic;
        using UnityEngine;

public class MenuLevelButtonsGroup : MonoBehaviour {
    public MenuButtonSortingGroup group;
    public Transform buttonPrefab;
    public int buttonsCount;
    public int levelType;
    public Transform contentRoot;

    public void CreateButtons() {
        ClearExistingButtons();

        group.buttons = new List<RectTransform>();

        for (int i = 0; i < buttonsCount; i++) {
            Transform button = Instantiate(buttonPrefab, contentRoot);
            MenuLevelButton levelBtn = button.GetComponent<MenuLevelButton>();

            levelBtn.levelType = levelType;
            levelBtn.levelID = i;
            levelBtn.manager = this;
            // levelID is zero-based and the label is one-based, so index 0 shows 1.
            levelBtn.SetLevelID(i + 1);

            group.buttons.Add(button.GetComponent<RectTransform>());
        }

        UpdateButtonsPositions();
    }

    public void HandleButtonClick(int _levelID, int _levelType) {

    }

    public void UpdateButtonStates() {
        // Index 0 of both the killer and parkour keys is raised from 0 to 1, so the first level
        // never reads as locked here; a stored 2 is left alone.
        if (PlayerPrefs.GetInt(SerializedGameData.instance.GetKillerFormat(0)) == 0)
            PlayerPrefs.SetInt(SerializedGameData.instance.GetKillerFormat(0), 1);

        if (PlayerPrefs.GetInt(SerializedGameData.instance.GetParkourFormat(0)) == 0)
            PlayerPrefs.SetInt(SerializedGameData.instance.GetParkourFormat(0), 1);

        for (int i = 0; i < group.buttons.Count; i++) {
            string target = levelType == (int)MenuLevelButtonType.parkour ? SerializedGameData.instance.GetParkourFormat(i) : levelType == (int)MenuLevelButtonType.knockout ? SerializedGameData.instance.GetKillerFormat(i) : string.Empty;
            int resource = PlayerPrefs.GetInt(target);


            // A stored value other than 0, 1 or 2 leaves that button's state unchanged.
            switch (resource) {
                case 0: // Locked
                        group.buttons[i].GetComponent<MenuLevelButton>().SetState(MenuLevelButtonState.locked);
                    break;

                case 1: // Unlocked
                        group.buttons[i].GetComponent<MenuLevelButton>().SetState(MenuLevelButtonState.unlocked);
                    break;

                case 2: // Completed
                        group.buttons[i].GetComponent<MenuLevelButton>().SetState(MenuLevelButtonState.completed);
                    break;
            }
        }

        PlayerPrefs.Save();
    }

    public void ClearExistingButtons() {
        List<GameObject> children = new List<GameObject>();

        // Children are gathered first because DestroyImmediate detaches each one at once, which
        // would shift indices and skip children if they were destroyed inside this loop.
        for (int i = 0; i < contentRoot.childCount; i++) {
            children.Add(contentRoot.GetChild(i).gameObject);
        }

        for (int i = 0; i < children.Count; i++) {
            DestroyImmediate(children[i]);
        }
    }

    public void UpdateButtonsPositions() {
        for (int i = 0; i < group.buttons.Count; i++) {
            SetSortedPosition(i, group.buttons[i]);
        }
    }

    public void SetSortedPosition(int ind, RectTransform button) {
        MenuButtonSortingGroup g = group;

        // Column is ind % rawLength and row is ind / rawLength, which places each button at the
        // centre of its cell; y is negated so rows run downward. Example: rawLength 3 and ind 4
        // give column 1 and row 1, so x = rightOffset + gapWidth + 1.5 * buttonWidth. rawLength
        // must not be zero.
        Vector2 newPosition = new Vector2(g.rightOffset + g.gapWidth * (ind % g.rawLength) + g.buttonWidth * ((ind % g.rawLength) + 0.5f), -1 * (g.topOffset + g.gapHeight * (ind / g.rawLength) + g.buttonHeight * ((ind / g.rawLength) + 0.5f)));

        button.GetComponent<RectTransform>().anchoredPosition = newPosition;
    }
}

[System.Serializable]
public class MenuButtonSortingGroup {
    public List<RectTransform> buttons;
    public int rawLength;
    public float topOffset, rightOffset;
    public float buttonWidth, buttonHeight;
    public float gapWidth, gapHeight;
}
