/*
 * Drives the level-selection menu: it fades the menu in and out, loads and saves each level's
 * state in PlayerPrefs, switches between level groups and handles clicks on level buttons.
 * Activate is the entry point. On first use it publishes the levels array to GameData; each
 * opening reloads saved states and refreshes the buttons, and each closing writes the states back.
 * SetGroup makes one LevelsGroup current, and UpdateLevelButtons reads that group. A click loads a
 * scene, offers a purchase, or plays error feedback when money or required equipment is missing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuLevelsCanvas : MonoBehaviour {
    public static MenuLevelsCanvas instance;
    public GameObject menuRoot;
    public Transform appearAnimationRoot;
    public Text moneyText;
    public LevelsGroup[] levels;
    /// <summary>
    /// Stays null until the first SetGroup call, and UpdateLevelButtons does nothing while it is
    /// null.
    /// </summary>
    private LevelsGroup currentGroup;
    public int currentGroupID;
    public Color groupEnabledColor;
    public Color groupDisabledColor;
    public ScrollRect[] scrollRects;

    private bool menuIsActive = false;
    private bool isInitialized = false;

    /// <summary>
    /// Unscaled time of the last accepted group click, used to drop clicks that come within 0.4 s
    /// of it.
    /// </summary>
    private float lastGroupChangeTime;

    /// <summary>
    /// Prefix of each level's PlayerPrefs key with the levelID appended, so level 7 is stored under
    /// level-progress7.
    /// </summary>
    public const string LEVEL_SAVE_STR = "level-progress";

    [HideInInspector]
    public LevelsMenuEditMode editMode;

    private void Initialize() {
        isInitialized = true;
        SinglentonMonoBehaviour<GameData>.instance.levels = levels;
    }


    public void Activate(bool activate) {
        menuIsActive = activate;

        UIAlpha.Lerp(menuRoot, activate, 0.3f, true);
        // Captured before Initialize so that group 0 is selected only on the first opening; later
        // openings keep the group chosen last.
        bool wasInitialized = isInitialized;

        if (!isInitialized) {
            Initialize();
        }

        if (activate) {
            LoadData();

            Debug.Log("1");

            // Passing false skips the click debounce and sound for this automatic selection.
            if (!wasInitialized)
                SetGroup(0, false);

            UpdateLevelButtons();
            UpdateMoneyText();


            // Scroll views stay disabled for 0.6 s, the same length as the appear animation below,
            // and a delayed action on unscaled time enables them again.
            for (int i = 0; i < scrollRects.Length; i++) {
                scrollRects[i].enabled = false;
            }

            SinglentonMonoBehaviour<CoroutineManager>.instance.RunActionNonDeltaTime(() => {
                for (int i = 0; i < scrollRects.Length; i++) {
                    scrollRects[i].enabled = true;
                }
            }, 0.6f);

            SinglentonMonoBehaviour<UIUtils>.instance.StartDefaultAppearAnimation(appearAnimationRoot.transform, new Vector3(0,0,0), new Vector3(1,1,1), 0.6f);

            SinglentonMonoBehaviour<EffectsManager>.instance.PlaySoundOnce("swoosh", new SoundPlaySettings {
                    pitch = 0.6f, volume = 0.2f, unscaledTime = true, spatialBlend = 0f
                });

        } else {
            // Closing writes every level's state back to PlayerPrefs before the shrink animation
            // starts.
            SaveData();

            SinglentonMonoBehaviour<UIUtils>.instance.StartDefaultAppearAnimation(appearAnimationRoot.transform, new Vector3(1, 1, 1), new Vector3(0, 0, 0), 0.6f);

            SinglentonMonoBehaviour<EffectsManager>.instance.PlaySoundOnce("swoosh", new SoundPlaySettings {
                    pitch = 1f, volume = 0.1f, unscaledTime = true, spatialBlend = 0f
                });
        }
        
    }

    private void LoadData() {
        for (int i = 0; i < levels.Length; i++) {
            for (int j = 0; j < levels[i].levels.Count; j++) {
                // A missing key reads as 0 and is cast to LevelState, so a level never saved gets
                // the enum's zero value.
                int resource = PlayerPrefs.GetInt(LEVEL_SAVE_STR + levels[i].levels[j].levelID, 0);
                levels[i].levels[j].levelState = (LevelState)resource;
                // Each opening also copies the level's tags onto its button.
                levels[i].levels[j].button.tags = levels[i].levels[j].levelTags;
            }
        }
    }

    private void SaveData() {
        for (int i = 0; i < levels.Length; i++) {
            for (int j = 0; j < levels[i].levels.Count; j++) {
                PlayerPrefs.SetInt(LEVEL_SAVE_STR + levels[i].levels[j].levelID, (int) levels[i].levels[j].levelState);
            }
        }

        // PlayerPrefs.Save writes the values to disk rather than waiting for the application to
        // quit.
        PlayerPrefs.Save();
    }

    public void ScrollLevelsGroup(int direction) {
        // The index is clamped to the valid range, so scrolling past either end reselects the
        // current group and only plays its pulse. Example: currentGroupID 0 and direction -1 give
        // 0.
        int targetGroupID = Mathf.Clamp(currentGroupID + direction, 0, levels.Length - 1);

        SetGroup(targetGroupID);
    }

    public void UpdateLevelButtons() {
        if (currentGroup != null) {
            // Only the current group's buttons are refreshed; buttons in other groups keep what
            // they were last given.
            for (int i = 0; i < currentGroup.levels.Count; i++) {
                currentGroup.levels[i].button.buttonLevelState = currentGroup.levels[i].levelState;
                currentGroup.levels[i].button.SetDifficulty(currentGroup.levels[i].difficutly);
                currentGroup.levels[i].button.SetTags(PlayerFitsTags(currentGroup.levels[i].levelTags), currentGroup.levels[i].levelTags);
                currentGroup.levels[i].button.SetPrice(SinglentonMonoBehaviour<GameData>.instance.GetFormatedMoneyText(currentGroup.levels[i].price));
            }
        }
    }


    /// <summary>
    /// Finds the LevelInfo that owns a button by comparing references across all groups, and
    /// returns null when no level uses it.
    /// </summary>
    public LevelInfo GetInfo(LevelButton button) {
        for (int i = 0; i < levels.Length; i ++) {
            for (int j = 0; j < levels[i].levels.Count; j ++) {
                if (button == levels[i].levels[j].button) {
                    return levels[i].levels[j];
                }
            }
        }

        return null;
    }


    public void UpdateMoneyText() {
        moneyText.text = SinglentonMonoBehaviour<GameData>.instance.GetFormatedMoneyText();
    }

    public void HandleLevelButtonClick(LevelButton button) {
        LevelInfo info = GetInfo(button);

        SinglentonMonoBehaviour<EffectsManager>.instance.PlayClickSound();

        // This test depends on the numeric order of LevelState; a state that matches none of the
        // three branches does nothing.
        if (info.levelState >= LevelState.completed1Stars) {
            LoadLevel(info.sceneName);
            button.PlayClickAnimation();
        } else if (info.levelState == LevelState.unlocked) {
            LoadLevel(info.sceneName);
            button.PlayClickAnimation();
        } else if (info.levelState == LevelState.locked) {
            // A null result means every required tag is met, so only the price remains to check.
            string[] tags = PlayerFitsTags(info.levelTags);

            if (tags == null) {
                if (Economy.instance.money >= info.price) {
                    DialogWindow.instance.ShowWindow("Buy?",
                        new DialogButtonSettings {buttonColor = DialogWindow.instance.defaultYesColor, buttonText = "Yes", action = () => {
                            // The purchase happens only in the Yes action: the price is deducted
                            // and the level unlocked, then all states are saved at once rather
                            // than when the menu closes.
                            Economy.instance.money -= info.price;
                            info.levelState = LevelState.unlocked;
                            SaveData();
                            UpdateLevelButtons();
                            UpdateMoneyText();
                            SinglentonMonoBehaviour<EffectsManager>.instance.PlayPurchaseSound();
                        } },
                        new DialogButtonSettings {buttonColor = DialogWindow.instance.defaultNoColor, buttonText = "No", action = () => {

                        } }
                        );
                } else {
                        SinglentonMonoBehaviour<EffectsManager>.instance.PlaySoundOnce("error", new SoundPlaySettings {volume = 0.1f, spatialBlend = 0f, unscaledTime = true, pitch = 1f},
                            0.3f);

                        button.PlayNoMoneyAnimation();

                }
            } else {
                SinglentonMonoBehaviour<EffectsManager>.instance.PlaySoundOnce("error", new SoundPlaySettings { volume = 0.1f, spatialBlend = 0f, unscaledTime = true, pitch = 1f },
                            0.3f);

                // The unmet tags are passed to the button's animation.
                button.PlayNotFitedTagsAnimation(tags);
            }
        }

        
    }

    /// <summary>
    /// Returns the level tags the player does not yet satisfy, or null when none remain. Each known
    /// requirement tag is removed when GameData reports the weapon or equipment as owned; unknown
    /// tags are never removed, so they always count as unmet. Example: jetpack-required and
    /// hook-required with only the jetpack unlocked return hook-required. An empty array returns
    /// null, and a null array throws in the List constructor.
    /// </summary>
    public string[] PlayerFitsTags(string[] levelTags) {
        List<string> interestedTags = new List<string>(levelTags);

        for (int i = 0; i < levelTags.Length; i++) {
            if (levelTags[i] == "weapon-required") {
                if (SinglentonMonoBehaviour<GameData>.instance.AnyWeaponBought()) {
                    interestedTags.Remove("weapon-required");
                }
            } else if (levelTags[i] == "jetpack-required") {
                if (SinglentonMonoBehaviour<GameData>.instance.EquipmentIsUnlocked("jetpack")) {
                    interestedTags.Remove("jetpack-required");
                }
            } else if (levelTags[i] == "hook-required") {
                if (SinglentonMonoBehaviour<GameData>.instance.EquipmentIsUnlocked("hook")) {
                    interestedTags.Remove("hook-required");
                }
            } else if (levelTags[i] == "parachute-required") {
                if (SinglentonMonoBehaviour<GameData>.instance.EquipmentIsUnlocked("parachute")) {
                    interestedTags.Remove("parachute-required");
                }
            }
        }

        if (interestedTags == null || (interestedTags != null && interestedTags.Count == 0))
            return null;

        return interestedTags.ToArray();
    }

    public void LoadLevel(string sceneName) {
        // The asynchronous scene load is handed to SceneTransition as a callback instead of being
        // started directly.
        SceneTransition.instance.Activate(true, () => { UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName); });
    }

    public void HandleGroupChangeButton(int groupID) {
        SetGroup(groupID);
    }

    public void SetGroup(int id) {
        // Overload for button clicks, which always goes through the debounce and the click sound.
        SetGroup(id, true);
    }

    public void SetGroup(int id, bool isButtonClick) {
        if (isButtonClick) {
            // A click within 0.4 s of the last accepted one is dropped; the time is unscaled, so
            // time scale does not affect the check.
            if (Time.unscaledTime <= lastGroupChangeTime + 0.4f)
                return;

            SinglentonMonoBehaviour<EffectsManager>.instance.PlayClickSound();
            lastGroupChangeTime = Time.unscaledTime;
        }


        // Reselecting the current group only plays the pulse: localScale grows by 7.5% and, with
        // two PingPong iterations, returns to its start, 0.06 s each way.
        if (levels[id] == currentGroup) {
            SinglentonMonoBehaviour<UIUtils>.instance.StartAnimation(currentGroup.groupRoot, 0.06f,
                new GoTweenConfig().vector3Prop("localScale", currentGroup.groupRoot.localScale * 1.075f).setEaseType(GoEaseType.QuadOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).setIterations(2, GoLoopType.PingPong));
            return;
        }

        LevelsGroup lastGroup = currentGroup;
            
        currentGroup = levels[id];
        currentGroupID = id;

        if (lastGroup != null) {
            for (int i = 0; i < lastGroup.graphics.Length; i++) {
                // Colour tweens still running on each graphic are killed before the new one
                // starts, so two tweens never drive the same colour.
                Go.killAllTweensWithTarget(lastGroup.graphics[i]);
                Go.to(lastGroup.graphics[i], 0.1f, new GoTweenConfig().colorProp("color", groupDisabledColor));
            }
        }

        for (int i = 0; i < currentGroup.graphics.Length; i++) {
            Go.killAllTweensWithTarget(currentGroup.graphics[i]);
            Go.to(currentGroup.graphics[i], 0.1f, new GoTweenConfig().colorProp("color", groupEnabledColor));
        }

        SinglentonMonoBehaviour<UIUtils>.instance.StartAnimation(currentGroup.groupRoot, 0.06f,
            new GoTweenConfig().vector3Prop("localScale", currentGroup.groupRoot.localScale * 1.075f).setEaseType(GoEaseType.QuadOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).setIterations(2, GoLoopType.PingPong));


        // Only the current group's buttonsRoot fades in; every other group's buttonsRoot fades
        // out.
        for (int i = 0; i < levels.Length; i++) {
            if (levels[i] == currentGroup) {
                UIAlpha.Lerp(levels[i].buttonsRoot, true, 0.3f, true);
            } else {
                UIAlpha.Lerp(levels[i].buttonsRoot, false, 0.3f, true);
            }
        }

        UpdateLevelButtons();
    }
}

[System.Serializable]
public class LevelsGroup {
    public string levelGroupName;
    public string levelGroupID;
    public List<LevelInfo> levels;
    public Graphic[] graphics;
    public Transform groupRoot;
    public GameObject buttonsRoot;
}

[System.Serializable]
public class LevelInfo {
    public int levelID;
    public string levelDisplayName;
    public string sceneName;
    public int price;
    public int[] rewards = new int[1];
    /// <summary>
    /// Limited to 0 to 2 in the Inspector and passed unchanged to LevelButton.SetDifficulty.
    /// </summary>
    [Range(0, 2)]
    public int difficutly;
    public LevelButton button;
    public LevelState levelState;
    public LevelType levelType;
    public Sprite levelIcon;
    public string[] levelTags;
}
