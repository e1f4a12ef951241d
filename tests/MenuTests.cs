/*
 * Exercises the menu and popups: starting a classic game, the pause flow with its confirm message,
 * the back key closing the topmost popup, the online-only panels, the idle hint and the more-games
 * banner. Board keeps an equal pair of 2s at the bottom left for the drags. Debug.Output is
 * pointed at a StringWriter wherever a test must see what the game logged.
 */
using System.IO;
using System.Text.RegularExpressions;
using Assets.Scripts.Synonia;
using net.priririx.lines2k;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        private const string Board = "2 4 8 16 32 / 4 8 16 32 64 / 8 16 32 64 128 / 16 32 64 128 256 / 2 2 4 8 16";

        [Fact]
        public void PlayFromTheMenuStartsANewClassicBoard()
        {
            // The saved mode is 3x3, but Play must still start the 5x5 classic mode on a fresh
            // board.
            var host = Play.Launch(Play.SavedGame("2 4 / 8 2", "m3x3", ("IsFinishedGame", 1)));
            host.Run("tap Play");
            Assert.Equal(GameState.Play, host.Scene.Game.GetGameState());
            Assert.Equal(GameMode.m5x5, ResourceManager.Instance.CurrentGameMode);
            Assert.Equal(25, host.Scene.Grid.GridItems.Length);
            foreach (var item in host.Scene.Grid.GridItems)
                Assert.Contains(item.Number, new[] { 2, 4, 8 });
        }

        [Fact]
        public void PauseHomeAsksToConfirmAndBackResumes()
        {
            var host = Play.Continue(Play.SavedGame(Board));
            host.Run("tap Pause");
            Assert.Contains("[Pause]", host.Screen());
            // Back from the pause popup resumes play.
            host.Run("back");
            Assert.Equal(GameState.Play, host.Scene.Game.GetGameState());

            host.Run("tap Pause");
            host.Run("tap PauseHome");
            // Declining the confirm message stays in pause.
            host.Run("tap MessageNo");
            Assert.Equal(GameState.Pause, host.Scene.Game.GetGameState());
            host.Run("tap PauseHome");
            host.Run("tap MessageYes");
            Assert.Equal(GameState.Menu, host.Scene.Game.GetGameState());
            // Confirming marks the game as finished, and a finished game opens the menu at the
            // next launch.
            Assert.True(ResourceManager.Instance.IsFinishedGame);
        }

        [Fact]
        public void BackClosesTheTopmostPopupFirst()
        {
            var host = Play.Continue(Play.SavedGame(Board));
            host.Run("tap Pause");
            host.Run("tap PauseHome");
            // Back closes the confirm message but leaves pause open underneath.
            host.Run("back");
            Assert.DoesNotContain("[Message]", host.Screen());
            Assert.Equal(GameState.Pause, host.Scene.Game.GetGameState());
            host.Run("tap PauseSettings");
            // Back from settings opened over pause returns to pause, not to play.
            host.Run("back");
            Assert.Equal(GameState.Pause, host.Scene.Game.GetGameState());
        }

        [Fact]
        public void LeaderboardsAndAchievementsOpenFromTheMenuOrSayOffline()
        {
            var host = Play.Launch(Play.SavedGame("2 4 / 8 2", "m5x5", ("IsFinishedGame", 1)));
            var log = new StringWriter();
            Debug.Output = log;
            host.Run("tap Leaderboards");
            host.Run("tap Achievements");
            Assert.Contains("leaderboards open", log.ToString());
            Assert.Contains("achievements open", log.ToString());

            // Offline is a static switch, so it is reset in finally to keep later tests online.
            Application.Offline = true;
            try
            {
                host.Run("tap Leaderboards");
                Assert.Contains("[Message] No internet connection", host.Screen());
            }
            finally
            {
                Application.Offline = false;
            }
        }

        [Fact]
        public void IdlePlayerSeesAPairOfEqualDotsPulse()
        {
            var host = Play.Continue(Play.SavedGame(Board));
            host.Run("drag 0,0 1,0");
            // Eight idle seconds after the merge show no pulsing dot; the screen marks a pulsing
            // dot with '!' after its number.
            host.Run("wait 8");
            Assert.DoesNotMatch("[0-9]!", host.Screen());
            host.Run("wait 2");
            // By ten seconds exactly two dots pulse, which is one equal pair.
            Assert.Equal(2, Regex.Matches(host.Screen(), "[0-9]!").Count);
        }

        [Fact]
        public void MoreGamesBannerOpensItsLinkAndCloses()
        {
            var host = Play.Launch(Play.SavedGame("2 4 / 8 2", "m5x5", ("IsFinishedGame", 1)));
            // The banner appears on the menu within five seconds.
            host.Run("wait 5");
            Assert.Contains("[MoreGameBanner]", host.Screen());
            var log = new StringWriter();
            Debug.Output = log;
            host.Run("tap MoreGameOpen");
            Assert.Contains("OpenURL: https://play.google.com/store/apps/developer", log.ToString());
            // Opening the link also closes the banner.
            Assert.DoesNotContain("[MoreGameBanner]", host.Screen());
        }
    }
}
