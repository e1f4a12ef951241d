using System;
using UnityEngine;

namespace net.priririx.lines2k
{
    /// <summary>
    /// The gift: available once its wait has ended on the device clock; it holds GIFT_STARS stars,
    /// doubled by a video, and using it pays them and starts the next wait.
    /// </summary>
    public class GiftManager
    {
        private const int GIFT_STARS = 10;
        private const int WAIT_SECONDS = 3 * 60 * 60;

        public event Action OnUpdateTime;
        public event Action OnUsedGift;

        private double NextTime
        {
            get { return double.Parse(PlayerPrefs.GetString("Gift_NextTime", "0")); }
            set { PlayerPrefs.SetString("Gift_NextTime", value.ToString("R")); }
        }

        public bool IsAvailable
        {
            get { return Helpers.GetCurrentUnixTimestamp() >= NextTime; }
        }

        public int ReceivedStars
        {
            get { return PlayerPrefs.GetInt("Gift_ReceivedStars", GIFT_STARS); }
            private set { PlayerPrefs.SetInt("Gift_ReceivedStars", value); }
        }

        /// <summary>
        /// Time left until the next gift.
        /// </summary>
        public string PrintTime
        {
            get { return Helpers.FormatTimeUntil(NextTime); }
        }

        /// <summary>
        /// The video doubles the gift.
        /// </summary>
        public void Reward()
        {
            ReceivedStars = GIFT_STARS * 2;
        }

        public void Use()
        {
            if (!IsAvailable)
                return;
            ResourceManager.Instance.Stars += ReceivedStars;
            ReceivedStars = GIFT_STARS;
            NextTime = Helpers.GetCurrentUnixTimestamp() + WAIT_SECONDS;
            PlayerPrefs.Save();
            OnUsedGift?.Invoke();
            OnUpdateTime?.Invoke();
        }

        public void Reset()
        {
            NextTime = 0;
            OnUpdateTime?.Invoke();
        }

        public void UpdateTime()
        {
            OnUpdateTime?.Invoke();
        }
    }
}
