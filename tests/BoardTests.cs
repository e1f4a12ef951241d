/*
 * Plays saved boards through the host's command runner and checks the merge rules, scoring, the
 * next-value preview, stars and the end-of-game flow. Rows in a board string are separated by " /
 * " and run from top to bottom. A coordinate x,y names column x counted from the left and row y
 * counted up from the bottom row. For example, in Board the first bottom dot 0,0 is the first 2 of
 * the last group. Shared singletons such as ResourceManager.Instance carry score and stars from
 * one step of a test to the next.
 */
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using net.priririx.lines2k;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class BoardTests
    {
        /// <summary>
        /// The bottom row is the last group, 2 2 2 2 8, which holds the equal run the drags use.
        /// The lone 2 in the fourth group sits diagonally above the second bottom dot, for the
        /// refused diagonal case.
        /// </summary>
        private const string Board = "2 4 8 16 32 / 4 8 16 32 64 / 8 16 32 64 128 / 16 2 64 128 256 / 2 2 2 2 8";

        [Fact]
        public void ChainMergesIntoTheLargestPowerOfTwoNotAboveItsSumAndScores()
        {
            // Continue resumes the saved board straight into play, so drags can run at once. The
            // launch tests show that Launch passes through the logo and the welcome popup first.
            var host = Play.Continue(Play.SavedGame(Board));
            // Three 2s sum to 6, and the largest power of two not above 6 is 4, which lands on the
            // last dot at 2,0.
            host.Run("drag 0,0 1,0 2,0");

            var grid = host.Scene.Grid;
            Assert.Equal(4, grid.GridItems[2, 0].Number);
            // Columns 0 and 1 fell by one and got a new dot on top.
            Assert.Equal(16, grid.GridItems[0, 0].Number);
            Assert.Equal(2, grid.GridItems[1, 0].Number);
            // A refilled dot is only asserted to be 2, 4 or 8.
            Assert.Contains(grid.GridItems[0, 4].Number, new[] { 2, 4, 8 });
            // Best follows the current score up to 4, and the HUD text shows both values.
            Assert.Equal(4, ResourceManager.Instance.CurrentScore);
            Assert.Equal(4, ResourceManager.Instance.BestScore);
            Assert.Contains("Score | 4 | Best | 4", host.Screen());
        }

        [Fact]
        public void JumpAlongARowTakesTheEqualDotsBetween()
        {
            var host = Play.Continue(Play.SavedGame(Board));
            // Dragging from the first to the fourth bottom dot takes in the two equal 2s between
            // them, four dots in all, which gives 8 at 3,0.
            host.Run("drag 0,0 3,0");
            Assert.Equal(8, host.Scene.Grid.GridItems[3, 0].Number);
            // The test expects a score of 16 for this four-dot chain, against 4 for a two-dot
            // chain.
            Assert.Equal(16, ResourceManager.Instance.CurrentScore);

            // Column 0 reads 8, 2, 2, 2, 2 from top to bottom, so dragging from 0,3 down to 0,0
            // takes four 2s and leaves 8 at the bottom.
            host = Play.Continue(Play.SavedGame("8 4 8 16 32 / 2 8 16 32 64 / 2 16 32 64 128 / 2 32 64 128 256 / 2 4 8 16 32"));
            host.Run("drag 0,3 0,0");
            Assert.Equal(8, host.Scene.Grid.GridItems[0, 0].Number);
        }

        [Fact]
        public void ReleaseInAFrameWithoutAPhysicsStepStillMerges()
        {
            var host = Play.Continue(Play.SavedGame(Board));
            // A physics step longer than the whole drag: no step runs in the frame of the release.
            Time.fixedDeltaTime = 5f;
            host.Run("drag 0,0 1,0");
            Assert.Equal(4, host.Scene.Grid.GridItems[1, 0].Number);
            Assert.Equal(4, ResourceManager.Instance.CurrentScore);
        }

        [Fact]
        public void ChainOverUnequalOrApartDotsIsRefused()
        {
            var host = Play.Continue(Play.SavedGame(Board));
            // The bottom dots here are 2 and 8, which are unequal.
            host.Run("drag 3,0 4,0");
            // Column 0 has 16 at y 1 above the 2 at y 0, which are also unequal.
            host.Run("drag 0,1 0,0");
            // Both dots are 2, but 1,1 only touches 0,0 diagonally.
            host.Run("drag 0,0 1,1");
            // Play.Board gives back the same string form the board was saved in, so an unchanged
            // string shows that no drag altered any dot.
            Assert.Equal(Board, Play.Board(host));
            Assert.Equal(0, ResourceManager.Instance.CurrentScore);
        }

        [Fact]
        public void NextValuePreviewFollowsTheChain()
        {
            var host = Play.Continue(Play.SavedGame(Board));
            var grid = host.Scene.Grid;
            var preview = GameObject.Find("CurrentItemText").GetComponent<Text>();
            // Calls the mouse-down and mouse-enter handlers directly while the button is held,
            // instead of running a drag command, so the preview can be read mid-chain before any
            // release.
            Input.SetMouseButton(0, true);
            EngineHost.Frame();
            grid.GridItems[0, 0].GridItemMouseDown();
            grid.GridItems[1, 0].GridItemMouseEnter();
            EngineHost.Frame();
            // Two 2s sum to 4.
            Assert.Equal("4", preview.text);
            grid.GridItems[2, 0].GridItemMouseEnter();
            grid.GridItems[3, 0].GridItemMouseEnter();
            EngineHost.Frame();
            // Four 2s sum to 8.
            Assert.Equal("8", preview.text);
            Assert.Equal("4 / 8", GameObject.Find("LineText").GetComponent<Text>().text);
        }

        [Fact]
        public void MergingAStarDotAddsAStar()
        {
            // The star mark is on the bottom-left 2, which the drag merges with its neighbour.
            var host = Play.Continue(Play.SavedGame("2 4 8 16 32 / 4 8 16 32 64 / 8 16 32 64 128 / 16 32 64 128 256 / 2* 2 4 8 16"));
            host.Run("drag 0,0 1,0");
            Assert.Equal(1, ResourceManager.Instance.Stars);
        }

        [Fact]
        public void DeadBoardOffersReviveThenNoMoreMovesThenGameOver()
        {
            // On this 3x3 board the drag merges the bottom 4 and 4, and the test then expects the
            // Revive popup within three seconds.
            var host = Play.Continue(Play.SavedGame("32 16 256 / 16 64 128 / 4 4 32", "m3x3"));
            host.Run("drag 0,0 1,0");
            host.Run("wait 3");
            Assert.Equal(GameState.Revive, host.Scene.Game.GetGameState());

            // Closing Revive leads to NoMoreMoves, and the new-game button there leads to GameOver
            // rather than straight back to play.
            host.Run("tap ReviveClose");
            Assert.Equal(GameState.NoMoreMoves, host.Scene.Game.GetGameState());
            host.Run("tap NoMovesNewGame");
            var screen = host.Screen();
            Assert.Equal(GameState.GameOver, host.Scene.Game.GetGameState());
            Assert.Contains("[GameOver]", screen);
            Assert.Contains("GameOverRestart", screen);
            Assert.Contains("GameOverHome", screen);
            Assert.Contains("GameOverVideo", screen);
            // A screenshot has been taken by the time GameOver shows.
            Assert.NotNull(GameManager.CurrTextureScreenshot);
            host.Run("tap GameOverVideo");
            // The test expects 25 stars once the video button is tapped.
            Assert.Equal(25, ResourceManager.Instance.Stars);

            host.Run("tap GameOverRestart");
            Assert.Equal(GameState.Play, host.Scene.Game.GetGameState());
            // Restart returns to play with the score reset to 0.
            Assert.Equal(0, ResourceManager.Instance.CurrentScore);
        }

        [Fact]
        public void LeftGameOverStopsTheHomeWiggleAndTheNextOneDropsTheOldScreenshot()
        {
            // Moves mode with one move left, so the first merge ends the game.
            var host = Play.Continue(Play.SavedGame("2 4 8 16 32 / 4 8 16 32 64 / 8 16 32 64 128 / 16 32 64 128 256 / 2 2 8 16 32", "moves30", ("CountMoves", 1)));
            host.Run("drag 0,0 1,0");
            host.Run("wait 5");
            var home = GameObject.Find("GameOverHome").transform;
            var first = GameManager.CurrTextureScreenshot;
            host.Run("tap GameOverRestart");
            var angles = new System.Collections.Generic.List<float>();
            // Samples the home button's z rotation every frame for two seconds after leaving
            // GameOver. Any nonzero angle would mean its wiggle kept running.
            EngineHost.RunFor(2f, () => angles.Add(home.localEulerAngles.z));
            Assert.All(angles, angle => Assert.Equal(0f, angle));

            // Refills a single move so that the next pair drag ends a second game.
            ResourceManager.Instance.CountMoves = 1;
            host.Run(Play.DragPair(host));
            host.Run("wait 5");
            Assert.Equal(GameState.GameOver, host.Scene.Game.GetGameState());
            // Uses == rather than Assert.Null, so a texture the engine has destroyed counts as
            // null even though the reference remains.
            Assert.True(first == null);
            Assert.NotNull(GameManager.CurrTextureScreenshot);
        }
    }
}
