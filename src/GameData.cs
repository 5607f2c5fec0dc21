using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Game-wide data kept across scenes: the level table (handed over by the level menu), the stunt
/// list, the saved current weapon and equipment, the last level reward and the money texts.
/// </summary>
public class GameData : SinglentonMonoBehaviour<GameData>
{
    public static float winAddRewardedModifier = 1f;
    public static int moneyRoundPercistence = 10;
    public static int startMoney = 500;
    /// <summary>
    /// How many of the first stunts a new player owns, set in the first cells.
    /// </summary>
    public static int startStuntsCount = 2;

    private const string CURRENT_WEAPON_KEY = "current-weapon";

    public LevelsGroup[] levels;
    public List<StuntInfo> stuntsInfo = new List<StuntInfo>();
    /// <summary>
    /// Every weapon of the weapon menu except "none".
    /// </summary>
    public List<string> weaponNames = new List<string>();
    public string[] outfitItemsPropertiesNames = { "bullet_protection", "collision_protection", "weight", "agility" };

    private int lastReward;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Writes the first-run values that are still missing: start money, the first level unlocked,
    /// no weapon and no special equipment, and the first stunts owned and equipped.
    /// </summary>
    public static void SetDefaultPlayerPrefsValues()
    {
        if (!PlayerPrefs.HasKey(Economy.MONEY_KEY))
        {
            Economy.instance.money = startMoney;
        }
        if (!PlayerPrefs.HasKey("level-progress0"))
        {
            PlayerPrefs.SetInt("level-progress0", (int)LevelState.unlocked);
        }
        if (!PlayerPrefs.HasKey(CURRENT_WEAPON_KEY))
        {
            PlayerPrefs.SetString(CURRENT_WEAPON_KEY, "none");
        }
        if (!PlayerPrefs.HasKey("current-special-equipment"))
        {
            PlayerPrefs.SetString("current-special-equipment", "none");
        }
        // What the special equipment menu writes for the equipped "none", so the chooser owns it from the start.
        if (!PlayerPrefs.HasKey("special-equipment-purchasenone"))
        {
            PlayerPrefs.SetInt("special-equipment-purchasenone", 2);
        }
        List<StuntInfo> stunts = instance.stuntsInfo;
        for (int i = 0; i < startStuntsCount && i < stunts.Count; i++)
        {
            if (!PlayerPrefs.HasKey("cell_" + i))
            {
                PlayerPrefs.SetString("cell_" + i, stunts[i].technicalStuntName);
                PlayerPrefs.SetInt("purchase_" + stunts[i].technicalStuntName, (int)StuntPurchaseState.purchased);
            }
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Rounds to the nearest multiple of step, e.g. (123, 10) gives 120.
    /// </summary>
    public static int RoundToPercistence(int value, int step)
    {
        if (step <= 0)
        {
            return value;
        }
        return Mathf.RoundToInt(value / (float)step) * step;
    }

    public string GetFormatedMoneyText()
    {
        return GetFormatedMoneyText(Economy.instance.money);
    }

    /// <summary>
    /// Thousands are split by spaces: 12500 gives "12 500$".
    /// </summary>
    public string GetFormatedMoneyText(int amount)
    {
        return amount.ToString("#,0", CultureInfo.InvariantCulture).Replace(',', ' ') + "$";
    }

    public bool AnyWeaponBought()
    {
        for (int i = 0; i < weaponNames.Count; i++)
        {
            if (weaponNames[i] != "none" && PlayerPrefs.GetInt("weapon-purchase-state" + weaponNames[i], 0) >= 1)
            {
                return true;
            }
        }
        return false;
    }

    public bool EquipmentIsUnlocked(string equipmentName)
    {
        return PlayerPrefs.GetInt("special-equipment-purchase" + equipmentName, 0) >= 1;
    }

    public List<StuntInfo> GetStuntsInfo()
    {
        return stuntsInfo;
    }

    public void PPSetCurrentWeaponName(string weaponName)
    {
        PlayerPrefs.SetString(CURRENT_WEAPON_KEY, weaponName);
        PlayerPrefs.Save();
    }

    public string PPGetCurrentWeaponName()
    {
        return PlayerPrefs.GetString(CURRENT_WEAPON_KEY, "none");
    }

    /// <summary>
    /// The level whose scene is loaded, else the one with the game controller's level ID.
    /// </summary>
    public LevelInfo GetCurrentLevelInfo()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        for (int i = 0; i < levels.Length; i++)
        {
            for (int j = 0; j < levels[i].levels.Count; j++)
            {
                if (levels[i].levels[j].sceneName == sceneName)
                {
                    return levels[i].levels[j];
                }
            }
        }
        return GetLevelInfo(GameController.instance.levelID);
    }

    public LevelInfo GetLevelInfo(int levelID)
    {
        for (int i = 0; i < levels.Length; i++)
        {
            for (int j = 0; j < levels[i].levels.Count; j++)
            {
                if (levels[i].levels[j].levelID == levelID)
                {
                    return levels[i].levels[j];
                }
            }
        }
        return null;
    }

    public string GetLevelName(int levelID)
    {
        LevelInfo info = GetLevelInfo(levelID);
        return info == null ? string.Empty : info.levelDisplayName;
    }

    /// <summary>
    /// How many locked levels the player can now afford (the menu badge).
    /// </summary>
    public int GetMenuNotificationCount()
    {
        int count = 0;
        int money = Economy.instance.money;
        for (int i = 0; i < levels.Length; i++)
        {
            for (int j = 0; j < levels[i].levels.Count; j++)
            {
                LevelInfo info = levels[i].levels[j];
                if (PlayerPrefs.GetInt("level-progress" + info.levelID, 0) == (int)LevelState.locked && info.price <= money)
                {
                    count++;
                }
            }
        }
        return count;
    }

    public void SetLastReward(int reward)
    {
        lastReward = reward;
    }

    public int GetLastReward()
    {
        return lastReward;
    }
}
