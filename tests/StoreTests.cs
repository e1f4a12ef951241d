/*
 * Exercises the skins shop, the stars shop and ad removal, with purchases declined by default and
 * approved only when the static `UnityPurchasing.StoreApproves` is set. Most tests start at the
 * menu through `Menu`, and one opens the skins from the pause screen. Taps are checked through
 * skin ownership in `ShopSkinValues`, `CurrentSkin`, the star balance, `IsNoAds` and the screen
 * text. The static `Application.Offline` and `StoreApproves` switches are put back in `finally`
 * blocks, because they would otherwise carry into the tests that follow, which run one at a time
 * under the assembly attribute.
 */
using System.Linq;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using net.priririx.lines2k;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class StoreTests
    {
        private static Start.Host Menu(params (string, object)[] extra)
        {
            // `IsFinishedGame` is always put first, and any extra saved values are added after it.
            return Play.Launch(Play.SavedGame("2 4 / 8 2", "m5x5", new[] { ("IsFinishedGame", (object)1) }.Concat(extra).ToArray()));
        }

        private static Start.Host Approving()
        {
            UnityPurchasing.StoreApproves = true;
            return Menu();
        }

        [Fact]
        public void ChoosingAnOwnedSkinMarksItSelectedAndRecoloursTheBoard()
        {
            var host = Play.Continue(Play.SavedGame("2 4 8 / 4 8 16 / 2 2 4", "m3x3"));
            host.Run("tap Pause");
            host.Run("tap PauseSkins");
            host.Run("tap SkinUse");
            Assert.Equal(1, ResourceManager.Instance.CurrentSkin);
            // Skin 1, "Night", shows as selected, while "Classic" offers USE again.
            Assert.Contains("| USE | Classic | 2 | 4 | 8 | SELECTED | Night |", host.Screen());
            host.Run("tap SkinsClose");
            var item = host.Scene.Grid.GridItems[0, 0];
            // The first dot's colour and the camera background must match skin 1's template for
            // that dot's number.
            Assert.Equal(host.Scene.Skins.Skins[1].GetTemplateItem(item.Number).MainColor, item.MainRenderer.color);
            Assert.Equal(host.Scene.Skins.Skins[1].BackgroundColor, Camera.main.backgroundColor);
        }

        [Fact]
        public void SkinChosenFromTheMenuBeforeAnyGameClosesCleanlyAndCountsForTheMission()
        {
            // Mission 6 is asserted to be the change-skin mission, so choosing a skin completes
            // it.
            var host = Menu(("CurrentMission", "{\"Id\":6,\"Current\":0}"));
            Assert.Equal(MissionType.ChangeSkin, ResourceManager.Instance.Mission.CurrentMission.Type);
            host.Run("tap MenuShop");
            host.Run("tap SkinUse");
            host.Run("tap SkinsClose");
            // `Launch` clears `Debug.Errors`, so any error here was logged after this launch.
            Assert.Empty(Debug.Errors);
            Assert.True(ResourceManager.Instance.Mission.CurrentMission.IsCompleted);
        }

        [Fact]
        public void BuyingAPaidSkinIsDeclinedAndItStaysLocked()
        {
            var host = Menu();
            host.Run("tap MenuShop");
            host.Run("tap SkinBuy");
            // The declined purchase leaves `Skin_3` unowned and the current skin at 0.
            Assert.Equal("0", ResourceManager.Instance.ShopSkinValues["Skin_3"]);
            Assert.Equal(0, ResourceManager.Instance.CurrentSkin);
            Assert.Contains("SkinBuy#6", host.Screen());
        }

        [Fact]
        public void NewSkinStickerGoesOnceSkin10IsUsed()
        {
            var host = Menu();
            Assert.Contains("[Menu] LINES 2K | Remove ads | $0.99 | New", host.Screen());
            host.Run("tap MenuShop");
            Assert.Contains("| USE | New | Candy |", host.Screen());
            // The fourth use button selects skin 10, "Candy"; once it is used, its New sticker is
            // gone from both the shop and the menu.
            host.Run("tap SkinUse#4");
            Assert.Equal(10, ResourceManager.Instance.CurrentSkin);
            Assert.DoesNotContain("| New | Candy |", host.Screen());
            host.Run("tap SkinsClose");
            Assert.Equal(GameState.Menu, host.Scene.Game.GetGameState());
            Assert.DoesNotContain("| New", host.Screen());
        }

        [Fact]
        public void StarsShopVideoGives25AndPacksAreDeclined()
        {
            var host = Menu();
            host.Run("tap MenuStars");
            Assert.Contains("[ShopStars] STARS | 25 stars for a video | 100 stars | $0.99", host.Screen());
            host.Run("tap StarsVideo");
            // The balance starts at 0 here, so 25 stars come from the video alone, and its button
            // then leaves the screen.
            Assert.Equal(25, ResourceManager.Instance.Stars);
            Assert.DoesNotContain("StarsVideo", host.Screen());
            host.Run("tap StarsPack4");
            host.Run("tap MenuRemoveAds");
            // Without approval, the pack and remove-ads taps change neither the stars nor the ads
            // flag.
            Assert.Equal(25, ResourceManager.Instance.Stars);
            Assert.False(ResourceManager.Instance.IsNoAds);
        }

        [Fact]
        public void OfflineTheStoreButtonsSayThereIsNoConnection()
        {
            var host = Menu();
            Application.Offline = true;
            try
            {
                // Each entry is a `;`-separated run of taps; the third entry closes the stars shop
                // left open by the second, then tries a skin purchase.
                foreach (var tap in new[] { "MenuRemoveAds", "MenuStars;StarsPack1", "ShopStarsClose;MenuShop;SkinBuy" })
                {
                    foreach (var button in tap.Split(';'))
                        host.Run("tap " + button);
                    Assert.Contains("[Message] No internet connection", host.Screen());
                    host.Run("tap MessageOk");
                    Assert.DoesNotContain("[Message]", host.Screen());
                }
            }
            finally
            {
                Application.Offline = false;
            }
        }

        [Fact]
        public void DeveloperUnlockOwnsEverySkinAndRemovesAds()
        {
            var host = Menu();
            Play.Developer(host, "DevUnlockAll");
            Assert.True(host.Scene.Skins.IsAllSkinsOpen());
            Assert.True(ResourceManager.Instance.IsNoAds);
            Assert.DoesNotContain("MenuRemoveAds", host.Screen());
        }

        [Fact]
        public void ApprovedPurchasesAreGranted()
        {
            try
            {
                var host = Approving();
                host.Run("tap MenuShop");
                // The second buy button buys `Skin_4`, which then becomes owned and current.
                host.Run("tap SkinBuy#2");
                Assert.Equal("1", ResourceManager.Instance.ShopSkinValues["Skin_4"]);
                Assert.Equal(4, ResourceManager.Instance.CurrentSkin);
                host.Run("tap SkinsClose");

                host.Run("tap MenuStars");
                host.Run("tap StarsPack2");
                // The balance starts at 0, so `StarsPack2` grants 250 stars.
                Assert.Equal(250, ResourceManager.Instance.Stars);
                host.Run("tap ShopStarsClose");

                host.Run("tap MenuRemoveAds");
                Assert.True(ResourceManager.Instance.IsNoAds);
                Assert.DoesNotContain("MenuRemoveAds", host.Screen());
            }
            finally
            {
                UnityPurchasing.StoreApproves = false;
            }
        }
    }
}
