/*
 * Runs the stars shop popup: a rewarded video grants 25 stars, and four paid packs go through the
 * purchaser. Each time the popup is enabled it clears the watched-ad flag and sets the video
 * button and its icon tint from whether a rewarded video is ready. An impression is logged only
 * when the video is ready. ClickBuyStars dispatches on the id each button passes.
 * IsAlreadyLookedAd tells other code whether a video callback has come back since the popup was
 * last enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UIShopStars : UIPopup
    {
        [SerializeField] UIController uiController;
        [SerializeField] Button rwdBuyBtn;
        [SerializeField] Assets.Scripts.Synonia.Purchaser purchaser;
        [SerializeField] Image rwdStarsIcon;

        /// <summary>
        /// Reset to false on each enable. Set to true once a rewarded video callback returns,
        /// whether or not the video was finished.
        /// </summary>
        bool isAlreadyLookedAd = false;

        public bool IsAlreadyLookedAd
        {
            get
            {
                return isAlreadyLookedAd;
            }
        }

        void OnEnable()
        {
            isAlreadyLookedAd = false;

            if (PublishingService.Instance.IsRewardedVideoReady())
            {
                rwdBuyBtn.interactable = true;
                GameAnalytics.Instance.TrackRVImpression("SHOP_STARS_25");
                // The icon is tinted by hand from the button's ColorBlock so it matches the
                // button's enabled or disabled look.
                rwdStarsIcon.color = rwdBuyBtn.colors.normalColor;
            }
            else
            {
                rwdBuyBtn.interactable = false;
                rwdStarsIcon.color = rwdBuyBtn.colors.disabledColor;
            }
        }

        void OnDisable()
        {
        }

        /// <summary>
        /// Ids 0 to 4 come from the shop buttons; any other id falls through the switch and does
        /// nothing.
        /// </summary>
        public void ClickBuyStars(int id)
        {
            switch (id)
            {
                case 0: // FREE BUY
                    // The button is disabled before the video starts so it cannot be started
                    // twice. Nothing in the callback turns it back on, so it stays off until the
                    // popup is enabled again.
                    rwdBuyBtn.interactable = false;
                    rwdStarsIcon.color = rwdBuyBtn.colors.disabledColor;
                    GameAnalytics.Instance.TrackRV("SHOP_STARS_25");
                    // "SHOP_STARS_25" tags the impression, start and completion events, so the
                    // three analytics calls line up.
                    PublishingService.Instance.ShowRewardedVideo(delegate (bool isComplete)
                    {
                        if (isComplete)
                        {
                            // Only a finished video grants stars. For example, 100 stars becomes
                            // 125; a skipped video leaves 100.
                            ResourceManager.Instance.Stars += 25;
                            GameAnalytics.Instance.TrackRVComplete("SHOP_STARS_25");
                        }
                        // Set even when the video was not completed, since it records that the
                        // callback came back.
                        isAlreadyLookedAd = true;
                    });
                    break;
                case 1: // SMALL COINS PACK
                    // Each paid pack first checks reachability. Offline, it shows the message
                    // popup instead of calling the purchaser; cases 2 to 4 repeat this with other
                    // purchaser methods.
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        uiController.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, PririRix.Lang.LangManager.Instance.Get("NoInternetConnection"), delegate
                        {
                            uiController.AnimHideMessagePopup();
                        }, delegate
                        {
                            uiController.AnimHideMessagePopup();
                        });
                        uiController.AnimShowMessagePopup();
                    }
                    else
                    {
                        purchaser.BuySmallCoinsPack();
                    }
                    break;
                case 2: // BIG COINS PACK
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        uiController.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, PririRix.Lang.LangManager.Instance.Get("NoInternetConnection"), delegate
                        {
                            uiController.AnimHideMessagePopup();
                        }, delegate
                        {
                            uiController.AnimHideMessagePopup();
                        });
                        uiController.AnimShowMessagePopup();
                    }
                    else
                    {
                        purchaser.BuyBigCoinsPack();
                    }
                    break;
                case 3: // LARGE COINS PACK
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        uiController.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, PririRix.Lang.LangManager.Instance.Get("NoInternetConnection"), delegate
                        {
                            uiController.AnimHideMessagePopup();
                        }, delegate
                        {
                            uiController.AnimHideMessagePopup();
                        });
                        uiController.AnimShowMessagePopup();
                    }
                    else
                    {
                        purchaser.BuyLargeCoinsPack();
                    }
                    break;
                case 4: // HUGE COINS PACK
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        uiController.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, PririRix.Lang.LangManager.Instance.Get("NoInternetConnection"), delegate
                        {
                            uiController.AnimHideMessagePopup();
                        }, delegate
                        {
                            uiController.AnimHideMessagePopup();
                        });
                        uiController.AnimShowMessagePopup();
                    }
                    else
                    {
                        purchaser.BuyHugeCoinsPack();
                    }
                    break;
            }
        }
    }
}
