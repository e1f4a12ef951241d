/*
 * Starts each game mode from the menu and checks the board size, the countdown clock, the move
 * limit and the best tile shown on a mode's cell. Menu launches a finished game so that the menu
 * opens first. Timers and move counts are read from ResourceManager.Instance.
 */
using Assets.Scripts.Synonia;
using net.priririx.lines2k;
using Xunit;

namespace Tests
{
    public class ModeTests
    {
        private static Start.Host Menu()
        {
            return Play.Launch(Play.SavedGame("2 4 / 8 2", "m5x5", ("IsFinishedGame", 1)));
        }

        [Theory]
        [InlineData("Mode_m4x4", 4)]
        [InlineData("Mode_m3x3", 3)]
        public void SmallBoardModesPlayOnTheirBoard(string cell, int size)
        {
            var host = Menu();
            host.Run("tap GameModes");
            host.Run("tap " + cell);
            Assert.Equal(GameState.Play, host.Scene.Game.GetGameState());
            Assert.Equal(size * size, host.Scene.Grid.GridItems.Length);
            // GetLength(0) checks the width, so the board must be square rather than merely hold
            // size times size dots.
            Assert.Equal(size, host.Scene.Grid.GridItems.GetLength(0));
        }

        [Fact]
        public void ClockStartsAtTheFirstMergeAndEndsTheGameAtZero()
        {
            var host = Menu();
            host.Run("tap GameModes");
            host.Run("tap Mode_sec60");
            // Before the first merge the clock does not move.
            host.Run("wait 5");
            Assert.Equal(60, ResourceManager.Instance.CountdownModeTimer);
            Assert.Contains("You have 60 seconds", host.Screen());
            Assert.DoesNotContain(" X2 ", host.Screen());

            host.Run(Play.DragPair(host));
            host.Run("wait 10");
            // Ten seconds after the merge the clock reads 48 to 50, which leaves room for the
            // drag's own frames.
            Assert.InRange(ResourceManager.Instance.CountdownModeTimer, 48, 50);
            // The label must show a reading that starts with 0:4.
            Assert.Contains("Time left | 0:4", host.Screen());

            // 55 more seconds run past zero; the clock stops at 0 and the game ends.
            host.Run("wait 55");
            Assert.Equal(0, ResourceManager.Instance.CountdownModeTimer);
            Assert.Equal(GameState.GameOver, host.Scene.Game.GetGameState());
        }

        [Fact]
        public void MovesCountDownAndEndTheGameAtZero()
        {
            var host = Play.Continue(Play.SavedGame("2 4 8 16 32 / 4 8 16 32 64 / 8 16 32 64 128 / 16 32 64 8 8 / 2 2 4 8 16", "moves30",
                ("CountMoves", 2)));
            // The bottom 2s merge to 4, using one of the two moves.
            host.Run("drag 0,0 1,0");
            Assert.Equal(1, ResourceManager.Instance.CountMoves);
            Assert.Equal(4, ResourceManager.Instance.CurrentScore);
            Assert.Contains("Moves: 1", host.Screen());

            // The 8s in columns 3 and 4 of row 1 merge with the last move.
            host.Run("drag 3,1 4,1");
            host.Run("wait 4");
            Assert.Equal(0, ResourceManager.Instance.CountMoves);
            Assert.Equal(GameState.GameOver, host.Scene.Game.GetGameState());
        }

        [Fact]
        public void BestTileOfAModeShowsOnItsCell()
        {
            var host = Play.Launch(Play.SavedGame("2 4 / 8 2", "m5x5", ("IsFinishedGame", 1), ("BestCellNum_m3x3", 256)));
            host.Run("tap GameModes");
            // The saved best of 256 shows on the 3x3 cell.
            Assert.Contains("3x3 board | 256 | 60 seconds", host.Screen());
        }
    }
}
