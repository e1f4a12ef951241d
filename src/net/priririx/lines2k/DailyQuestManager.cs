using System;
using System.Linq;
using UnityEngine;

namespace net.priririx.lines2k
{
    /// <summary>
    /// The daily word: its letters are found one by one on the board; the complete word pays
    /// REWARD_STARS stars and the next word comes WAIT_SECONDS later on the device clock, or at
    /// once after a video. Everything is kept in PlayerPrefs.
    /// </summary>
    public class DailyQuestManager
    {
        public enum GenerateType { RV }

        private const int WORD_LENGTH = 5;
        private const int REWARD_STARS = 50;
        private const int WAIT_SECONDS = 24 * 60 * 60;

        private static string[] words;

        public event Action OnUpdateTime;
        public event Action<string> OnOpenedWord;
        public event Action<int> OnOpenedLetter;

        /// <summary>
        /// The first launch starts with a word.
        /// </summary>
        public DailyQuestManager()
        {
            if (string.IsNullOrEmpty(CurrentWord))
                SetNewWord();
        }

        public DailyQuestState State
        {
            get { return (DailyQuestState)PlayerPrefs.GetInt("DailyQuest_State", (int)DailyQuestState.Open); }
            private set { PlayerPrefs.SetInt("DailyQuest_State", (int)value); }
        }

        public string CurrentWord
        {
            get { return PlayerPrefs.GetString("DailyQuest_Word", string.Empty); }
            private set { PlayerPrefs.SetString("DailyQuest_Word", value); }
        }

        /// <summary>
        /// One char per letter of the word: '1' found, '0' not yet.
        /// </summary>
        public string CurrentWordStatus
        {
            get { return PlayerPrefs.GetString("DailyQuest_WordStatus", string.Empty); }
            private set { PlayerPrefs.SetString("DailyQuest_WordStatus", value); }
        }

        private double NextTime
        {
            get { return double.Parse(PlayerPrefs.GetString("DailyQuest_NextTime", "0")); }
            set { PlayerPrefs.SetString("DailyQuest_NextTime", value.ToString("R")); }
        }

        /// <summary>
        /// The first letter not yet found, or '-' (no letter) when all are found.
        /// </summary>
        public char CurrentLetter
        {
            get
            {
                var index = CurrentWordStatus.IndexOf('0');
                return index < 0 ? '-' : CurrentWord[index];
            }
        }

        /// <summary>
        /// Time left until the next word.
        /// </summary>
        public string PrintTime
        {
            get { return Helpers.FormatTimeUntil(NextTime); }
        }

        public int GetOpenLettersCount()
        {
            return CurrentWordStatus.Count(c => c == '1');
        }

        /// <summary>
        /// Marks CurrentLetter found; the last one completes the word.
        /// </summary>
        public void OpenLetter()
        {
            if (State != DailyQuestState.Open)
                return;
            var status = CurrentWordStatus.ToCharArray();
            status[Array.IndexOf(status, '0')] = '1';
            CurrentWordStatus = new string(status);
            var count = GetOpenLettersCount();
            if (count == CurrentWord.Length)
                State = DailyQuestState.Reward;
            PlayerPrefs.Save();
            OnOpenedLetter?.Invoke(count);
            if (State == DailyQuestState.Reward)
                OnOpenedWord?.Invoke(CurrentWord);
            OnUpdateTime?.Invoke();
        }

        public void GetReward()
        {
            if (State != DailyQuestState.Reward)
                return;
            ResourceManager.Instance.Stars += REWARD_STARS;
            State = DailyQuestState.Timeout;
            NextTime = Helpers.GetCurrentUnixTimestamp() + WAIT_SECONDS;
            PlayerPrefs.Save();
            OnUpdateTime?.Invoke();
        }

        /// <summary>
        /// A new word now, whatever the state.
        /// </summary>
        public void GenerateNewWord(GenerateType generateType)
        {
            SetNewWord();
            OnUpdateTime?.Invoke();
        }

        public void UpdateTime()
        {
            if (State == DailyQuestState.Timeout && Helpers.GetCurrentUnixTimestamp() >= NextTime)
                SetNewWord();
            OnUpdateTime?.Invoke();
        }

        /// <summary>
        /// Picks a word other than the current one, with no letter found yet.
        /// </summary>
        private void SetNewWord()
        {
            if (words == null)
                words = LoadWords();
            // One of the first Length - 1 words; the current word gives way to the last one.
            var word = words[UnityEngine.Random.Range(0, words.Length - 1)];
            if (word == CurrentWord)
                word = words[words.Length - 1];
            CurrentWord = word;
            CurrentWordStatus = new string('0', word.Length);
            State = DailyQuestState.Open;
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Words.tsv: one uppercase word per line, all different.
        /// </summary>
        private static string[] LoadWords()
        {
            return Helpers.ReadResourceLines("Words.tsv").Select(line => line.Trim()).Where(line => line.Length == WORD_LENGTH).ToArray();
        }
    }
}
