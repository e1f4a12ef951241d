// The host: builds the scene, runs the player loop and lets a person play by typed commands,
// printing the screen after each one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.Grid;
using net.priririx.lines2k;
using net.priririx.lines2k.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static class Program
    {
        public const string Usage = "Commands: tap NAME | drag X,Y X,Y ... [hold] | wait S | back | away S | quit";

        /// <summary>
        /// Options: --prefs FILE (the saved game, default game.prefs), --offline (no connection),
        /// --no-video (no rewarded video is ready), --russian (the device's language).
        /// </summary>
        public static void Main(string[] args)
        {
            var options = new List<string>(args);
            int prefs = options.IndexOf("--prefs");
            Application.Offline = options.Contains("--offline");
            PublishingService.RewardedVideoAvailable = !options.Contains("--no-video");
            if (options.Contains("--russian"))
                Application.systemLanguage = SystemLanguage.Russian;
            Debug.Output = Console.Error;

            var host = Host.Launch(prefs >= 0 ? options[prefs + 1] : "game.prefs");
            Console.WriteLine(Usage);
            Console.WriteLine(host.Screen());
            string line;
            while (!Application.IsQuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                Console.WriteLine(host.Run(line));
                Console.WriteLine(host.Screen());
            }
            host.Quit();
        }
    }

    /// <summary>
    /// Does the device's part: feeds the commands to the game as touches and keys, and reads what
    /// the screen shows.
    /// </summary>
    public class Host
    {
        public Scene Scene { get; private set; }

        /// <summary>The dot where a drag ... hold put its finger down; the finger stays down until the next command.</summary>
        private GridItem held;

        /// <summary>The dots that the help system's hint pulsed since the last screen.</summary>
        private readonly HashSet<GridItem> hinted = new HashSet<GridItem>();

        private static readonly FieldInfo HintField = typeof(HelpSystem).GetField("movementGridItems", BindingFlags.Instance | BindingFlags.NonPublic);

        public static Host Launch(string prefsPath)
        {
            EngineHost.Reset();
            PlayerPrefs.FilePath = prefsPath;
            var host = new Host { Scene = Scene.Build() };
            EngineHost.RunFor(1f);
            return host;
        }

        public void Quit()
        {
            EngineHost.Quit();
        }

        /// <summary>
        /// Runs one command, then about a second of frames. Returns what went wrong, if anything.
        /// </summary>
        public string Run(string command)
        {
            var words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string result = string.Empty;
            if (held != null)
                Lift();
            switch (words.Length == 0 ? string.Empty : words[0])
            {
                case "tap":
                    result = Tap(words.Length > 1 ? words[1] : string.Empty);
                    break;
                case "drag":
                    result = Drag(words.Skip(1).Where(word => word != "hold").ToArray(), words.Last() == "hold");
                    break;
                case "wait":
                    EngineHost.RunFor(float.Parse(words[1], CultureInfo.InvariantCulture), NoteHint);
                    return result;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "away":
                    EngineHost.SendApplicationPause(true);
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
                    EngineHost.SendApplicationPause(false);
                    break;
                default:
                    return Program.Usage;
            }
            EngineHost.RunFor(1f, NoteHint);
            return result;
        }

        private void Frame()
        {
            EngineHost.Frame();
            NoteHint();
        }

        /// <summary>
        /// Notes the dots that the hint pulses.
        /// </summary>
        private void NoteHint()
        {
            var hint = (List<GridItem>)HintField.GetValue(Scene.Help);
            // The hint pulses its dots up to 1.2; picking up or merging dots pulses them less.
            hinted.UnionWith(hint.Where(item => item != null && item.transform.localScale.x > 1.15f));
        }

        /// <summary>
        /// A touch on the active button of that name; NAME#2 is the second one of that name.
        /// </summary>
        private string Tap(string name)
        {
            var button = Buttons().FirstOrDefault(pair => pair.Key == name).Value;
            if (button == null)
                return "No button " + name + " on the screen.";
            // A touch presses and lifts; the button answers on the lift.
            Input.SetMouseButton(0, true);
            Frame();
            Input.SetMouseButton(0, false);
            Frame();
            if (button.interactable)
                button.onClick.Invoke();
            return string.Empty;
        }

        /// <summary>
        /// A finger put down on the first cell, slid through the others and lifted, or kept down.
        /// </summary>
        private string Drag(string[] cells, bool hold)
        {
            var grid = ActiveGrid();
            if (grid == null || grid.GridItems == null || cells.Length == 0)
                return "No board on the screen.";
            if (BoardCovered())
                return "The board is covered.";
            var items = new List<GridItem>();
            foreach (var cell in cells)
            {
                var xy = cell.Split(',');
                int x = int.Parse(xy[0]), y = int.Parse(xy[1]);
                if (x < 0 || y < 0 || x >= grid.GridItems.GetLength(0) || y >= grid.GridItems.GetLength(1) || grid.GridItems[x, y] == null)
                    return "No dot at " + cell + ".";
                items.Add(grid.GridItems[x, y]);
            }
            Input.SetMouseButton(0, true);
            Frame();
            items[0].GridItemMouseDown();
            Frame();
            foreach (var item in items.Skip(1))
            {
                item.GridItemMouseEnter();
                Frame();
            }
            held = items[0];
            if (!hold)
                Lift();
            return string.Empty;
        }

        private void Lift()
        {
            Input.SetMouseButton(0, false);
            held.SendMessage("OnMouseUp");
            held = null;
            Frame();
        }

        /// <summary>
        /// A window, a popup, the developer tools or the launch logo lies over the board.
        /// </summary>
        public bool BoardCovered()
        {
            return OpenWindows().Any(Covers);
        }

        /// <summary>
        /// A window, a popup, the developer tools or the shown launch logo: what covers the board
        /// and the buttons drawn before it.
        /// </summary>
        private static bool Covers(GameObject panel)
        {
            return panel.GetComponent<UIWindow>() != null || panel.name == "DeveloperTools" || panel.name == "LogoPanel" && panel.transform.localScale.y > 0;
        }

        public Grid ActiveGrid()
        {
            if (Scene.TutorialGrid.gameObject.activeInHierarchy)
                return Scene.TutorialGrid;
            return Scene.Grid.gameObject.activeInHierarchy ? Scene.Grid : null;
        }

        /// <summary>
        /// The buttons on the screen that a touch reaches, by name; a repeated name gets #2, #3, ...
        /// A window or a popup covers what is drawn before it.
        /// </summary>
        public List<KeyValuePair<string, Button>> Buttons()
        {
            var buttons = new List<Button>();
            // The launch logo covers the whole screen until it goes.
            if (!OpenWindows().Any(panel => panel.name == "LogoPanel"))
                Collect(Scene.Canvas.transform, buttons);
            var result = new List<KeyValuePair<string, Button>>();
            foreach (var button in buttons)
            {
                int count = result.Count(pair => pair.Value.name == button.name);
                result.Add(new KeyValuePair<string, Button>(count == 0 ? button.name : button.name + "#" + (count + 1), button));
            }
            return result;
        }

        private static void Collect(Transform parent, List<Button> buttons)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                if (!child.gameObject.activeSelf)
                    continue;
                if (Covers(child.gameObject) || child.name == "TutorialUI")
                    buttons.Clear();
                var button = child.GetComponent<Button>();
                if (button != null)
                    buttons.Add(button);
                Collect(child, buttons);
            }
        }

        /// <summary>
        /// The open windows and popups, the panels shown over the game.
        /// </summary>
        public List<GameObject> OpenWindows()
        {
            var windows = UnityEngine.Object.FindObjectsOfType<UIWindow>().Select(window => window.gameObject).ToList();
            foreach (var name in new[] { "TutorialUI", "LogoPanel", "DeveloperTools", "MoreGameBanner" })
            {
                var panel = GameObject.Find(name);
                if (panel != null && panel.transform.localScale.y > 0)
                    windows.Add(panel);
            }
            return windows;
        }

        public string Screen()
        {
            var rm = ResourceManager.Instance;
            var text = new StringBuilder();
            text.Append("State: " + Scene.Game.GetGameState() + "  Mode: " + rm.CurrentGameMode + "  Score: " + rm.CurrentScore +
                        "  Best: " + rm.BestScore + "  Stars: " + rm.Stars);
            if (rm.CurrentGameMode == GameMode.moves30 || rm.CurrentGameMode == GameMode.moves60)
                text.Append("  Moves: " + rm.CountMoves);
            if (rm.CurrentGameMode == GameMode.sec60 || rm.CurrentGameMode == GameMode.sec120)
                text.Append("  Seconds: " + rm.CountdownModeTimer);
            text.AppendLine();

            var grid = ActiveGrid();
            if (grid != null && grid.GridItems != null)
            {
                for (int y = grid.GridItems.GetLength(1) - 1; y >= 0; y--)
                {
                    text.Append("  ");
                    for (int x = 0; x < grid.GridItems.GetLength(0); x++)
                        text.Append((Dot(grid.GridItems[x, y]) + (hinted.Contains(grid.GridItems[x, y]) ? "!" : string.Empty)).PadLeft(7));
                    text.AppendLine();
                }
            }
            hinted.Clear();

            var hud = Scene.Canvas.transform.Find("GameUI");
            if (hud != null && hud.gameObject.activeInHierarchy)
                text.AppendLine("HUD: " + Texts(hud.gameObject));
            foreach (var window in OpenWindows())
                text.AppendLine("[" + window.name + "] " + Texts(window));
            text.Append("Buttons: " + string.Join(" ", Buttons().Where(pair => pair.Value.interactable).Select(pair => pair.Key)));
            return text.ToString();
        }

        /// <summary>
        /// A dot as "8", a star dot as "8*", a lettered dot as "8A".
        /// </summary>
        public static string Dot(GridItem item)
        {
            if (item == null || item.Number == 0)
                return ".";
            return item.Number.FormatGameNumber() + (item.Star ? "*" : string.Empty) + (item.Letter == '-' ? string.Empty : item.Letter.ToString());
        }

        /// <summary>
        /// The texts shown inside a panel, in order; a faded-out or shrunk text is not shown.
        /// </summary>
        public static string Texts(GameObject panel)
        {
            var texts = new List<string>();
            foreach (var graphic in panel.GetComponentsInChildren<Graphic>())
            {
                string value = graphic is Text label ? label.text : graphic is TMP_Text tmp ? tmp.text : null;
                if (!string.IsNullOrEmpty(value) && graphic.color.a > 0.01f && graphic.transform.localScale.x > 0.01f)
                    texts.Add(value.Replace("\n", " "));
            }
            return string.Join(" | ", texts);
        }
    }
}
