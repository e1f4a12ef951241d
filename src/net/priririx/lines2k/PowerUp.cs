using System;
using UnityEngine;

namespace net.priririx.lines2k
{
    /// <summary>
    /// One power-up: its price in stars, which rises with every use of any power-up, how often it
    /// was used, and whether it is armed for the next tapped dot.
    /// </summary>
    public class PowerUp
    {
        private const int START_COST = 10;
        private const int COST_STEP = 5;

        private readonly string key;
        private bool isUse;

        public event Action<bool> OnChangeIsUse;

        public PowerUp(string key)
        {
            this.key = key;
        }

        public bool IsUse
        {
            get { return isUse; }
            set
            {
                isUse = value;
                OnChangeIsUse?.Invoke(value);
            }
        }

        public int Cost
        {
            get { return PlayerPrefs.GetInt(key + "_Cost", START_COST); }
            private set { PlayerPrefs.SetInt(key + "_Cost", value); }
        }

        public int CountUse
        {
            get { return PlayerPrefs.GetInt(key + "_CountUse", 0); }
            private set { PlayerPrefs.SetInt(key + "_CountUse", value); }
        }

        public void Apply()
        {
            CountUse++;
        }

        public void UpCost()
        {
            Cost += COST_STEP;
        }
    }
}
