/*
 * Drives the game's popups through tapped buttons and checks what `host.Screen()` and the saved
 * prefs show afterwards. Each test builds a saved game with `Play.SavedGame`, then starts it.
 * `Play.Continue` gets past the welcome-back popup; `Play.Launch` leaves that popup open. Two
 * tests merge the board's pair of 256 tiles to raise the reached-star popup, a third ends a
 * move-limited game and checks that rate-us comes only once, and the last shares a screenshot. The
 * URL checks capture the game's `Debug.Output` in a `StringWriter`.
 */
using System.IO;
using Assets.Scripts.Synonia;
using net.priririx.lines2k;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PopupTests
    {
        private const string Board512 = "2 4 8 16 32 / 4 8 16 32 64 / 8 16 32 64 128 / 16 32 64 128 256 / 2 4 8 256 256";

        [Fact]
        public void NewBestTileOf512ShowsTheReachedStarAndContinueClosesIt()
        {
            // `SavedGame` puts the last row, "2 4 8 256 256", at y=0, so this drag merges the two
            // 256s at (3,0) and (4,0) into a 512.
            var host = Play.Continue(Play.SavedGame(Board512, "m5x5", ("CurrentMission", "{\"Id\":3,\"Current\":0}")));
            host.Run("drag 3,0 4,0");
            Assert.Contains("[ReachedStar] NEW BEST TILE! | 512", host.Screen());
            host.Run("wait 0.5");
            host.Run("tap ReachedStarContinue");
            Assert.DoesNotContain("[ReachedStar]", host.Screen());
            // Dismissing the popup leaves its saved status at 0, while the relaunch test below
            // shows that a popup left open comes back.
            Assert.Equal(0, PlayerPrefs.GetInt("REACHED_STAR_POPUP_STATUS", 0));
        }

        [Fact]
        public void ReachedStarShowsAgainAfterARelaunchUntilDismissed()
        {
            var prefs = Play.SavedGame(Board512, "m5x5", ("CurrentMission", "{\"Id\":3,\"Current\":0}"));
            var host = Play.Continue(prefs);
            host.Run("drag 3,0 4,0");
            host.Quit();

            // `Launch`, not `Continue`, leaves welcome back open, so after the wait both popups
            // are up at once.
            host = Play.Launch(prefs);
            host.Run("wait 7");
            Assert.Contains("[ReachedStar] NEW BEST TILE! | 512", host.Screen());
            // It lies over welcome back, which the back key closes after it.
            Assert.Equal(string.Empty, host.Run("tap ReachedStarContinue"));
            Assert.DoesNotContain("[ReachedStar]", host.Screen());
            Assert.Contains("[WelcomeBack]", host.Screen());
        }

        [Fact]
        public void GameOverAfter512OffersRateUsOnce()
        {
            // The bottom row already holds a 512, and a `CountMoves` of 1 lets the single 2+2
            // merge end this moves30 game, as the `GameOver` assert checks.
            var prefs = Play.SavedGame("2 4 8 16 32 / 4 8 16 32 64 / 8 16 32 64 128 / 16 32 64 128 256 / 2 2 8 16 512", "moves30", ("CountMoves", 1));
            var host = Play.Continue(prefs);
            host.Run("drag 0,0 1,0");
            host.Run("wait 5");
            Assert.Equal(GameState.GameOver, host.Scene.Game.GetGameState());
            Assert.Contains("[RateUs]", host.Screen());
            var log = new StringWriter();
            Debug.Output = log;
            host.Run("tap Rate");
            Assert.Contains("OpenURL: https://play.google.com/store/apps/details", log.ToString());
            Assert.DoesNotContain("[RateUs]", host.Screen());

            host.Run("tap GameOverRestart");
            // The move count is forced back to 1 so that one `DragPair` move also ends the new
            // game; rate-us then stays hidden.
            ResourceManager.Instance.CountMoves = 1;
            host.Run(Play.DragPair(host));
            host.Run("wait 5");
            Assert.Equal(GameState.GameOver, host.Scene.Game.GetGameState());
            Assert.DoesNotContain("[RateUs]", host.Screen());
        }

        [Fact]
        public void ShareHandsTheScreenshotAndTextToTheShareSheet()
        {
            var host = Play.Continue(Play.SavedGame("2 4 8 16 32 / 4 8 16 32 64 / 8 16 32 64 128 / 16 32 64 128 256 / 2 2 8 16 32", "moves30", ("CountMoves", 1)));
            host.Run("drag 0,0 1,0");
            host.Run("wait 5");
            var log = new StringWriter();
            Debug.Output = log;
            var image = Path.Combine(Application.persistentDataPath, "share.png");
            // Deleting any earlier image means the PNG signature check (137 80 78 71) can pass
            // only on a file written by this tap.
            File.Delete(image);
            host.Run("tap Share");
            Assert.Contains("[Share]  I am playing this game, join me! https://play.google.com/store/apps/details?id=com.example.linesgame", log.ToString());
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(image)[..4]);
        }
    }
}
