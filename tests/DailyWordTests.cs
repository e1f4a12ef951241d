/*
 * Drives the word-of-the-day quest: letters spawning on new dots, merged letters filling in the
 * word's status, the reward, and the countdown to the next word. Each test saves the quest values
 * beside the board. The status string holds one 0 or 1 per letter of the word, and '-' on a dot
 * means the dot carries no letter. The quest lives on ResourceManager.Instance.DailyQuest, whose
 * State the tests read as it moves from Open to Reward to Timeout and back to Open.
 */
using System.Linq;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using net.priririx.lines2k;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DailyWordTests
    {
        /// <summary>
        /// Four full rows; Game supplies the bottom row so it can put the lettered dot first.
        /// </summary>
        private const string Board = "2 4 8 16 32 / 4 8 16 32 64 / 8 16 32 64 128 / 16 32 64 128 256 / ";

        /// <summary>
        /// A game on the word HEART with the given letters found, and the letter on the first dot.
        /// </summary>
        private static Start.Host Game(string found, char letter, int state = 0, params (string, object)[] extra)
        {
            var values = new (string, object)[] { ("DailyQuest_Word", "HEART"), ("DailyQuest_WordStatus", found), ("DailyQuest_State", state) };
            // The first bottom dot is written as 2 followed by the letter, next to a plain 2, so
            // drag 0,0 1,0 merges it. Extra values are appended after the quest defaults.
            return Play.Continue(Play.SavedGame(Board + "2" + letter + " 2 4 8 16", "m5x5", values.Concat(extra).ToArray()));
        }

        [Fact]
        public void LettersAppearOnNewDotsOfAClassicGameButNotInTimedModes()
        {
            var host = Play.Launch(Play.SavedGame("2 4 / 8 2", "m5x5", ("IsFinishedGame", 1)));
            // After this developer option, one pair merge is expected to place exactly one letter,
            // and it must be the quest's current letter.
            Play.Developer(host, "DevLetters");
            host.Run("tap Play");
            host.Run(Play.DragPair(host));
            var letters = host.Scene.Grid.GridItems.Cast<GridItem>().Where(item => item.Letter != '-').ToList();
            Assert.Single(letters);
            Assert.Equal(ResourceManager.Instance.DailyQuest.CurrentLetter, letters[0].Letter);

            // Leaves the classic game through the confirmed home path and starts the 60-second
            // mode, where no new dot may carry a letter.
            host.Run("tap Pause");
            host.Run("tap PauseHome");
            host.Run("tap MessageYes");
            host.Run("tap GameModes");
            host.Run("tap Mode_sec60");
            host.Run(Play.DragPair(host));
            Assert.DoesNotContain(host.Scene.Grid.GridItems.Cast<GridItem>(), item => item.Letter != '-');
        }

        [Fact]
        public void MergingALetterCountsItAndOpensTheWordWithItLit()
        {
            // H is the first letter of HEART, so merging it sets the first status digit, giving
            // 10000.
            var host = Game("00000", 'H');
            host.Run("drag 0,0 1,0");
            Assert.Equal(GameState.DailyQuest, host.Scene.Game.GetGameState());
            Assert.Contains("HUD: ", host.Screen());
            Assert.Contains("| 1 / 5 |", host.Screen());
            Assert.Contains("[DailyQuest] WORD OF THE DAY | H | E | A | R | T", host.Screen());
            Assert.Equal("10000", ResourceManager.Instance.DailyQuest.CurrentWordStatus);
            // Waits for the word popup's letters to show before reading the first one's background
            // colour.
            host.Run("wait 1");
            var lit = Object.FindObjectsOfType<net.priririx.lines2k.UI.UILetter>()[0].transform.Find("Background").GetComponent<UnityEngine.UI.Image>();
            // The Color32 channels are converted to Color before comparing, so the check matches
            // the lit colour exactly.
            Assert.Equal((Color)new Color32(230, 79, 98, 255), lit.color);
        }

        [Fact]
        public void TheFifthLetterGivesTheRewardThenACountdownUntilTheNextWord()
        {
            // Four letters are already found and T is on the dot, so the merge completes the word;
            // the player starts with 3 stars.
            var host = Game("11110", 'T', 0, ("Stars", 3));
            var words = 0;
            // Counts how often the quest reports an opened word.
            ResourceManager.Instance.DailyQuest.OnOpenedWord += word => words++;
            host.Run("drag 0,0 1,0");
            Assert.Equal(DailyQuestState.Reward, ResourceManager.Instance.DailyQuest.State);
            Assert.Equal(1, words);
            Assert.Contains("DailyGet", host.Screen());

            host.Run("tap DailyGet");
            // The reward adds 50 stars to the saved 3.
            Assert.Equal(53, ResourceManager.Instance.Stars);
            Assert.Equal(DailyQuestState.Timeout, ResourceManager.Instance.DailyQuest.State);
            // The countdown is read right after the tap, and the pattern also accepts up to ten
            // seconds already elapsed.
            Assert.Matches("New word: (24:00:00|23:59:5[0-9])", host.Screen());
            Assert.Contains("DailyUnlockNow", host.Screen());

            // Unlocking now skips the wait, picks a new word and clears its status.
            host.Run("tap DailyUnlockNow");
            Assert.Equal(DailyQuestState.Open, ResourceManager.Instance.DailyQuest.State);
            Assert.NotEqual("HEART", ResourceManager.Instance.DailyQuest.CurrentWord);
            Assert.Equal("00000", ResourceManager.Instance.DailyQuest.CurrentWordStatus);
        }

        [Fact]
        public void NoLetterIsPlacedWhileAWordWaitsForItsReward()
        {
            // The word is already complete and waiting for its reward, and the first dot has no
            // letter.
            var host = Game("11111", '-', (int)DailyQuestState.Reward);
            // Raising the letter rate keeps the check from passing only because the spawn rate was
            // low.
            host.Scene.Grid.SpawnRateLetters = 1;
            host.Run("drag 0,0 1,0");
            Assert.DoesNotContain(host.Scene.Grid.GridItems.Cast<GridItem>(), item => item.Letter != '-');
        }

        [Fact]
        public void TheWaitEndsOnTheClockAndTheWordSurvivesARestart()
        {
            // The next word is due an hour ahead, and this prefs value is used again after the
            // restart.
            var prefs = Play.SavedGame(Board + "2 2 4 8 16", "m5x5", ("DailyQuest_Word", "HEART"), ("DailyQuest_WordStatus", "11111"),
                ("DailyQuest_State", (int)DailyQuestState.Timeout), ("DailyQuest_NextTime", (Helpers.GetCurrentUnixTimestamp() + 3600).ToString()));
            var host = Play.Continue(prefs);
            host.Run("wait 2");
            Assert.Equal(DailyQuestState.Timeout, ResourceManager.Instance.DailyQuest.State);
            // An hour is left, shown as 1:00:00 or a few seconds less.
            Assert.Matches(@"\| (1:00:00|59:5[0-9]) \|", host.Screen());

            // Moving the due time into the past and then waiting lets the quest notice the clock
            // and open a new word.
            PlayerPrefs.SetString("DailyQuest_NextTime", (Helpers.GetCurrentUnixTimestamp() - 1).ToString());
            host.Run("wait 2");
            Assert.Equal(DailyQuestState.Open, ResourceManager.Instance.DailyQuest.State);
            var word = ResourceManager.Instance.DailyQuest.CurrentWord;
            host.Quit();

            // The test expects the word picked after the wait, not the HEART the saved values
            // started with. So the restart must read the quest back from what the game stored.
            Play.Continue(prefs);
            Assert.Equal(word, ResourceManager.Instance.DailyQuest.CurrentWord);
        }
    }
}
