/*
 * Runs the main menu window. Each time it is enabled, it subscribes to game-state and no-ads
 * change events and rebuilds the best-number tile for the 5x5 mode. It also sets the
 * rewarded-video button and the new-skins sticker, and starts a coroutine that re-checks the
 * rewarded button every second. The public click handlers are hooked up in the scene. They switch
 * game state through the GameManager, open popups through the UIController, or start ads and
 * purchases, and each sends analytics events. One handler drives the look of the no-ads button;
 * OnEnable calls it directly and the ResourceManager event calls it on later changes.
 */
using System.Collections;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Data;
using DG.Tweening;
using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UIMenu : UIWindow
    {
        [SerializeField] private GameManager gameManager;
        [SerializeField] private GameSkins gameSkins;
        [SerializeField] private UIController uiContoller;
        [SerializeField] private SoundManager soundManager;
        [SerializeField] private Purchaser purchaser;
        [SerializeField, Header("Best score")] private GameObject bestCellPanel;
        [SerializeField] private Transform rootBestCellNum;
        [SerializeField, Header("Rewarded")] private Button rewardedBtn;
        [SerializeField, Header("Other")] private GameObject stikerNewSkins;
        [SerializeField] private Button isNoAdsButton;
        [SerializeField] private Text isNoAdsText;
        [SerializeField] private Color32 activeColorIsNoAds;
        [SerializeField] private Color32 disableColorIsNoAds;

        /// <summary>
        /// Cached in Awake, which Unity runs before OnEnable, so the best-score lookup in OnEnable
        /// can use it.
        /// </summary>
        private ResourceManager rm;
        /// <summary>
        /// Holds the tile created on the last enable, so the next enable can destroy it first and
        /// keep only one tile under rootBestCellNum.
        /// </summary>
        private UIGridItem bestNumItem;

        private void Awake()
        {
            rm = ResourceManager.Instance;
        }

        private void OnEnable()
        {
            gameManager.OnChangeGameState += GameManager_OnChangeGameState;
            ResourceManager.Instance.OnChangeIsNoAds += ResourceManager_OnChangeIsNoAds;
            

            // Without this, every reopening of the menu would stack another tile under the same
            // parent.
            if (bestNumItem != null)
            {
                Destroy(bestNumItem.gameObject);
            }

            // The key is the enum name as a string, here "m5x5". A best value of zero or less
            // hides the whole panel.
            if (rm.BestCellNums[GameMode.m5x5.ToString()] > 0)
            {
                bestCellPanel.SetActive(true);
                // The tile always uses the first skin in the list, not the player's chosen skin.
                var _skin = gameSkins.Skins[0];
                bestNumItem = Instantiate(_skin.UIItemPrefab);
                // Passing false for worldPositionStays lets the tile take its placement from the
                // parent's layout instead of keeping its spawn position.
                bestNumItem.transform.SetParent(rootBestCellNum, false);
                bestNumItem.UpdateValues(_skin, rm.BestCellNums[GameMode.m5x5.ToString()]);
            }
            else
            {
                bestCellPanel.SetActive(false);
            }

            // Sets the button's starting state. The impression is tracked only when a video is
            // ready to be offered.
            if (PublishingService.Instance.IsRewardedVideoReady())
            {
                rewardedBtn.interactable = true;
                GameAnalytics.Instance.TrackRVImpression("MAIN_MENU_COINS");
            }
            else
            {
                rewardedBtn.interactable = false;
            }

            // The sticker stays visible until "Skin_10" appears in UsedSkins. It is also refreshed
            // on every game-state change.
            stikerNewSkins.gameObject.SetActive(!ResourceManager.Instance.UsedSkins.ContainsKey("Skin_10"));
            
            // From here on, the button state set above is re-checked once per second.
            StartCoroutine(CheckRewardedVideoAds());
            // The event only fires on later changes, so the current value is applied by hand to
            // make the button correct right away.
            ResourceManager_OnChangeIsNoAds(ResourceManager.Instance.IsNoAds);
        }

        private void OnDisable()
        {
            // The GameManager reference may already be destroyed during teardown, so the
            // unsubscribe is guarded.
            if (gameManager != null)
            {
                gameManager.OnChangeGameState -= GameManager_OnChangeGameState;
            }

            // IsNull is checked first so that no singleton access happens once the ResourceManager
            // is gone.
            if (!ResourceManager.IsNull)
            {
                ResourceManager.Instance.OnChangeIsNoAds -= ResourceManager_OnChangeIsNoAds;
            }
        }

        /// <summary>
        /// Loops without end, waiting one second per pass. With no network the button is forced off
        /// even if the ad service reports a video ready.
        /// </summary>
        private IEnumerator CheckRewardedVideoAds()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    rewardedBtn.interactable = false;
                }
                else
                {
                    rewardedBtn.interactable = PublishingService.Instance.IsRewardedVideoReady();
                }
            }
        }

        private void GameManager_OnChangeGameState(GameState obj)
        {
            stikerNewSkins.gameObject.SetActive(!ResourceManager.Instance.UsedSkins.ContainsKey("Skin_10"));
        }

        public void ClickPlayGame()
        {
            // All the setup runs inside the callback given to the interstitial call, so the mode
            // reset, restart and analytics happen only when that call invokes it.
            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
            {
                ResourceManager.Instance.CurrentGameMode = GameMode.m5x5;
                // Both power-up flags are cleared before Restart, so a new game never starts with
                // one active.
                ResourceManager.Instance.HammerPowerUp.IsUse = false;
                ResourceManager.Instance.X2PowerUp.IsUse = false;
                gameManager.Restart();
                // Gift takes priority over Missions, and at most one of them opens. Either one
                // opens 0.7 seconds after the restart, through a DOTween delayed call.
                if (ResourceManager.Instance.Gift.IsAvailable)
                {
                    DOVirtual.DelayedCall(0.7f, () => { gameManager.SetGameState(GameState.Gift); });
                }
                else if (ResourceManager.Instance.Mission.IsAvailable)
                {
                    DOVirtual.DelayedCall(0.7f, () => { gameManager.SetGameState(GameState.Missions); });
                }
                GameAnalytics.Instance.TrackMainScreenClicks("classic_mode");
            });
        }

        public void ClickGameModes()
        {
            gameManager.SetGameState(GameState.GameModes);
            GameAnalytics.Instance.TrackGameModesMenuUnlock();
            GameAnalytics.Instance.TrackMainScreenClicks("game_Modes");
        }

        public void ClickRewardedAd()
        {
            // Disabled at once to block repeat taps. The polling coroutine turns it back on within
            // about a second once a video is ready again.
            rewardedBtn.interactable = false;
            GameAnalytics.Instance.TrackRV("MAIN_MENU_COINS");
            PublishingService.Instance.ShowRewardedVideo((isComplete) =>
            {
                if (isComplete)
                {
                    // The 25 stars are granted only when the callback reports a completed view; an
                    // aborted video grants nothing.
                    ResourceManager.Instance.Stars += 25;
                    GameAnalytics.Instance.TrackRVComplete("MAIN_MENU_COINS");
                }
            });
        }

        public void ShowLeaderboard()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // In OneBtn mode the yes action is bound to the single visible button, and both
                // actions just hide the popup.
                uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn,
                    LangManager.Instance.Get("NoInternetConnection"), () => { uiContoller.AnimHideMessagePopup(); },
                    () => { uiContoller.AnimHideMessagePopup(); });
                uiContoller.AnimShowMessagePopup();
            }
            else
            {
                GameServicesIntegration.Instance.ShowLeaderboards();
            }

            // Logged whether or not the leaderboard could be opened.
            GameAnalytics.Instance.TrackMainScreenClicks("leaderboards");
        }

        /// <summary>
        /// Follows the same connectivity check as ShowLeaderboard but sends no analytics.
        /// </summary>
        public void ShowAchievements()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn,
                    LangManager.Instance.Get("NoInternetConnection"), () => { uiContoller.AnimHideMessagePopup(); },
                    () => { uiContoller.AnimHideMessagePopup(); });
                uiContoller.AnimShowMessagePopup();
            }
            else
            {
                GameServicesIntegration.Instance.ShowAchievements();
            }
        }

        public void BuyRemoveAds()
        {
            // If no-ads is already owned, only a negative click sound plays and no analytics event
            // is sent.
            if (ResourceManager.Instance.IsNoAds)
            {
                soundManager.PlaySound("UINegativeClick");
            }
            else
            {
                soundManager.PlaySound("UIClick");
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn,
                        LangManager.Instance.Get("NoInternetConnection"), () => { uiContoller.AnimHideMessagePopup(); },
                        () => { uiContoller.AnimHideMessagePopup(); });
                    uiContoller.AnimShowMessagePopup();
                }
                else
                {
                    purchaser.BuyRemoveAds();
                }

                // Logged on every attempt, even when the offline popup was shown instead of the
                // purchase.
                GameAnalytics.Instance.TrackMainScreenClicks("no_ads");
            }
        }

        public void ClickSettingsButton()
        {
            gameManager.SetGameState(GameState.Settings);
            GameAnalytics.Instance.TrackIAPShop();
            GameAnalytics.Instance.TrackMainScreenClicks("settings");
        }

        public void ClickShopButton()
        {
            gameManager.SetGameState(GameState.Shop);
            GameAnalytics.Instance.TrackIAPShop();
            GameAnalytics.Instance.TrackMainScreenClicks("skin_store");
        }

        public void ClickCoinButton()
        {
            uiContoller.AnimShowShopStarsPopup();
            GameAnalytics.Instance.TrackMainScreenClicks("coin_store");
        }

        /// <summary>
        /// When no-ads is owned (true), the button is disabled and its label switches to the
        /// disabled color; when false, it is enabled with the active color.
        /// </summary>
        private void ResourceManager_OnChangeIsNoAds(bool value)
        {
            isNoAdsButton.interactable = !value;
            isNoAdsText.color = value ? disableColorIsNoAds : activeColorIsNoAds;
        }
    }
}
