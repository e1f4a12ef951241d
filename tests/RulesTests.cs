/*
 * Calls the static game-over check directly on saved-value dictionaries that use the same
 * "Desk{x}_{y}" keys as `Play.SavedGame`. A full board with no equal neighbours counts as over,
 * and so does a bare "IsGameOver" flag of "1".
 */
using System.Collections.Generic;
using Assets.Scripts.Synonia.Grid;
using net.priririx.lines2k;
using Xunit;

namespace Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Stores only the numbers, without the star and letter keys, and uses the array's first
        /// index as x.
        /// </summary>
        private static Dictionary<string, string> Saved(int[,] numbers)
        {
            var values = new Dictionary<string, string>();
            for (int x = 0; x < numbers.GetLength(0); x++)
                for (int y = 0; y < numbers.GetLength(1); y++)
                    values["Desk" + x + "_" + y] = numbers[x, y].ToString();
            return values;
        }

        [Fact]
        public void SavedBoardIsOverOnlyWithoutEqualNeighbours()
        {
            Play.Launch();
            var full = new[,] { { 2, 4, 2 }, { 4, 2, 4 }, { 2, 4, 2 } };
            Assert.True(Grid.CheckGameOver(GameMode.m3x3, Saved(full)));

            // The centre becomes 4, equal to all four of its neighbours, so a move exists.
            full[1, 1] = 4;
            Assert.False(Grid.CheckGameOver(GameMode.m3x3, Saved(full)));

            var missing = Saved(new[,] { { 2, 4, 2 }, { 4, 2, 4 }, { 2, 4, 2 } });
            missing.Remove("Desk2_2");
            // A board missing one cell is not judged over, even though no equal pair is present.
            Assert.False(Grid.CheckGameOver(GameMode.m3x3, missing));

            Assert.True(Grid.CheckGameOver(GameMode.m5x5, new Dictionary<string, string> { { "IsGameOver", "1" } }));
        }
    }
}
