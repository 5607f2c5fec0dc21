/*
 * Drives the in-game HUD and the pause, win and lose overlays. UpdateStats reads counters from the
 * game-controller singletons, chosen by game type, and writes them to the HUD texts. The end
 * screens fade in their group and then schedule scale animations and sounds through
 * CoroutineManager delays. Pause actions share one timestamp so that rapid clicks are debounced,
 * and the win screen's rewarded button requests an ad whose callback grants the extra money once.
 * Button handlers play a click sound and a press tween, then hand scene changes to GameController.
 */
using ValdatixUtils.Monetization;
using UnityEngine;
using UnityEngine.UI;

public class GameControllerCanvas : MonoBehaviour
{
    public static GameControllerCanvas instance;

    public Text lifesText;
    public Text flagsText;
    public Text enemiesText;
    public Text moneyText;
    public Text levelNameText;
    public UIHealthbar healthbar;

    //win
    public GameObject winGroup;
    public GameObject loseGroup;

    public GameObject winGroupWindow;
    public Text winGroupMenuNotificationText;
    public Text winGroupRewardText;
    public GameObject winGroupMenuNotificatinoHolder;
    public GameObject winGroupRestartButton;
    public GameObject winGroupMenuButton;
    public GameObject winGroupRewardedButton;

    public Transform winGroupNextButton;

    //lose
    public GameObject loseGroupWindow;
    public Text loseGroupMenuNotificationText;
    public Text loseGroupRewardText;
    public GameObject loseGroupMenuNotificatinoHolder;
    public GameObject loseGroupRestartButton;
    public GameObject loseGroupMenuButton;

    [Header("Pause")]
    public GameObject pauseGroup;
    public Transform continueButton;
    public Transform menuButton;
    public Transform pauseMenuBaseFrame;

    /// <summary>
    /// Unscaled time of the last accepted pause toggle; it starts at 0, so the first toggle is
    /// accepted once 0.8 unscaled seconds have passed.
    /// </summary>
    private float lastPauseMenuActionTime;
    /// <summary>
    /// Minimum gap, in unscaled seconds, between accepted pause actions.
    /// </summary>
    private float pauseMenuOpenDelay = 0.8f;

    /// <summary>
    /// Set once the bonus has been granted, and never cleared in this class; from then on, rewarded
    /// clicks request no further ad.
    /// </summary>
    private bool multipliedReward;
    /// <summary>
    /// True while an ad request awaits its callback.
    /// </summary>
    private bool isGettingRewarded;

    public void SetLifesCount(int currentLifes, int totalLifes)
    {
        lifesText.text = currentLifes + "/" + totalLifes;
    }

    public void SetFlagsCount(int activatedFlags, int totalFlags)
    {
        flagsText.text = activatedFlags + "/" + totalFlags;
    }

    public void SetEnemiesCount(int killedEnemies, int totalEnemies)
    {
        enemiesText.text = killedEnemies + "/" + totalEnemies;
    }

    public void ShowFlagsCount(bool show)
    {
        flagsText.gameObject.SetActive(show);
    }

    public void ShowEnemisCount(bool show)
    {
        enemiesText.gameObject.SetActive(show);
    }

    public void SetHealthPercent(float percent)
    {
        healthbar.SetValue(percent);
    }

    public void UpdateMoneyText()
    {
        moneyText.text = GameData.instance.GetFormatedMoneyText();
    }

    public void UpdateStats()
    {
        if (GameController.instance.GetGameType() == GameType.parkour)
        {
            // Lives are shown with 1 added to both counts, e.g. lifes 0 of maxLifes 2 reads 1/3.
            SetLifesCount(GameController.instance.lifes + 1, GameController.instance.maxLifes + 1);
            SetFlagsCount(PGameController.instance.activatedFlags, PGameController.instance.totalFlags);
        }
        else if (GameController.instance.GetGameType() == GameType.killer)
        {
        }
        else if (GameController.instance.GetGameType() == GameType.campaign)
        {
            // Campaign levels may have flags, enemies, both or neither, and each case shows only
            // the counters that exist; when there are neither, the counters keep their earlier
            // visibility and text.
            if (MGameController.instance.totalFlags > 0 && MGameController.instance.totalEnemies > 0)
            {
                ShowFlagsCount(true);
                ShowEnemisCount(true);

                SetFlagsCount(MGameController.instance.activatedFlags, MGameController.instance.totalFlags);
                SetEnemiesCount(MGameController.instance.killedEnemies, MGameController.instance.totalEnemies);
            }
            else if (MGameController.instance.totalEnemies > 0)
            {
                // Moves the enemy counter into the flags slot so that the lone counter sits in the
                // first position; the other branches do not move it back.
                enemiesText.GetComponent<RectTransform>().anchoredPosition = flagsText.GetComponent<RectTransform>().anchoredPosition;
                ShowEnemisCount(true);
                ShowFlagsCount(false);

                SetEnemiesCount(MGameController.instance.killedEnemies, MGameController.instance.totalEnemies);
            }
            else if (MGameController.instance.totalFlags > 0)
            {
                ShowEnemisCount(false);                
                ShowFlagsCount(true);
                SetFlagsCount(MGameController.instance.activatedFlags, MGameController.instance.totalFlags);
            }
            
            // Lives and the level name update in every campaign case, including when there are no
            // flags and no enemies.
            SetLifesCount(MGameController.instance.lifes + 1, MGameController.instance.maxLifes + 1);

            levelNameText.text = GameData.instance.GetLevelName(GameController.instance.levelID);
        }
    }

    public void ShowGameplayEndScreen()
    {
        // Any other result shows no screen and leaves the camera target unchanged.
        if (GameController.instance.gameResult == GameResult.win || GameController.instance.gameResult == GameResult.lose)
            CameraFollow.instance.SetZTargetValue(-100f);

        if (GameController.instance.gameResult == GameResult.win)
        {
            ShowGameWinScreen();
        }
        else if (GameController.instance.gameResult == GameResult.lose)
        {
            ShowGameLoseScreen();
        }
    }

    public void RestartButtonClick()
    {
        EffectsManager.instance.PlayClickSound();
        GameController.instance.InGameRestart();
    }

    public void ActivatePauseMenu(bool activate)
    {
        // The click sound plays even when the toggle is then rejected.
        EffectsManager.instance.PlayClickSound();

        // Time.unscaledTime is independent of Time.timeScale; e.g. after a toggle accepted at
        // 10.0, any further toggle is rejected until after 10.8.
        if (Time.unscaledTime > lastPauseMenuActionTime + pauseMenuOpenDelay)
        {
            if (activate)
            {
                UIAlpha.Lerp(pauseGroup, true, 0.3f);
                // Opening grows the frame from zero to full scale over 0.5, and closing shrinks it
                // back over 0.75.
                UIUtils.instance.StartDefaultAppearAnimation(pauseMenuBaseFrame, new Vector3(0, 0, 0), new Vector3(1, 1, 1), 0.5f);
                SlowmotionManager.instance.CreateSlowmotion(new SlowmotionManager.SlowmotionParams()
                {
                    useSound = false,
                });
            }
            else
            {
                UIAlpha.Lerp(pauseGroup, false, 0.3f);
                UIUtils.instance.StartDefaultAppearAnimation(pauseMenuBaseFrame, new Vector3(1, 1, 1), new Vector3(0, 0, 0), 0.75f);
                SlowmotionManager.instance.StopSlowmotion();
            }

            // Only accepted toggles refresh the timestamp, so rejected clicks do not extend the
            // lockout.
            lastPauseMenuActionTime = Time.unscaledTime;
        }
    }

    public void PauseBackgroundClick()
    {
        // Checked here as well, so a background click just after opening is ignored;
        // ActivatePauseMenu then repeats the same check, which passes.
        if (Time.unscaledTime > lastPauseMenuActionTime + pauseMenuOpenDelay)
        {
            ActivatePauseMenu(false);
        }
    }

    public void ContinueButtonClick()
    {
        if (Time.unscaledTime > lastPauseMenuActionTime + pauseMenuOpenDelay)
        {
            // The press tween plays only when the close will be accepted.
            UIUtils.instance.StartAnimation(continueButton, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(continueButton.localScale));
            ActivatePauseMenu(false);
        }
    }

    public void MenuButtonClick()
    {
        EffectsManager.instance.PlayClickSound();
        UIUtils.instance.StartAnimation(menuButton, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(menuButton.localScale));
        // The menu switch runs at once, without the 0.3 delay used by Next and Restart.
        GameController.instance.GotoMenu();
    }

    public void ShowGameWinScreen()
    {
        // The badge is hidden for a count of zero, but its text is still set.
        int menuNotConut = GameData.instance.GetMenuNotificationCount();
        winGroupMenuNotificatinoHolder.SetActive(menuNotConut > 0);
        winGroupMenuNotificationText.text = menuNotConut.ToString();

        // Shows the last reward before any bonus; GetMultipliedWinReward later animates this text
        // to the new total.
        winGroupRewardText.text = GameData.instance.GetFormatedMoneyText(GameData.instance.GetLastReward());

        LevelInfo oldLevel = GameData.instance.GetCurrentLevelInfo();
        LevelInfo newLevel = GameData.instance.GetLevelInfo(oldLevel.levelID + 1);
        Debug.Log(oldLevel.levelID + " + " + (newLevel == null ? "false" : newLevel.levelID.ToString()));

        // Only tutorial levels adjust these buttons: the rewarded button is hidden, and Next is
        // shown only when a level with the following ID exists. For other levels, both keep their
        // current active state.
        if (oldLevel.levelType == LevelType.tutorial)
        {
            winGroupRewardedButton.SetActive(false);

            if (newLevel != null)
                winGroupNextButton.gameObject.SetActive(true);
            else
                winGroupNextButton.gameObject.SetActive(false);
        }

        UIAlpha.Lerp(winGroup, true, 1);

        // The scale is captured before zeroing so that the delayed animation grows back to the
        // authored size; the window stays hidden at zero scale during the 0.5 delay.
        var winGroupStartScale = winGroupWindow.transform.localScale;
        winGroupWindow.transform.localScale = Vector3.zero;
        CoroutineManager.instance.RunAction(() =>
        {
            UIUtils.instance.StartDefaultAppearAnimation(winGroupWindow.transform, Vector3.zero, winGroupStartScale, 1);
        }, 0.5f);


        var rewardStartScale = winGroupRewardText.transform.localScale;
        winGroupRewardText.transform.localScale = Vector3.zero;
        // The nested delays add up: the swoosh plays at 1, the smash at 1.7 and the music at 2.4
        // after the call, while the reward text grows in at 1.5.
        CoroutineManager.instance.RunAction(() =>
        {
            EffectsManager.instance.PlaySoundOnce("ui_swoosh", new SoundPlaySettings() { pitch = 1, volume = 0.15f, spatialBlend = 0, unscaledTime = true });
            CoroutineManager.instance.RunAction(() =>
            {
                EffectsManager.instance.PlaySoundOnce("ui_smash", new SoundPlaySettings() { pitch = 1, volume = 0.035f, spatialBlend = 0, unscaledTime = true });
                CoroutineManager.instance.RunAction(() =>
                {
                    EffectsManager.instance.PlaySoundOnce("win_music", new SoundPlaySettings() { pitch = 0.92f, volume = 0.1f, spatialBlend = 0, unscaledTime = true });
                }, 0.7f);
            }, 0.7f);
        }, 1);
        CoroutineManager.instance.RunAction(() =>
        {
            UIUtils.instance.StartDefaultAppearAnimation(winGroupRewardText.transform, Vector3.zero, rewardStartScale, 0.6f);
        }, 1.5f);
    }

    public void GetMultipliedWinReward()
    {
        // Set before the money changes, so every later rewarded click skips the ad request.
        multipliedReward = true;
        // The bonus is the last reward times the modifier, rounded to an int and then by
        // RoundToPercistence, and only the bonus is added to money; e.g. a reward of 100 with a
        // modifier of 0.5 gives 50 before that last rounding, and the text then moves to 150 if
        // the bonus stays 50.
        int revardAppend = GameData.RoundToPercistence(Mathf.RoundToInt(GameData.instance.GetLastReward() * GameData.winAddRewardedModifier), GameData.moneyRoundPercistence);
        int rewardOld = GameData.instance.GetLastReward();
        int rewardNew = rewardOld + revardAppend;
        
        Economy.instance.money += revardAppend;
        UpdateMoneyText();

        PlayRewardIncreaseAnimation(rewardNew);
    }

    public void PlayRewardIncreaseAnimation(int newReward)
    {
        // Timeline: the text shrinks to zero over 0.6; at 0.6 it receives the new amount and grows
        // to 1.4 times the scale captured here; the purchase sound plays at 0.8 and the rewarded
        // button fades at 1.
        var rewardStartScale = winGroupRewardText.transform.localScale;
        UIUtils.instance.StartDefaultAppearAnimation(winGroupRewardText.transform, rewardStartScale, Vector3.zero, 0.6f);
        EffectsManager.instance.PlaySoundOnce("ui_swoosh", new SoundPlaySettings() { pitch = 1, volume = 0.15f, spatialBlend = 0, unscaledTime = true });
        CoroutineManager.instance.RunAction(() =>
        {
            EffectsManager.instance.PlaySoundOnce("purchase", new SoundPlaySettings() { pitch = 0.92f, volume = 0.03f, spatialBlend = 0, unscaledTime = true });
        }, 0.8f);
        CoroutineManager.instance.RunAction(() =>
       {
           winGroupRewardText.text = GameData.instance.GetFormatedMoneyText(newReward);
           UIUtils.instance.StartDefaultAppearAnimation(winGroupRewardText.transform, Vector3.zero, rewardStartScale * 1.4f, 0.6f);

       }, 0.6f);

        CoroutineManager.instance.RunAction(() =>
       {
           // Removes the bonus offer once the new amount has appeared.
           UIAlpha.Lerp(winGroupRewardedButton.gameObject, false);

       }, 1f);
    }

    public void WinMenuNext()
    {
        EffectsManager.instance.PlayClickSound();
        // The 0.1 press tween is given time to show before the level change runs at 0.3.
        UIUtils.instance.StartAnimation(winGroupNextButton, 0.1f, UIUtils.ButtonClickTweenConfig(winGroupNextButton.localScale));
        CoroutineManager.instance.RunAction(() =>
        {
            GameController.instance.NextLevel();
        }, 0.3f);
    }

    public void WinMenuRestart()
    {
        EffectsManager.instance.PlayClickSound();
        UIUtils.instance.StartAnimation(winGroupRestartButton.transform, 0.1f, UIUtils.ButtonClickTweenConfig(winGroupRestartButton.transform.localScale));
        // Same 0.3 delay as Next, so the press tween is seen before the restart.
        CoroutineManager.instance.RunAction(() =>
        {
            GameController.instance.RestartLevel();
        }, 0.3f);
    }

    public void WinMenuMenu()
    {
        EffectsManager.instance.PlayClickSound();
        UIUtils.instance.StartAnimation(winGroupMenuButton.transform, 0.1f, UIUtils.ButtonClickTweenConfig(winGroupMenuButton.transform.localScale));
        // The menu switch runs immediately, unlike Next and Restart.
        GameController.instance.GotoMenu();
    }

    public void WinMenuRewarded()
    {
        EffectsManager.instance.PlayClickSound();
        UIUtils.instance.StartAnimation(winGroupRewardedButton.transform, 0.1f, UIUtils.ButtonClickTweenConfig(winGroupRewardedButton.transform.localScale));

        // While an answer is awaited, further clicks still sound and animate but request no ad.
        if (isGettingRewarded)
            return;

        // After a bonus has been granted, a click only sounds and animates.
        if (!multipliedReward)
        {
            isGettingRewarded = true;
            AdManager.instance.ShowRewarded(new RewardedParams()
            {
                callback = result =>
                {
                    // Cleared for every result, so a failed or skipped video can be retried.
                    isGettingRewarded = false;
                    if (result == RewardedResult.complete)
                    {
                        GetMultipliedWinReward();
                    }
                    else
                    {
                        // An empty action is passed because the dialog button invokes its action
                        // on click without a null check.
                        DialogWindow.instance.ShowDefaultNotification("Video error! Try later.", "OK", () =>
                        {
                        });
                    }
                },
                placement = "winRewardDouble",
            });
        }
    }

    public void ShowGameLoseScreen()
    {
        int menuNotConut = GameData.instance.GetMenuNotificationCount();
        loseGroupMenuNotificatinoHolder.SetActive(menuNotConut > 0);
        loseGroupMenuNotificationText.text = menuNotConut.ToString();
        // The lose screen shows no reward amount.
        loseGroupRewardText.text = string.Empty;

        UIAlpha.Lerp(loseGroup, true, 1);

        var loseGroupStartScale = loseGroupWindow.transform.localScale;
        loseGroupWindow.transform.localScale = Vector3.zero;
        CoroutineManager.instance.RunAction(() =>
        {
            UIUtils.instance.StartDefaultAppearAnimation(loseGroupWindow.transform, Vector3.zero, loseGroupStartScale, 1);
        }, 0.5f);

        // The swoosh plays at 1 and the music at 2.4; the middle step only schedules the music, so
        // the timing matches the win screen but without the smash sound.
        CoroutineManager.instance.RunAction(() =>
        {
            EffectsManager.instance.PlaySoundOnce("ui_swoosh", new SoundPlaySettings() { pitch = 1, volume = 0.15f, spatialBlend = 0, unscaledTime = true });
            CoroutineManager.instance.RunAction(() =>
            {
                CoroutineManager.instance.RunAction(() =>
                {
                    EffectsManager.instance.PlaySoundOnce("lose_music", new SoundPlaySettings() { pitch = 0.92f, volume = 0.1f, spatialBlend = 0, unscaledTime = true });
                }, 0.7f);
            }, 0.7f);
        }, 1);

    }

    public void LoseMenuRestart()
    {
        EffectsManager.instance.PlayClickSound();
        UIUtils.instance.StartAnimation(loseGroupRestartButton.transform, 0.1f, UIUtils.ButtonClickTweenConfig(loseGroupRestartButton.transform.localScale));
        // The same 0.3 delay lets the press tween show before the restart.
        CoroutineManager.instance.RunAction(() =>
        {
            GameController.instance.RestartLevel();
        }, 0.3f);
    }

    public void LoseMenuMenu()
    {
        EffectsManager.instance.PlayClickSound();
        UIUtils.instance.StartAnimation(loseGroupMenuButton.transform, 0.1f, UIUtils.ButtonClickTweenConfig(loseGroupMenuButton.transform.localScale));
        // The menu switch runs at once, without a delay.
        GameController.instance.GotoMenu();

    }
}
