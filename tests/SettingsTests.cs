/*
 * Covers the settings panel and the developer panel from the main menu. `Menu` launches a saved
 * game with `IsFinishedGame` set and does not continue it; the tests end with the game in the Menu
 * state. Taps are checked against saved prefs, audio and sprite state, the screen text, and
 * `OpenURL` and leaderboard lines captured from `Debug.Output`.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.Synonia.Grid;
using net.priririx.lines2k;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        private static Start.Host Menu()
        {
            // The 2x2 board is only there to be saved; play does not start here.
            return Play.Launch(Play.SavedGame("2 4 / 8 2", "m5x5", ("IsFinishedGame", 1)));
        }

        [Fact]
        public void SoundMusicSignInAndLinksFromTheSettings()
        {
            var host = Menu();
            var log = new StringWriter();
            Debug.Output = log;
            host.Run("tap MenuSettings");
            host.Run("tap Sound");
            host.Run("tap Music");
            Assert.Equal(0, PlayerPrefs.GetInt("Sound"));
            Assert.Equal(0f, host.Scene.Sound.GetComponent<AudioSource>().volume);
            // `Sound` and `Music` are both tapped, and the asserts check the sound pref, the
            // volume and the button's sprite.
            Assert.Equal("SoundOff", GameObject.Find("Sound").GetComponent<UnityEngine.UI.Image>().sprite.name);

            host.Run("tap SignIn");
            Assert.True(GameServicesIntegration.Instance.IsAuthenticated);
            Assert.Contains("| Sign out |", host.Screen());
            // The same button signs in and signs out, and its label follows the sign-in state.
            host.Run("tap SignIn");
            Assert.Contains("| Sign in |", host.Screen());

            host.Run("tap SettingsLeaderboards");
            host.Run("tap Terms");
            host.Run("tap Privacy");
            Assert.Contains("leaderboards open", log.ToString());
            Assert.Contains("OpenURL: https://publisher.example/terms_of_use", log.ToString());
            Assert.Contains("OpenURL: https://publisher.example/privacy_policy", log.ToString());

            host.Run("tap SettingsClose");
            Assert.Equal(Assets.Scripts.Synonia.GameState.Menu, host.Scene.Game.GetGameState());
        }

        [Fact]
        public void DeveloperPanelDoublesDotsSpawnsStarsAndGivesANewWord()
        {
            var host = Play.Continue(Play.SavedGame("2 4 8 16 32 / 4 8 16 32 64 / 8 16 32 64 128 / 16 32 64 128 256 / 2 2 4 8 16"));
            var word = ResourceManager.Instance.DailyQuest.CurrentWord;
            host.Run("tap Pause");
            host.Run("tap PauseHome");
            // `PauseHome` followed by `MessageYes` goes back to the menu, where the developer
            // panel is opened.
            host.Run("tap MessageYes");
            Play.Developer(host, "DevDoubleDots", "DevStars", "DevNewWord");
            Assert.NotEqual(word, ResourceManager.Instance.DailyQuest.CurrentWord);
            // Every dot is doubled: for example, the bottom row "2 2 4 8 16" becomes "4 4 8 16
            // 32", and the board layout is kept.
            Assert.Equal("4 8 16 32 64 / 8 16 32 64 128 / 16 32 64 128 256 / 32 64 128 256 512 / 4 4 8 16 32", Play.Board(host));

            host.Run("tap Play");
            host.Run(Play.DragPair(host));
            // After `DevStars`, the first merge made by `DragPair` leaves at least one dot with a
            // star.
            Assert.Contains(host.Scene.Grid.GridItems.Cast<GridItem>(), item => item.Star);
        }
    }
}
