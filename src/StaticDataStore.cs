/*
 * Process-wide store for persistent player data. Its static constructor reads the round count,
 * best score, money, selected skate id and sound flag from SecurePrefs once, on first use of the
 * class. Each property setter writes its new value back under its key and saves at once. Purchased
 * skates are kept as separate keys made from a prefix plus the skate id. SelectedSkate,
 * SelectedSkateModel, lastScore and lastCoins live only in memory.
 */
using UnityEngine;
using SecureMe;

public static class StaticDataStore {

    public static GameObject SelectedSkate;
    public static SkateDataModel SelectedSkateModel;


    static StaticDataStore()
    {
        _totalRoundNum = SecurePrefs.GetInt("TotalRoundNum");
        _bestScore = SecurePrefs.GetFloat("BestScore");
        _money = SecurePrefs.GetFloat("TotalMoney");
        _selectedSkateId = SecurePrefs.GetString("SelectedSkateID");
        _soundDisabled = SecurePrefs.GetInt("SoundDisabled");

        Debug.Log("INITIALIZED with money:" + (int)_money);
    }

    public static float lastScore;
    public static float lastCoins;
    public static SecureString _selectedSkateId;
    /// <summary>
    /// Writing through this property persists the id, while assigning the public _selectedSkateId
    /// field changes only memory.
    /// </summary>
    public static SecureString SelectedSkateId
    {
        get { return _selectedSkateId; }
        set { 
                _selectedSkateId = value;
            SecurePrefs.SetString("SelectedSkateID", _selectedSkateId);
            SecurePrefs.Save();
        }

    }
    private static SecureFloat _money;
    public static SecureFloat TotalMoney{
        // The getter truncates to a whole number, so a stored 12.7 reads as 12, while the setter
        // keeps the fraction.
        get { return (int)_money; }
        set
        {
            _money = value;
            SecurePrefs.SetFloat("TotalMoney", _money);
            SecurePrefs.Save();
        }
    }


    private static SecureFloat _bestScore;
    public static SecureFloat BestScore{
        get { return _bestScore; }
        set
        {
            _bestScore = value;
            SecurePrefs.SetFloat("BestScore", _bestScore);
            SecurePrefs.Save();
        }
    }

    private static SecureInt _soundDisabled;
    public static bool SoundDisabled
    {
        // Stored as 1 or 0, and any positive value reads as disabled.
        get { return _soundDisabled > 0; }
        set
        {
            _soundDisabled = value ? 1 : 0;
            SecurePrefs.SetInt("SoundDisabled", _soundDisabled);
            SecurePrefs.Save();
        }
    }


    private const string skatePrefix = "purchasedSkate_";
    public static void SavePurchasedSkate(string skateId)
    {
        // This method does not call Save itself, unlike the property setters.
        SecurePrefs.SetString(skatePrefix + skateId, "true");
    }
    public static bool CheckSkateAvailable(string skateId)
    {
        // Only the key's presence is checked, so any stored value counts as purchased.
        return SecurePrefs.HasKey(skatePrefix + skateId);
    }

    private static SecureInt _totalRoundNum;
    public static SecureInt TotalRoundNum
    {
        get { return _totalRoundNum; }
        set
        {
            _totalRoundNum = value;
            SecurePrefs.SetInt("TotalRoundNum", _totalRoundNum);
            SecurePrefs.Save();
        }
    }

}
