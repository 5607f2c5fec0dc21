/*
 * Shows a modal dialog with text and one or two configurable buttons, fading the canvas in and
 * playing a swoosh. ShowWindow and ShowDefaultNotification pick which button group is visible and
 * pass each button its settings to ExecuteButtonSettings. That method rewires the click listener
 * so that a press runs the caller's action, fades the dialog out and plays a click sound.
 * DialogButton holds the per-button UI references that each group lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogWindow : MonoBehaviour
{
    [Serializable]
    public class DialogButtonGroup
    {
        public GameObject groupRoot;
        /// <summary>
        /// Buttons are indexed directly, so the single group needs at least one entry and the
        /// double group at least two.
        /// </summary>
        public List<DialogButton> buttons;
    }

    public static DialogWindow instance;
    public DialogButtonGroup singleButtonGroup;
    public DialogButtonGroup doubleButtonGroup;

    public GameObject canvasRoot;
    public GameObject rectRoot;
    public Text dialogText;

    public Color defaultYesColor;
    public Color defaultNoColor;
    public Color defaultNeutralColor;

    [Header("DefaultNotification")]
    public DialogButtonSettings defaultNotificationButtonSettings;

    public void ShowDefaultNotification(string text, string buttonText, Action _action)
    {
        // Behaves like ShowWindow with one button, except that the colour is fixed to
        // defaultNeutralColor.
        UIAlpha.Lerp(canvasRoot, true, 0.3f);
        dialogText.text = text;
        doubleButtonGroup.groupRoot.SetActive(false);
        singleButtonGroup.groupRoot.SetActive(true);
        ExecuteButtonSettings(singleButtonGroup.buttons[0], new DialogButtonSettings()
        {
            buttonColor = defaultNeutralColor,
            buttonText = buttonText,
            action = _action,
        });
        EffectsManager.instance.PlaySoundOnce("swoosh", new SoundPlaySettings()
        {
            pitch = 1,
            volume = 0.2f,
            unscaledTime = true,
            spatialBlend = 0,
        });
    }

    public void ShowWindow(string text, params DialogButtonSettings[] buttonSettings)
    {
        UIAlpha.Lerp(canvasRoot, true, 0.3f);
        dialogText.text = text;

        // Any other count changes neither group, so whichever buttons were shown last stay visible
        // with their old listeners.
        if (buttonSettings.Length == 1)
        {
            //show single button
            doubleButtonGroup.groupRoot.SetActive(false);
            singleButtonGroup.groupRoot.SetActive(true);
            ExecuteButtonSettings(singleButtonGroup.buttons[0], buttonSettings[0]);
        }
        else if (buttonSettings.Length == 2)
        {
            //show double button
            singleButtonGroup.groupRoot.SetActive(false);
            doubleButtonGroup.groupRoot.SetActive(true);
            ExecuteButtonSettings(doubleButtonGroup.buttons[0], buttonSettings[0]);
            ExecuteButtonSettings(doubleButtonGroup.buttons[1], buttonSettings[1]);
        }
        EffectsManager.instance.PlaySoundOnce("swoosh", new SoundPlaySettings()
        {
            pitch = 1,
            volume = 0.2f,
            unscaledTime = true,
            spatialBlend = 0,
        });
    }

    private void ExecuteButtonSettings(DialogButton button, DialogButtonSettings buttonSettings)
    {
        // Clears listeners left by an earlier dialog, because the same Button components are
        // reused; without this step, one click would run every past action.
        button.buttonComponent.onClick.RemoveAllListeners();
        button.buttonComponent.onClick.AddListener(() =>
        {
            // The action runs before HideWindow and is invoked with no null check, so callers pass
            // an empty lambda when nothing should happen.
            buttonSettings.action();
            HideWindow();
            EffectsManager.instance.PlayClickSound();
        });
        button.buttonText.text = buttonSettings.buttonText;
        button.buttonImage.color = buttonSettings.buttonColor;
    }

    private void HideWindow()
    {
        UIAlpha.Lerp(canvasRoot, false, 0.3f);
    }
}

public struct DialogSettings
{
    public string dialogText;
    public List<DialogButtonSettings> buttonsSettings;

    /// <summary>
    /// Pairs a message with its button list as a list, whereas ShowWindow takes the button settings
    /// as an array.
    /// </summary>
    public DialogSettings(string text, List<DialogButtonSettings> _buttonsSettings)
    {
        dialogText = text;
        buttonsSettings = _buttonsSettings;
    }
}

[Serializable]
public class DialogButton
{
    public Image buttonImage;
    public Text buttonText;
    public Button buttonComponent;
}
