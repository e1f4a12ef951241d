/*
 * Follows the app from launch: the tutorial on a first run, the logo and welcome-back popup when a
 * game was saved, and the menu after a finished game. It also checks that quitting and continuing
 * restores the same board. Launch starts from the saved prefs as a fresh start would, while
 * Continue resumes the saved board.
 */
using Assets.Scripts.Synonia;
using net.priririx.lines2k;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LaunchTests
    {
        [Fact]
        public void FirstLaunchPlaysTheTutorialThenAClassicGame()
        {
            var host = Play.Launch();
            Assert.Equal(GameState.Tutorial, host.Scene.Game.GetGameState());
            host.Run("wait 1");
            Assert.Contains("Link the two 2s", host.Screen());

            Play.FinishTutorial(host);

            Assert.Equal(GameState.Play, host.Scene.Game.GetGameState());
            // The active grid after the tutorial must be the scene's main grid.
            Assert.Same(host.Scene.Grid, host.ActiveGrid());
            foreach (var item in host.Scene.Grid.GridItems)
                Assert.Contains(item.Number, new[] { 2, 4, 8 });
            Assert.Equal(25, host.Scene.Grid.GridItems.Length);
            // No engine errors may be logged during the whole run.
            Assert.Empty(Debug.Errors);
        }

        [Fact]
        public void LaterLaunchShowsTheLogoRestoresTheBoardAndWelcomesBack()
        {
            var prefs = Play.SavedGame("2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 2 / 2 4 8 16 2");
            var host = Play.Launch(prefs);
            Assert.Contains("[LogoPanel]", host.Screen());

            // Seven seconds cover the logo and bring up the welcome-back popup.
            host.Run("wait 7");
            // While the popup covers the board, the drag is refused with this message, and the
            // board string stays the same.
            Assert.Equal("The board is covered.", host.Run("drag 4,0 4,1"));
            Assert.Equal("2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 2 / 2 4 8 16 2", Play.Board(host));
            Assert.Contains("[WelcomeBack]", host.Screen());

            host.Run("tap WelcomeContinue");
            Assert.DoesNotContain("[WelcomeBack]", host.Screen());
            // Column 4 holds 2 at y 0 and 2 at y 1, so the drag now merges them into 4.
            host.Run("drag 4,0 4,1");
            Assert.Equal(4, host.Scene.Grid.GridItems[4, 0].Number);
            Assert.Equal(GameState.Play, host.Scene.Game.GetGameState());
        }

        [Fact]
        public void NewGameFromWelcomeBackAsksThenOpensTheMenu()
        {
            var host = Play.Launch(Play.SavedGame("2 2 4 8 16 / 4 8 16 32 64 / 8 16 32 64 128 / 16 32 64 128 256 / 32 64 128 256 512"));
            host.Run("wait 7");
            host.Run("tap WelcomeNewGame");
            Assert.Contains("Do you want to leave this game?", host.Screen());
            host.Run("tap MessageYes");
            Assert.Equal(GameState.Menu, host.Scene.Game.GetGameState());
            Assert.Contains("[Menu]", host.Screen());
        }

        [Fact]
        public void FinishedGameOpensTheMenuAtLaunch()
        {
            var host = Play.Launch(Play.SavedGame("2 4 / 8 2", "m5x5", ("IsFinishedGame", 1)));
            Assert.Equal(GameState.Menu, host.Scene.Game.GetGameState());
            Assert.Contains("[Menu]", host.Screen());
            // A finished game goes straight to the menu without the logo.
            Assert.DoesNotContain("[LogoPanel]", host.Screen());
        }

        [Fact]
        public void QuittingAndStartingAgainRestoresTheSameBoard()
        {
            // Fresh prefs, so this is a first launch with the tutorial.
            var prefs = Play.NewPrefs();
            var host = Play.Launch(prefs);
            Play.FinishTutorial(host);
            var board = Play.Board(host);
            host.Quit();

            // Continue with the same prefs must rebuild the board that the tutorial left.
            host = Play.Continue(prefs);
            Assert.Equal(board, Play.Board(host));
        }
    }
}
