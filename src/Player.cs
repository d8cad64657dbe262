/*
 * Holds the player's progress as static state behind one MonoBehaviour that persists across
 * scenes: unlocked levels and helicopters as top indices, the selected helicopter, money, the
 * purchase flag and rate-prompt timing. Awake loads the save file, which is JSON encrypted with
 * EncryptionHelper and written as a length-prefixed string. The unlock and money methods change
 * state, raise EventManager events and save at once. Progress is stored as the IDs of the unlocked
 * entries and rebuilt on load as the highest matching index in Game's settings lists, while the
 * control mode is kept separately in PlayerPrefs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Player : MonoBehaviour {

    public const string SAVE_FILE_NAME = "/Save";

    private const string KEY = "SAVE_KEY_PLACEHOLDER";

    private const string CONTROLS_PREFS_KEY = "ControlsMode";

    private const int AD_REWARD_INDEX_MIN = 1;
    private const int AD_REWARD_INDEX_MAX = 3;


    /// <summary>
    /// Set by the first Awake; later copies destroy themselves. Events raised before that pass null
    /// as their instigator.
    /// </summary>
    private static Player m_Instance;
    public static int LevelsSuccedOnPaywall;
    public static int LevelsSucceed;
    public static int LevelsPlayed;

    private static int m_Money;
    /// <summary>
    /// Every entry of Game.HeliSettings from index 0 through this one counts as unlocked;
    /// TopLevelUnlockedIndex works the same way for levels.
    /// </summary>
    private static int m_TopUnlockedHeliIndex;
    private static int m_CurrentHeliIndex;
    private static bool m_HasIAP;


    /// <summary>
    /// A change here reaches disk only on the next Save, which runs on unlocks, money changes and
    /// quit.
    /// </summary>
    public static bool HasIAP {
        get {
            return m_HasIAP;
        }
        set {
            m_HasIAP = value;
        }
    }

    public static int RewardAdsCount {
        get;
        private set;
    }

    public static DateTime NextRateUsTime {
        get;
        set;
    }


    public static int TopLevelUnlockedIndex {
        get;
        private set;
    }

    private static EModeType m_CurrentControls;
    /// <summary>
    /// Setting this applies the mode to JoystickSetup and writes it to PlayerPrefs at once, apart
    /// from the save file.
    /// </summary>
    public static EModeType CurrentControls {
        get {
            return m_CurrentControls;
        }
        set {
            m_CurrentControls = value;
            JoystickSetup.SetMode(value);
            PlayerPrefs.SetInt(CONTROLS_PREFS_KEY, (int)value);
            PlayerPrefs.Save();
        }
    }


    #region Unity

    private void Awake() {
        // A second copy, for example one that arrives with a reloaded scene, removes itself so
        // that only the first instance stays.
        if( m_Instance != null ) {
            Destroy(gameObject);
            return;
        }

        m_Instance = this;
        // These defaults are set before Load so that an existing save file overwrites them.
        RewardAdsCount = AD_REWARD_INDEX_MIN;
        NextRateUsTime = DateTime.Now;
        DontDestroyOnLoad(gameObject);

        bool saveExist = Load();
        if( PlayerPrefs.HasKey(CONTROLS_PREFS_KEY) ) {
            CurrentControls = (EModeType)PlayerPrefs.GetInt(CONTROLS_PREFS_KEY);
        } else {
            CurrentControls = EModeType.Mode2;
        }

        
        // With no save file, a first run starts directly in level 0.
        if( !saveExist ) {
            Game.LevelInfo.Index = 0;
            Game.LoadLevel(Game.LevelSettings[0].Level);
        }
    }

    #endregion //Unity


    #region Save/Load/Reset

    private static void Save() {
        // Writes the IDs for every index from 0 through the top one, so a top index of 2 saves
        // three level IDs.
        var topUnlockedLevels = new List<string>(TopLevelUnlockedIndex);
        for( int i = 0; i <= TopLevelUnlockedIndex; i++ ) {
            string level = Game.LevelSettings[i].ID;
            topUnlockedLevels.Add(level);
        }

        var topUnlockedHelis = new List<string>(m_TopUnlockedHeliIndex);
        for( int i = 0; i <= m_TopUnlockedHeliIndex; i++ ) {
            string heli = Game.HeliSettings[i].ID;
            topUnlockedHelis.Add(heli);
        }

        var srData = new SaveData {
            LevelsFinished = topUnlockedLevels,
            HeliesUnlocked = topUnlockedHelis,
            SelectedHeli = Game.HeliSettings[m_CurrentHeliIndex].ID,
            RewardAdsCount = RewardAdsCount,
            Money = m_Money,
            NextRateUsTimeTicks = NextRateUsTime.Ticks,
            HasIAP = m_HasIAP
        };

        string saveString = JsonUtility.ToJson(srData);
        // FileMode.Create replaces any earlier save. BinaryWriter.Write(string) adds a length
        // prefix, which ReadString in Load depends on.
        using( BinaryWriter b = new BinaryWriter(File.Open(Application.persistentDataPath + SAVE_FILE_NAME, FileMode.Create)) ) {
            string encryptedData = EncryptionHelper.Encrypt(saveString, KEY);
            b.Write(encryptedData);
        }
    }

    private static bool Load() {
        if( !File.Exists(Application.persistentDataPath + SAVE_FILE_NAME) ) {
            return false;
        }

        string saveString;
        using( BinaryReader b = new BinaryReader(File.Open(Application.persistentDataPath + SAVE_FILE_NAME, FileMode.Open)) ) {
            string encryptedData = b.ReadString();
            saveString = EncryptionHelper.Decrypt(encryptedData, KEY);
        }

        var srData = JsonUtility.FromJson<SaveData>(saveString);

        //find top unlocked heli
        for( int i = 0, imax = srData.HeliesUnlocked.Count; i < imax; i++ ) {
            string heliID = srData.HeliesUnlocked[i];
            // A heli ID that is missing from HeliSettings leaves -1 here and is skipped by the
            // comparison below.
            int index = -1;
            for( int j = 0; j < Game.HeliSettings.Count; j++ ) {
                var hs = Game.HeliSettings[j];
                if( hs.ID != heliID ) {
                    continue;
                }

                index = j;
                break;
            }

            // Keeps the largest matching index: saved IDs [A, B] checked against settings [A, B,
            // C] give 1.
            if( index <= m_TopUnlockedHeliIndex ) {
                continue;
            }

            m_TopUnlockedHeliIndex = index;
        }

        //find top unlocked level
        for( int i = 0; i < srData.LevelsFinished.Count; i++ ) {
            string levelID = srData.LevelsFinished[i];
            // An unknown level ID leaves 0 here, which never raises the top index.
            int index = 0;
            for( int j = 0; j < Game.LevelSettings.Count; j++ ) {
                var lvl = Game.LevelSettings[j];
                if( lvl.ID != levelID ) {
                    continue;
                }

                index = j;
                break;
            }

            if( index <= TopLevelUnlockedIndex ) {
                continue;
            }

            TopLevelUnlockedIndex = index;
        }

        int heliToSelect = -1;
        for( int i = 0; i < Game.HeliSettings.Count; i++ ) {
            var hs = Game.HeliSettings[i];
            if( hs.ID != srData.SelectedHeli ) {
                continue;
            }

            heliToSelect = i;
            break;
        }

        NextRateUsTime = new DateTime(srData.NextRateUsTimeTicks);
        // A saved selection that is unknown or above the unlocked range falls back to the top
        // unlocked helicopter.
        m_CurrentHeliIndex = heliToSelect >= 0 && heliToSelect <= m_TopUnlockedHeliIndex ? heliToSelect : m_TopUnlockedHeliIndex;
        m_Money = srData.Money;
        m_HasIAP = srData.HasIAP;
        // A count read from the file that is outside 1..3 is pulled back into that range.
        RewardAdsCount = Mathf.Clamp(srData.RewardAdsCount, AD_REWARD_INDEX_MIN, AD_REWARD_INDEX_MAX);

        return true;
    }

    #endregion //Save/Load/Reset


    #region Helpers

    public static bool AllHeliesUnlocked() {
        return m_TopUnlockedHeliIndex == (Game.HeliSettings.Count - 1);
    }

    public static void SetLevelUnlocked(int index) {
        // Indices past the last level are ignored, so finishing the final level unlocks nothing.
        if( index >= Game.LevelSettings.Count ) {
            return;
        }

        bool isUnlocked = IsLevelUnlocked(index);
        if( isUnlocked ) {
            Debug.LogError("Player: Trying to finish allready finished mission");
            return;
        }

        // The top index is set straight to the argument, so every level up to it now counts as
        // unlocked.
        TopLevelUnlockedIndex = index;
        EventManager.Invoke(Events.LevelUnlocked, m_Instance, TopLevelUnlockedIndex);
        Save();
    }

    public static bool IsLevelUnlocked(int index) {
        bool unlocked = (index <= TopLevelUnlockedIndex);
        return unlocked;
    }

    public static void SetHeliUnlocked(int index) {
        bool allreadyUnlocked = IsHeliUnlocked(index);
        if( allreadyUnlocked ) {
            Debug.LogError("Player: Trying to obtaine allready obtained mission");
            return;
        }

        // Unlocking also selects the new helicopter, raising HeliChanged before HeliUnlocked.
        m_TopUnlockedHeliIndex = index;
        SetHeliIndexInternal(index);
        EventManager.Invoke(Events.HeliUnlocked, m_Instance, m_TopUnlockedHeliIndex);
        Save();
    }

    public static bool IsHeliUnlocked(string guid) {
        int index = Game.GetHeliIndex(guid);
        return IsHeliUnlocked(index);
    }

    public static bool IsHeliUnlocked(int index) {
        bool unlocked = (index <= m_TopUnlockedHeliIndex);
        return unlocked;
    }

    public static void SetHeliIndex(string guid) {
        int index = Game.GetHeliIndex(guid);
        SetHeliIndex(index);
    }

    public static void SetHeliIndex(int index) {
        // Selecting the current helicopter again raises no HeliChanged event.
        if( index == m_CurrentHeliIndex ) {
            return;
        }

        SetHeliIndexInternal(index);
    }

    public static int GetHeliIndex() {
        return m_CurrentHeliIndex;
    }

    public static int GetMoney() {
        return m_Money;
    }

    public static void AddMoney(int increment) {
        // A zero increment skips both the event and the save; a negative one subtracts.
        if( increment == 0 ) {
            return;
        }

        m_Money += increment;
        EventManager.Invoke(Events.MoneyChanged, m_Instance, m_Money);

        Save();
    }

    public static int GetTopLevelUnlockedIndex() {
        // On the paywall the top level cannot be played yet, so this reports one below it: a top
        // of 5 that needs a locked helicopter returns 4.
        if( IsOnPaywall() ) {
            return TopLevelUnlockedIndex - 1;
        }

        return TopLevelUnlockedIndex;
    }

    public static int GetTopLevelUnlockedIndexRaw() {
        return TopLevelUnlockedIndex;
    }

    public static bool IsOnPaywall() {
        // The player is on the paywall when the top unlocked level needs a helicopter they don't
        // have; a level with no RequiredHeli never counts.
        string helyID = Game.LevelSettings[TopLevelUnlockedIndex].RequiredHeli;
        bool noHeliRequired = string.IsNullOrEmpty(helyID);
        if( noHeliRequired ) {
            return false;
        }

        return !IsHeliUnlocked(helyID);
    }

    public static void IncremetRewardAdsIndex() {
        // Cycles 1, 2, 3, 1; the new value is written only with the next Save.
        RewardAdsCount += 1;
        if( RewardAdsCount > AD_REWARD_INDEX_MAX ) {
            RewardAdsCount = AD_REWARD_INDEX_MIN;
        }
    }

    /// <summary>
    /// All three must hold: the remind time has passed, at least two helicopters are unlocked (top
    /// index 1 or more), and LevelsSucceed is at least 2. LevelsSucceed is not part of SaveData.
    /// </summary>
    public static bool NeedShowRateUs() {
        if( DateTime.Now < NextRateUsTime ) {
            return false;
        }

        if( m_TopUnlockedHeliIndex < 1 ) {
            return false;
        }

        if( LevelsSucceed < 2 ) {
            return false;
        }

        return true;
    }

    private static void SetHeliIndexInternal(int index) {
        index = Mathf.Clamp(index, 0, Game.HeliSettings.Count);
        m_CurrentHeliIndex = index;
        EventManager.Invoke(Events.HeliChanged, m_Instance, m_CurrentHeliIndex);
    }
    #endregion //Helpers


    #region Callbacks

    /// <summary>
    /// Quitting writes the current state, including RewardAdsCount and NextRateUsTime, which change
    /// without saving.
    /// </summary>
    public void OnApplicationQuit() {
        Save();
    }

    private void OnDestroy() {

    }

    #endregion //Callbacks



    /// <summary>
    /// JsonUtility needs the Serializable mark and public fields to write this class.
    /// </summary>
    [Serializable]
    private class SaveData {
        public List<string> LevelsFinished;
        public List<string> HeliesUnlocked;
        public string SelectedHeli;
        public int RewardAdsCount;
        public int Money;
        /// <summary>
        /// The time is stored as ticks because JsonUtility does not serialize DateTime.
        /// </summary>
        public long NextRateUsTimeTicks;
        public bool HasIAP;
    }

}
