using UnityEngine;

/// <summary>
/// The player's money, saved in PlayerPrefs on every change.
/// </summary>
public class Economy
{
    public const string MONEY_KEY = "money";

    public static readonly Economy instance = new Economy();

    public int money
    {
        get { return PlayerPrefs.GetInt(MONEY_KEY, 0); }
        set
        {
            PlayerPrefs.SetInt(MONEY_KEY, value);
            PlayerPrefs.Save();
        }
    }
}
