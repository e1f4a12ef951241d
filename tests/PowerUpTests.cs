/*
 * Tests the undo, revive, X2, hammer and shuffle power-ups on small saved boards, mostly a 3x3
 * board that is dead after its one merge. `NoMoreMoves` reaches the no-more-moves popup by making
 * that merge and declining the revive. The tests then tap a power-up and read the grid's cells,
 * the star balance, and the undo and power-up counters on `ResourceManager.Instance`. The last
 * test instead steps engine frames directly, so that it can watch a hint event and a button's
 * scale.
 */
using System.Linq;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using net.priririx.lines2k;
using Xunit;

namespace Tests
{
    public class PowerUpTests
    {
        /// <summary>
        /// Rows read from the top, so y=0 is "4 4 32" and the 4s at (0,0) and (1,0) are the only
        /// equal neighbours on the board.
        /// </summary>
        private const string DeadAfterMerge = "32 16 256 / 16 64 128 / 4 4 32";

        /// <summary>
        /// A 3x3 game whose only pair, once merged, leaves no move; the no-more-moves popup is open.
        /// </summary>
        private static Start.Host NoMoreMoves(int stars = 100)
        {
            // The default of 100 stars lets the paid power-ups be bought; `ReviveClose` turns down
            // the revive offer that follows the dead merge.
            var host = Play.Continue(Play.SavedGame(DeadAfterMerge, "m3x3", ("Stars", stars)));
            host.Run("drag 0,0 1,0");
            host.Run("wait 3");
            host.Run("tap ReviveClose");
            Assert.Equal(GameState.NoMoreMoves, host.Scene.Game.GetGameState());
            return host;
        }

        [Fact]
        public void ReviveShufflesTheSmallDotsAndPlayGoesOn()
        {
            var host = Play.Continue(Play.SavedGame(DeadAfterMerge, "m3x3"));
            host.Run("drag 0,0 1,0");
            host.Run("wait 3");
            host.Run("tap ReviveVideo");
            host.Run("wait 1");
            Assert.Equal(GameState.Play, host.Scene.Game.GetGameState());
            Assert.True(ResourceManager.Instance.IsAlreadyRevive);
            var items = host.Scene.Grid.GridItems;
            // Dots below 32 are laid out in ascending order up each column; the others keep their cells.
            Assert.Equal(256, items[2, 2].Number);
            Assert.Equal(64, items[1, 1].Number);
            Assert.True(items[0, 0].Number <= items[0, 1].Number);
        }

        [Fact]
        public void UndoIsNotOfferedWithoutAnEarlierBoard()
        {
            // The revive's shuffle clears the undo history and saves the shuffled board alone; a tap then finds no move.
            var host = Play.Continue(Play.SavedGame(DeadAfterMerge, "m3x3"));
            host.Run("drag 0,0 1,0");
            host.Run("wait 3");
            host.Run("tap ReviveVideo");
            host.Run("drag 0,0");
            host.Run("wait 3");
            Assert.Equal(GameState.NoMoreMoves, host.Scene.Game.GetGameState());
            Assert.Equal(1, host.Scene.Grid.CountGridStates);
            Assert.DoesNotContain(" Undo ", host.Screen());
        }

        [Fact]
        public void UndoPutsTheBoardBackAMove()
        {
            var host = NoMoreMoves();
            host.Run("tap Undo");
            Assert.Equal(DeadAfterMerge, Play.Board(host));
            Assert.Equal(GameState.Play, host.Scene.Game.GetGameState());
            // A single undo leaves the count at 2, one below the 3 that the refill test below
            // restores, and `TotalCountUsed` counts it once.
            Assert.Equal(2, ResourceManager.Instance.Undo.Count);
            Assert.Equal(1, ResourceManager.Instance.Undo.TotalCountUsed);
        }

        [Fact]
        public void WithNoUndoLeftTheRefillCountdownShows()
        {
            var host = NoMoreMoves();
            // Each round spends an undo and then replays the same dead merge, so three rounds
            // bring the undo count to 0.
            for (int i = 0; i < 3; i++)
            {
                host.Run("tap Undo");
                host.Run("drag 0,0 1,0");
                host.Run("wait 3");
                host.Run("tap ReviveClose");
            }
            Assert.Equal(0, ResourceManager.Instance.Undo.Count);
            Assert.DoesNotContain(" Undo ", host.Screen());
            Assert.Contains("| " + ResourceManager.Instance.Undo.PrintTime, host.Screen());
            // The pattern accepts 10:00 or 9:50 to 9:59, which allows a few seconds of game time
            // since the countdown began.
            Assert.Matches("^(10:00|9:5[0-9])$", ResourceManager.Instance.Undo.PrintTime);
        }

        [Fact]
        public void SpentUndoComesBackOnTheClockAndANewGameRefillsIt()
        {
            var host = NoMoreMoves();
            host.Run("tap Undo");
            Assert.Equal(2, ResourceManager.Instance.Undo.Count);
            // Setting the refill time one second in the past makes it due, so within the next
            // second of play the count goes from 2 back to 3.
            UnityEngine.PlayerPrefs.SetString("Undo_RefillTime", (Helpers.GetCurrentUnixTimestamp() - 1).ToString());
            host.Run("wait 1");
            Assert.Equal(3, ResourceManager.Instance.Undo.Count);

            host.Run("drag 0,0 1,0");
            host.Run("wait 3");
            host.Run("tap Undo");
            host.Run("tap Pause");
            // `PauseHome` followed by `MessageYes` leaves for the menu, and the `Play` tap starts
            // a new game, which puts the spent undo back to 3.
            host.Run("tap PauseHome");
            host.Run("tap MessageYes");
            host.Run("tap Play");
            Assert.Equal(3, ResourceManager.Instance.Undo.Count);
        }

        [Fact]
        public void X2FromTheNoMoreMovesPopupDoublesTheTappedDotForStars()
        {
            var host = NoMoreMoves();
            host.Run("tap NoMovesX2");
            Assert.Equal(GameState.Play, host.Scene.Game.GetGameState());
            host.Run("drag 0,0");
            Assert.Equal(32, host.Scene.Grid.GridItems[0, 0].Number);
            // Stars fall from 100 to 90, so this X2 cost 10; afterwards the X2 and Hammer prices
            // both read 15.
            Assert.Equal(90, ResourceManager.Instance.Stars);
            Assert.False(ResourceManager.Instance.X2PowerUp.IsUse);
            Assert.Equal(15, ResourceManager.Instance.X2PowerUp.Cost);
            Assert.Equal(15, ResourceManager.Instance.HammerPowerUp.Cost);
        }

        [Fact]
        public void HammerFromTheHudRemovesTheTappedDotAndTheColumnFalls()
        {
            var host = Play.Continue(Play.SavedGame(DeadAfterMerge, "m3x3", ("Stars", 100)));
            host.Run("tap Hammer");
            host.Run("drag 1,1");
            var items = host.Scene.Grid.GridItems;
            // Removing the 64 at (1,1) lets the 16 from (1,2) fall into its cell, and a new 2, 4
            // or 8 fills the top of the column.
            Assert.Equal(16, items[1, 1].Number);
            Assert.Contains(items[1, 2].Number, new[] { 2, 4, 8 });
            Assert.Equal(90, ResourceManager.Instance.Stars);
            Assert.False(ResourceManager.Instance.HammerPowerUp.IsUse);

            // With the hammer spent, a plain tap on (2,0) leaves its 32 in place.
            host.Run("drag 2,0");
            Assert.Equal(32, items[2, 0].Number);
        }

        [Fact]
        public void ShuffleFromTheNoMoreMovesPopupReordersTheSmallDots()
        {
            var host = NoMoreMoves();
            host.Run("tap NoMovesShuffle");
            host.Run("wait 1");
            Assert.Equal(GameState.Play, host.Scene.Game.GetGameState());
            Assert.Equal(90, ResourceManager.Instance.Stars);
            Assert.Equal(15, ResourceManager.Instance.ShufflePowerUp.Cost);
            Assert.Equal(1, ResourceManager.Instance.ShufflePowerUp.CountUse);
            // `Cast` walks a two-dimensional array with the last index fastest, so this list runs
            // up column 0, then up columns 1 and 2, and the next assert wants the dots below 32
            // ascending in that order.
            var small = host.Scene.Grid.GridItems.Cast<GridItem>().Select(item => item.Number).Where(number => number < 32).ToList();
            Assert.Equal(small.OrderBy(number => number), small);
            Assert.Equal(32, host.Scene.Grid.GridItems[0, 1].Number);
        }

        [Fact]
        public void WithoutStarsToPayNothingIsTaken()
        {
            var host = NoMoreMoves(5);
            host.Run("tap NoMovesX2");
            host.Run("tap NoMovesShuffle");
            Assert.Equal(GameState.NoMoreMoves, host.Scene.Game.GetGameState());
            Assert.False(ResourceManager.Instance.X2PowerUp.IsUse);
            // With only 5 stars, neither tap charges anything or starts a power-up, and the popup
            // stays open.
            Assert.Equal(5, ResourceManager.Instance.Stars);
        }

        [Fact]
        public void FewMovesLeftMakeTheGridHintAtAPowerUp()
        {
            var host = Play.Continue(Play.SavedGame("2 4 8 16 32 / 4 8 16 32 64 / 8 16 32 64 128 / 16 32 64 128 256 / 2 2 4 8 16", "m5x5", ("Stars", 100)));
            var hints = new System.Collections.Generic.List<int>();
            host.Scene.Grid.OnNeedAnimPowerUpHint += hints.Add;
            // Frames run until the first hint or until 30 seconds of game time have passed; if no
            // hint came, `hints[0]` throws and the test fails.
            while (hints.Count == 0 && UnityEngine.Time.time < 30)
                UnityEngine.EngineHost.Frame();
            Assert.InRange(hints[0], 0, 2);
            UnityEngine.EngineHost.RunFor(0.15f);
            // The hint index 0, 1 or 2 picks the X2, Hammer or Shuffle button, and a scale above
            // 1.01 after 0.15 s shows that the button is being enlarged.
            var button = UnityEngine.GameObject.Find(new[] { "X2", "Hammer", "Shuffle" }[hints[0]]);
            Assert.True(button.transform.localScale.x > 1.01f);
        }
    }
}
