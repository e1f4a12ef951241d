using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Assets.Scripts.Synonia.Grid;
using PririRix.Lang;
using UnityEngine;

namespace net.priririx.lines2k
{
    /// <summary>
    /// The missions of Missions.tsv, done one after another. CurrentMission is one object for the
    /// whole run: a new mission rewrites its fields and raises its events. Its id and progress are
    /// kept as JSON in PlayerPrefs. After the last mission the list starts over while Id keeps
    /// counting up, so mission Id is line Id % count of the list.
    /// </summary>
    public class MissionsManager
    {
        public enum UnlockType { Linear, Skipped }

        private const string SAVE_KEY = "CurrentMission";

        private static List<Entry> entries;

        public Mission CurrentMission { get; private set; } = new Mission();

        /// <summary>
        /// A mission is active, or completed and not yet claimed.
        /// </summary>
        public bool IsAvailable { get { return CurrentMission.Id != -1; } }

        public MissionsManager()
        {
            if (entries == null)
                entries = LoadEntries();
            string json = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
            if (string.IsNullOrEmpty(json))
                return;
            var saved = JsonSerializer.Deserialize<SavedMission>(json);
            if (saved == null || saved.Id < 0)
                return;
            Fill(saved.Id, saved.Current);
            CurrentMission.RaiseLoadFromJson();
        }

        /// <summary>
        /// Both unlock types move on to the next mission of the list.
        /// </summary>
        public void GenerateNewMission(UnlockType unlockType)
        {
            Fill(CurrentMission.Id + 1, 0);
            Save();
            CurrentMission.RaiseNewGenerated();
        }

        /// <summary>
        /// Pays a completed mission's stars and moves on to the next mission.
        /// </summary>
        public void GetReward()
        {
            if (!CurrentMission.IsCompleted)
                return;
            ResourceManager.Instance.Stars += CurrentMission.Reward;
            GenerateNewMission(UnlockType.Linear);
        }

        /// <summary>
        /// A mission to be done within one game starts over with each game unless it is completed.
        /// </summary>
        public void ResetProgressAfterRestartGame()
        {
            var mission = CurrentMission;
            if (mission.Id == -1 || mission.IsCompleted || mission.Type != MissionType.MatchDotsIn1Run)
                return;
            mission.Current = 0;
            Save();
            mission.RaiseReset();
        }

        /// <summary>
        /// Advances the current mission by a report that fits its type and Var1.
        /// </summary>
        public void VerificationFinishOfMission(TypeVerification type, int value, List<GridItem> items)
        {
            var mission = CurrentMission;
            if (mission.Id == -1 || mission.IsCompleted)
                return;
            int current = mission.Current;
            switch (mission.Type)
            {
                case MissionType.MatchDotsIn1Run:
                case MissionType.MatchDotsInTotal:
                    if (type == TypeVerification.MatchDot && items != null)
                        current += items.Count(item => item.Number == mission.Var1);
                    break;
                case MissionType.MatchDotsInOneLine:
                    // Progress is the longest chain of Var1 dots so far.
                    if (type == TypeVerification.MatchDot && items != null)
                        current = Math.Max(current, items.Count(item => item.Number == mission.Var1));
                    break;
                case MissionType.CollectStars:
                    if (type == TypeVerification.Coins)
                        current += value;
                    break;
                case MissionType.UseBoosters:
                    if (type == TypeVerification.Booster && (mission.Var1 == -1 || value == mission.Var1))
                        current++;
                    break;
                case MissionType.PlayGameMode:
                    if (type == TypeVerification.PlayGameMode && value == mission.Var1)
                        current++;
                    break;
                case MissionType.ChangeSkin:
                    if (type == TypeVerification.Skin && (mission.Var1 == -1 || value == mission.Var1))
                        current++;
                    break;
            }
            if (current <= mission.Current)
                return;
            mission.Current = Math.Min(current, mission.Target);
            Save();
            mission.RaiseUpdateCurrent();
            if (mission.IsCompleted)
                mission.RaiseCompleted();
        }

        /// <summary>
        /// Makes CurrentMission the mission id with the given progress.
        /// </summary>
        private void Fill(int id, int current)
        {
            var entry = entries[id % entries.Count];
            CurrentMission.Id = id;
            CurrentMission.Type = entry.Type;
            CurrentMission.Var1 = entry.Var1;
            CurrentMission.Target = entry.Target;
            CurrentMission.Reward = entry.Reward;
            CurrentMission.Current = Math.Min(current, entry.Target);
        }

        private void Save()
        {
            var saved = new SavedMission { Id = CurrentMission.Id, Current = CurrentMission.Current };
            PlayerPrefs.SetString(SAVE_KEY, JsonSerializer.Serialize(saved));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Each line of Missions.tsv is: type, Var1, Target, reward stars, separated by tabs.
        /// </summary>
        private static List<Entry> LoadEntries()
        {
            var result = new List<Entry>();
            foreach (var line in Helpers.ReadResourceLines("Missions.tsv"))
            {
                var columns = line.Split('\t');
                if (columns.Length == 4)
                    result.Add(new Entry
                    {
                        Type = Enum.Parse<MissionType>(columns[0]),
                        Var1 = int.Parse(columns[1]),
                        Target = int.Parse(columns[2]),
                        Reward = int.Parse(columns[3])
                    });
            }
            return result;
        }

        private class Entry
        {
            public MissionType Type;
            public int Var1;
            public int Target;
            public int Reward;
        }

        private class SavedMission
        {
            public int Id { get; set; }
            public int Current { get; set; }
        }
    }

    public class Mission
    {
        public int Id = -1;
        public MissionType Type;
        public int Var1;
        public int Current;
        public int Target;
        public int Reward;

        /// <summary>
        /// The text of key "Mission" + Type in the current language, formatted with Var1 and Target.
        /// For power-ups, modes and skins the key ends with Var1, or "Any" for Var1 -1.
        /// </summary>
        public string Description
        {
            get
            {
                if (Id == -1)
                    return string.Empty;
                string key = "Mission" + Type;
                if (Type == MissionType.UseBoosters || Type == MissionType.PlayGameMode || Type == MissionType.ChangeSkin)
                    key += Var1 == -1 ? "Any" : Var1.ToString();
                return string.Format(LangManager.Instance.Get(key), Var1, Target);
            }
        }

        public float NormalizeProgress { get { return Target == 0 ? 0 : Math.Min(1f, (float)Current / Target); } }
        public bool IsCompleted { get { return Id != -1 && Current >= Target; } }

        public event Action<Mission> OnNewGenerated;
        public event Action<Mission> OnUpdateCurrent;
        public event Action<Mission> OnLoadFromJson;
        public event Action<Mission> OnReset;
        public event Action<Mission> OnCompleted;

        internal void RaiseNewGenerated() { OnNewGenerated?.Invoke(this); }
        internal void RaiseUpdateCurrent() { OnUpdateCurrent?.Invoke(this); }
        internal void RaiseLoadFromJson() { OnLoadFromJson?.Invoke(this); }
        internal void RaiseReset() { OnReset?.Invoke(this); }
        internal void RaiseCompleted() { OnCompleted?.Invoke(this); }
    }
}
