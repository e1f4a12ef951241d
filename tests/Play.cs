using System.Collections.Generic;
using System.IO;
using System.Linq;
using Start;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game as the program does, on a fresh saved game unless one is given.
    /// </summary>
    public static class Play
    {
        public static string NewPrefs()
        {
            return Path.Combine(Path.GetTempPath(), "lines2k-test-" + System.Guid.NewGuid() + ".prefs");
        }

        public static Host Launch(string prefs = null)
        {
            Debug.Output = TextWriter.Null;
            Debug.Errors.Clear();
            Random.InitState(7);
            return Host.Launch(prefs ?? NewPrefs());
        }

        /// <summary>
        /// A saved game past the tutorial whose board is given row by row from the top, e.g.
        /// "2 4* / 8A 16" (a star on 4, the letter A on 8), with other saved values if given.
        /// </summary>
        public static string SavedGame(string rows, string mode = "m5x5", params (string key, object value)[] extra)
        {
            var lines = rows.Split('/').Select(row => row.Trim().Split(' ')).ToArray();
            var board = new List<string>();
            for (int y = 0; y < lines.Length; y++)
                for (int x = 0; x < lines[y].Length; x++)
                {
                    // A cell is a number, then * for a star, then a letter if it holds one.
                    var cell = lines[lines.Length - 1 - y][x];
                    var number = new string(cell.TakeWhile(char.IsDigit).ToArray());
                    var letter = char.IsLetter(cell[cell.Length - 1]) ? cell[cell.Length - 1] : '-';
                    board.Add("Desk" + x + "_" + y + "|" + number + ";DeskStar" + x + "_" + y + "|" + (cell.Contains('*') ? "1" : "0") + ";DeskLetter" + x + "_" + y + "|" + letter + ";");
                }
            board.Add("IsGameOver|0;");
            var prefs = NewPrefs();
            Debug.Output = TextWriter.Null;
            EngineHost.Reset();
            PlayerPrefs.FilePath = prefs;
            PlayerPrefs.SetInt("StartCount", 1);
            PlayerPrefs.SetInt("CurrentGameMode", (int)System.Enum.Parse<net.priririx.lines2k.GameMode>(mode));
            PlayerPrefs.SetString("GridValues_0", string.Concat(board));
            // The gift waits and the first mission was seen, so that neither opens at welcome back.
            PlayerPrefs.SetInt("SHOW_MISSION_POPUP_AFTER_UPDATE", 0);
            PlayerPrefs.SetString("Gift_NextTime", (net.priririx.lines2k.Helpers.GetCurrentUnixTimestamp() + 3600).ToString());
            foreach (var (key, value) in extra)
            {
                if (value is int number)
                    PlayerPrefs.SetInt(key, number);
                else
                    PlayerPrefs.SetString(key, value.ToString());
            }
            PlayerPrefs.Save();
            return prefs;
        }

        /// <summary>
        /// Launches a saved game and continues it from the welcome-back popup.
        /// </summary>
        public static Host Continue(string prefs)
        {
            var host = Launch(prefs);
            host.Run("wait 7");
            host.Run("tap WelcomeContinue");
            return host;
        }

        /// <summary>
        /// The three steps of the first launch's tutorial, drawn as it shows them.
        /// </summary>
        public static void FinishTutorial(Host host)
        {
            foreach (var command in new[] { "wait 1", "drag 0,0 0,1", "wait 1", "drag 0,1 0,0 1,0", "wait 1", "drag 1,0 1,1 2,1 2,0", "wait 2" })
                host.Run(command);
        }

        /// <summary>
        /// Ten taps open the developer panel; the buttons are tapped, then it is closed.
        /// </summary>
        public static void Developer(Host host, params string[] buttons)
        {
            for (int i = 0; i < 10; i++)
                host.Run("tap DevTap");
            foreach (var button in buttons)
                host.Run("tap " + button);
            host.Run("tap DevClose");
        }

        /// <summary>
        /// A drag over the first two equal neighbours of the board, as "drag x,y x,y".
        /// </summary>
        public static string DragPair(Host host)
        {
            var items = host.ActiveGrid().GridItems;
            for (int x = 0; x < items.GetLength(0); x++)
                for (int y = 0; y < items.GetLength(1); y++)
                {
                    if (x + 1 < items.GetLength(0) && items[x, y].Number == items[x + 1, y].Number)
                        return "drag " + x + "," + y + " " + (x + 1) + "," + y;
                    if (y + 1 < items.GetLength(1) && items[x, y].Number == items[x, y + 1].Number)
                        return "drag " + x + "," + y + " " + x + "," + (y + 1);
                }
            return null;
        }

        public static string Board(Host host)
        {
            var grid = host.ActiveGrid();
            var rows = new List<string>();
            for (int y = grid.GridItems.GetLength(1) - 1; y >= 0; y--)
                rows.Add(string.Join(" ", Enumerable.Range(0, grid.GridItems.GetLength(0)).Select(x => Host.Dot(grid.GridItems[x, y]))));
            return string.Join(" / ", rows);
        }
    }
}
