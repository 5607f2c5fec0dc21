/*
 * Places outfit item buttons on a grid by index, using the layout of the group whose root contains
 * the button. SetSortedPosition finds that group through GetGroup, so the button must lie under
 * one of the group roots.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutfitButtonsSorter : MonoBehaviour {
    public List<OutfitButtonSortingGroup> groups;

    public void SetSortedPosition(int ind, OutfitItemButton button) {
        OutfitButtonSortingGroup g = GetGroup(button);

        // Column is ind % rawLength and row is ind / rawLength, which places the button at the
        // centre of its cell, with rows running downward. Example: rawLength 4 and ind 5 give
        // column 1 and row 1.
        Vector2 newPosition = new Vector2(g.rightOffset + g.gapWidth * (ind % g.rawLength) + g.buttonWidth * ((ind % g.rawLength) + 0.5f), -1 * (g.topOffset + g.gapHeight * (ind / g.rawLength) + g.buttonHeight * ((ind / g.rawLength) + 0.5f)));

        button.GetComponent<RectTransform>().anchoredPosition = newPosition;
    }

    /// <summary>
    /// Rebuilds every group's buttons list from its root's current children on each call. Returns
    /// the group whose root holds b, or null when none does.
    /// </summary>
    public OutfitButtonSortingGroup GetGroup(OutfitItemButton b) {
        for (int i = 0; i < groups.Count; i++) {
            groups[i].buttons = new List<OutfitItemButton>(groups[i].root.GetComponentsInChildren<OutfitItemButton>());

            for (int j = 0; j < groups[i].buttons.Count; j++) {
                if (groups[i].buttons[j] == b) {
                    return groups[i];
                }
            }
        }

        return null;
    }
}


[System.Serializable]
public class OutfitButtonSortingGroup {
    public GameObject root;
    public List<OutfitItemButton> buttons;
    public int rawLength;
    public float topOffset, rightOffset;
    public float buttonWidth, buttonHeight;
    public float gapWidth, gapHeight;
}
