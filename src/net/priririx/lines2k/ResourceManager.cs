/*
 * Keeps the player's progress and the current round in PlayerPrefs behind properties. Most values
 * are read and written straight through on each access, while the skin and grid dictionaries are
 * parsed once in Load and written back only by Save, which runs when the app pauses or quits. The
 * first read of Instance creates the GameObject, then Load fills the dictionaries and builds the
 * power-up and timer helpers. After that, Update ticks the gift, undo and daily-word timers about
 * once a second. Setters that raise an event store the value first, so a listener reading the
 * property back sees the new value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace net.priririx.lines2k
{
    /// <summary>
    /// Holds the player's progress and the current round, kept in PlayerPrefs, and raises an event
    /// whenever a value changes. Created on first use; its Update drives the timers of the gift,
    /// the undo refill and the daily word once a second.
    /// </summary>
    public class ResourceManager : MonoBehaviour
    {
        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static ResourceManager instance;

        public static ResourceManager Instance
        {
            get
            {
                // Load runs right after AddComponent, so the dictionaries and helpers are filled
                // before any caller receives the instance.
                if (instance == null)
                {
                    instance = new GameObject("ResourceManager").AddComponent<ResourceManager>();
                    instance.Load();
                }
                return instance;
            }
        }

        /// <summary>
        /// Unlike Instance, reading this never creates the object.
        /// </summary>
        public static bool IsNull
        {
            get { return instance == null; }
        }

        public event Action<bool> OnChangeIsNoAds;
        public event Action<int> OnUpdateTimerCountdownMode;
        public event Action<int> OnUpdateCountMovesMode;
        public event Action<int> OnChangeScore;
        public event Action<int, GameMode> OnChangeBestScore;
        public event Action<int> OnChangeStars;
        public event Action<int> OnChangeCurrentSkin;

        public MissionsManager Mission { get; private set; }
        public DailyQuestManager DailyQuest { get; private set; }
        public GiftManager Gift { get; private set; }
        public UndoManager Undo { get; private set; }
        public PowerUp X2PowerUp { get; private set; }
        public PowerUp HammerPowerUp { get; private set; }
        public PowerUp ShufflePowerUp { get; private set; }

        public Dictionary<string, int> BestCellNums { get; private set; }
        public Dictionary<string, string> ShopSkinValues { get; private set; }
        public Dictionary<string, string> UsedSkins { get; private set; }
        public Dictionary<string, string> GridValues_0 { get; set; }
        public Dictionary<string, string> GridValues_1 { get; set; }
        public Dictionary<string, string> GridValues_2 { get; set; }

        public bool IsAlreadyRevive { get; set; }

        private float lastTimeUpdate;

        private void Load()
        {
            BestCellNums = new Dictionary<string, int>();
            // Adds one entry per GameMode value, so BestCellNum and SetBestCellNum can index any
            // mode without a missing-key check; a mode never saved reads 0.
            foreach (GameMode mode in Enum.GetValues(typeof(GameMode)))
                BestCellNums[mode.ToString()] = PlayerPrefs.GetInt("BestCellNum_" + mode, 0);

            ShopSkinValues = LoadDictionary("ShopSkinValues");
            // Skins 3 to 8 are sold in the store; the others are owned from the start.
            for (int id = 0; id <= 10; id++)
            {
                // Only missing skins get a default, so a skin already saved as "1" keeps its
                // value; on a first launch, for example, Skin_4 gets "0" and Skin_9 gets "1".
                if (!ShopSkinValues.ContainsKey("Skin_" + id))
                    ShopSkinValues["Skin_" + id] = id >= 3 && id <= 8 ? "0" : "1";
            }
            UsedSkins = LoadDictionary("UsedSkins");
            GridValues_0 = LoadDictionary("GridValues_0");
            GridValues_1 = LoadDictionary("GridValues_1");
            GridValues_2 = LoadDictionary("GridValues_2");

            X2PowerUp = new PowerUp("X2PowerUp");
            HammerPowerUp = new PowerUp("HammerPowerUp");
            ShufflePowerUp = new PowerUp("ShufflePowerUp");
            Undo = new UndoManager();
            Gift = new GiftManager();
            Mission = new MissionsManager();
            DailyQuest = new DailyQuestManager();
        }

        private void Update()
        {
            // Unscaled time keeps the timers ticking even if the game's time scale changes; since
            // lastTimeUpdate starts at 0, the first tick comes once a second of play has passed.
            if (Time.unscaledTime - lastTimeUpdate >= 1f)
            {
                // This stores the current time rather than adding one second, so a long frame
                // delays later ticks instead of causing a burst of them.
                lastTimeUpdate = Time.unscaledTime;
                Gift.UpdateTime();
                Undo.UpdateTime();
                DailyQuest.UpdateTime();
            }
        }

        private void OnApplicationPause(bool isPaused)
        {
            // Only pausing saves, not resuming; the dictionaries that callers changed in place
            // reach PlayerPrefs here.
            if (isPaused)
                Save();
        }

        private void OnApplicationQuit()
        {
            Save();
        }

        public GameMode CurrentGameMode
        {
            // With nothing saved, the mode is m5x5.
            get { return (GameMode)PlayerPrefs.GetInt("CurrentGameMode", (int)GameMode.m5x5); }
            set { PlayerPrefs.SetInt("CurrentGameMode", (int)value); }
        }

        public int StartCount
        {
            get { return PlayerPrefs.GetInt("StartCount", 0); }
            set { PlayerPrefs.SetInt("StartCount", value); }
        }

        /// <summary>
        /// A game ended at its game over, or whose saved board can no longer be played on.
        /// </summary>
        public bool IsFinishedGame
        {
            // The saved flag is checked first; if it is not set, the board kept in GridValues_0 is
            // passed to CheckGameOver, so the property can be true even when the flag was never
            // set.
            get { return PlayerPrefs.GetInt("IsFinishedGame", 0) == 1 || Assets.Scripts.Synonia.Grid.Grid.CheckGameOver(CurrentGameMode, GridValues_0); }
            set { PlayerPrefs.SetInt("IsFinishedGame", value ? 1 : 0); }
        }

        public bool IsNoAds
        {
            get { return PlayerPrefs.GetInt("IsNoAds", 0) == 1; }
            set
            {
                PlayerPrefs.SetInt("IsNoAds", value ? 1 : 0);
                OnChangeIsNoAds?.Invoke(value);
            }
        }

        public int CountdownModeTimer
        {
            // With nothing saved, the timer reads 60 and CountMoves reads 30.
            get { return PlayerPrefs.GetInt("CountdownModeTimer", 60); }
            set
            {
                PlayerPrefs.SetInt("CountdownModeTimer", value);
                OnUpdateTimerCountdownMode?.Invoke(value);
            }
        }

        public int CountMoves
        {
            get { return PlayerPrefs.GetInt("CountMoves", 30); }
            set
            {
                PlayerPrefs.SetInt("CountMoves", value);
                OnUpdateCountMovesMode?.Invoke(value);
            }
        }

        public int CurrentScore
        {
            get { return PlayerPrefs.GetInt("CurrentScore", 0); }
            set
            {
                PlayerPrefs.SetInt("CurrentScore", value);
                OnChangeScore?.Invoke(value);
            }
        }

        /// <summary>
        /// The best score of the current mode.
        /// </summary>
        public int BestScore
        {
            // The key carries the mode's name, for example "BestScore_m5x5"; SetBestScore stores
            // whatever value it is given, with no comparison.
            get { return PlayerPrefs.GetInt("BestScore_" + CurrentGameMode, 0); }
        }

        public void SetBestScore(int value, GameMode mode)
        {
            PlayerPrefs.SetInt("BestScore_" + mode, value);
            OnChangeBestScore?.Invoke(value, mode);
        }

        /// <summary>
        /// The best tile of the current mode.
        /// </summary>
        public int BestCellNum
        {
            // This reads the cached dictionary filled by Load, not PlayerPrefs.
            get { return BestCellNums[CurrentGameMode.ToString()]; }
        }

        /// <summary>
        /// Keeps the largest tile reached in the mode.
        /// </summary>
        public void SetBestCellNum(int value, GameMode mode)
        {
            // For example, with 256 cached, 512 is stored in both the cache and PlayerPrefs, while
            // 128 changes nothing, so the two always agree.
            if (value > BestCellNums[mode.ToString()])
            {
                BestCellNums[mode.ToString()] = value;
                PlayerPrefs.SetInt("BestCellNum_" + mode, value);
            }
        }

        public int Stars
        {
            get { return PlayerPrefs.GetInt("Stars", 0); }
            set
            {
                PlayerPrefs.SetInt("Stars", value);
                OnChangeStars?.Invoke(value);
            }
        }

        public int CurrentSkin
        {
            get { return PlayerPrefs.GetInt("CurrentSkin", 0); }
            set
            {
                PlayerPrefs.SetInt("CurrentSkin", value);
                OnChangeCurrentSkin?.Invoke(value);
            }
        }

        public int RateUsValue
        {
            get { return PlayerPrefs.GetInt("RateUsValue", 0); }
            set { PlayerPrefs.SetInt("RateUsValue", value); }
        }

        /// <summary>
        /// Writes the dictionaries, which callers change in place, and saves PlayerPrefs.
        /// </summary>
        public void Save()
        {
            // Only the dictionaries need writing here, because the other properties already went
            // to PlayerPrefs in their setters; PlayerPrefs.Save then writes everything out.
            SaveDictionary("ShopSkinValues", ShopSkinValues);
            SaveDictionary("UsedSkins", UsedSkins);
            SaveDictionary("GridValues_0", GridValues_0);
            SaveDictionary("GridValues_1", GridValues_1);
            SaveDictionary("GridValues_2", GridValues_2);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// A dictionary is kept as "key|value;" pairs; keys and values hold neither separator.
        /// </summary>
        private static Dictionary<string, string> LoadDictionary(string key)
        {
            // An empty saved string gives an empty dictionary because the single empty piece is
            // dropped; "Skin_0|1;Skin_3|0;" gives two entries. Keys are unique because they were
            // written from a dictionary.
            return PlayerPrefs.GetString(key, string.Empty)
                .Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('|'))
                .ToDictionary(pair => pair[0], pair => pair[1]);
        }

        private static void SaveDictionary(string key, Dictionary<string, string> values)
        {
            // Every pair ends with ';', the last one included; for example, {Skin_0: "1"} becomes
            // "Skin_0|1;".
            PlayerPrefs.SetString(key, string.Concat(values.Select(pair => pair.Key + "|" + pair.Value + ";")));
        }
    }
}
