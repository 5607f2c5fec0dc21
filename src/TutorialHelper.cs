/*
 * On start, hides before-game and in-game controls according to the current level, so that early
 * levels show fewer options.
 */
using UnityEngine;

public class TutorialHelper : MonoBehaviour
{
    public CanvasController canvasController;

    // Start is called before the first frame update
    void Start()
    {
        SolveUI();
    }

    private void SolveUI()
    {
        int levelID = GameController.instance.levelID;

        LevelInfo currentLevelInfo = SinglentonMonoBehaviour<GameData>.instance.GetCurrentLevelInfo();

        // Tutorial levels also lose the four menu buttons, whatever their level ID.
        if (currentLevelInfo.levelType == LevelType.tutorial)
        {
            canvasController.beforeGameCanvas.specialEquipmentButton.SetActive(false);
            canvasController.beforeGameCanvas.outfitMenuButton.SetActive(false);
            canvasController.beforeGameCanvas.stuntMenuButton.SetActive(false);
            canvasController.beforeGameCanvas.weaponMenuButton.SetActive(false);
        }

        // Level 1 or below hides the auto-grab controls, the choose-special button, the first two
        // in-game stunt buttons and the joint slider. Levels 2 to 6 keep the stunt buttons, and
        // levels 7 to 9 also keep the slider. From level 10 up nothing is hidden here.
        if (levelID <= 1)
        {
            canvasController.beforeGameCanvas.autoGrabButton.SetActive(false);
            canvasController.beforeGameCanvas.chooseSpecialClickButton.SetActive(false);
            canvasController.beforeGameCanvas.inGameAutoGrabButton.SetActive(false);
            canvasController.inGameCanvas.inGameStuntButtons[0].gameObject.SetActive(false);
            canvasController.inGameCanvas.inGameStuntButtons[1].gameObject.SetActive(false);
            canvasController.inGameCanvas.jointParamsStateSlider.gameObject.SetActive(false);
        }
        else if (levelID >= 2 && levelID <= 6)
        {
            canvasController.beforeGameCanvas.autoGrabButton.SetActive(false);
            canvasController.beforeGameCanvas.chooseSpecialClickButton.SetActive(false);
            canvasController.beforeGameCanvas.inGameAutoGrabButton.SetActive(false);
            canvasController.inGameCanvas.jointParamsStateSlider.gameObject.SetActive(false);
          
        }
        else if (levelID >= 7 && levelID <= 9)
        {
            canvasController.beforeGameCanvas.autoGrabButton.SetActive(false);
            canvasController.beforeGameCanvas.chooseSpecialClickButton.SetActive(false);
            canvasController.beforeGameCanvas.inGameAutoGrabButton.SetActive(false);
          
        }
    }
}
