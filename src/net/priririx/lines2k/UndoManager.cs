using System;
using UnityEngine;

namespace net.priririx.lines2k
{
    /// <summary>
    /// Undo steps of a round: a new round starts with the full count; a spent step comes back on
    /// the device clock, one every REFILL_SECONDS, up to the full count.
    /// </summary>
    public class UndoManager
    {
        private const int MAX_COUNT = 3;
        private const int REFILL_SECONDS = 600;

        public event Action OnUpdateTime;

        public int Count
        {
            get { return PlayerPrefs.GetInt("Undo_Count", MAX_COUNT); }
            private set { PlayerPrefs.SetInt("Undo_Count", value); }
        }

        public int TotalCountUsed
        {
            get { return PlayerPrefs.GetInt("Undo_TotalCountUsed", 0); }
            private set { PlayerPrefs.SetInt("Undo_TotalCountUsed", value); }
        }

        private double RefillTime
        {
            get { return double.Parse(PlayerPrefs.GetString("Undo_RefillTime", "0")); }
            set { PlayerPrefs.SetString("Undo_RefillTime", value.ToString("R")); }
        }

        /// <summary>
        /// Time left until the next step comes back.
        /// </summary>
        public string PrintTime
        {
            get { return Helpers.FormatTimeUntil(RefillTime); }
        }

        public void UseUndo()
        {
            if (Count == 0)
                return;
            if (Count == MAX_COUNT)
                RefillTime = Helpers.GetCurrentUnixTimestamp() + REFILL_SECONDS;
            Count--;
            TotalCountUsed++;
            OnUpdateTime?.Invoke();
        }

        public void ResetCount()
        {
            Count = MAX_COUNT;
            OnUpdateTime?.Invoke();
        }

        public void UpdateTime()
        {
            var now = Helpers.GetCurrentUnixTimestamp();
            int count = Count;
            while (Count < MAX_COUNT && now >= RefillTime)
            {
                Count++;
                RefillTime += REFILL_SECONDS;
            }
            // With no step left the countdown is shown, so it is raised each second then.
            if (Count != count || Count == 0)
                OnUpdateTime?.Invoke();
        }
    }
}
