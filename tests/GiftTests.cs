/*
 * Checks the timed gift: opening and doubling it from the menu, its countdown, the HUD gift
 * button, and the rule that Use pays only once. MenuPrefs saves a finished game, so launches land
 * on the menu with the gift due at once and 1 star. The reset test relies on a later Gift_NextTime
 * entry replacing that default. ResourceManager.Instance.Gift holds availability and is read again
 * after a relaunch.
 */
using Assets.Scripts.Synonia;
using net.priririx.lines2k;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GiftTests
    {
        private static string MenuPrefs(params (string, object)[] extra)
        {
            var values = new System.Collections.Generic.List<(string, object)> { ("IsFinishedGame", 1), ("Gift_NextTime", "0"), ("Stars", 1) };
            values.AddRange(extra);
            return Play.SavedGame("2 4 / 8 2", "m5x5", values.ToArray());
        }

        [Fact]
        public void OpenDoubleAndCollectTheGiftThenItCountsDown()
        {
            var prefs = MenuPrefs();
            var host = Play.Launch(prefs);
            Assert.Contains("[Menu] LINES 2K | Remove ads | $0.99 | New | Gift", host.Screen());
            host.Run("tap TopLeft");
            Assert.Equal(GameState.Gift, host.Scene.Game.GetGameState());
            host.Run("tap OpenGift");
            // Waits for the opening to finish before the amount shows.
            host.Run("wait 3");
            Assert.Contains("[Gift] GIFT | You got | 10", host.Screen());
            // Doubling turns 10 into 20.
            host.Run("tap GiftDouble");
            Assert.Contains("[Gift] GIFT | You got | 20", host.Screen());
            host.Run("tap GiftOk");
            // The saved 1 star plus the doubled 20.
            Assert.Equal(21, ResourceManager.Instance.Stars);
            Assert.False(ResourceManager.Instance.Gift.IsAvailable);
            Assert.Equal(GameState.Menu, host.Scene.Game.GetGameState());
            Assert.DoesNotContain("TopLeft", host.Screen());

            host.Run("tap Play");
            // Row 6 of the screen text must end with the three-hour countdown, allowing up to ten
            // seconds already elapsed.
            Assert.Matches(@"\| (3:00:00|2:59:5[0-9])$", host.Screen().Split('\n')[6]);
            host.Quit();

            // Relaunching with the same prefs keeps both the used gift and the stars.
            host = Play.Launch(prefs);
            Assert.False(ResourceManager.Instance.Gift.IsAvailable);
            Assert.Equal(21, ResourceManager.Instance.Stars);
        }

        [Fact]
        public void HudGiftOpensThePopupOnlyWhenAvailable()
        {
            // The gift comes due a minute later, so tapping the HUD gift must leave the game in
            // play.
            var host = Play.Continue(Play.SavedGame("2 4 8 / 4 8 16 / 2 2 4", "m3x3", ("Gift_NextTime", (Helpers.GetCurrentUnixTimestamp() + 60).ToString())));
            host.Run("tap SmallGift");
            Assert.Equal(GameState.Play, host.Scene.Game.GetGameState());

            PlayerPrefs.SetString("Gift_NextTime", "0");
            // Waits a second so the cleared due time is picked up before the second tap.
            host.Run("wait 1");
            host.Run("tap SmallGift");
            Assert.Equal(GameState.Gift, host.Scene.Game.GetGameState());
        }

        [Fact]
        public void DeveloperResetMakesTheGiftAvailableAgain()
        {
            // Gift due ten minutes ahead, overriding the MenuPrefs default.
            var host = Play.Launch(MenuPrefs(("Gift_NextTime", (Helpers.GetCurrentUnixTimestamp() + 600).ToString())));
            Assert.False(ResourceManager.Instance.Gift.IsAvailable);
            Play.Developer(host, "DevResetGift");
            Assert.True(ResourceManager.Instance.Gift.IsAvailable);
            Assert.Contains("Gift", host.Screen());
        }

        [Fact]
        public void UsePaysOnceAndOnlyAnAvailableGift()
        {
            Play.Launch(MenuPrefs());
            var gift = ResourceManager.Instance.Gift;
            // The first Use pays 10 stars and the second pays nothing, giving 11 from the saved 1.
            gift.Use();
            gift.Use();
            Assert.Equal(11, ResourceManager.Instance.Stars);
            // After Reward, a further Use still leaves 11.
            gift.Reward();
            gift.Use();
            Assert.Equal(11, ResourceManager.Instance.Stars);
        }
    }
}
