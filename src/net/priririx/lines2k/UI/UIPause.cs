/*
 * Pause popup. It shows the new-skins sticker while "Skin_10" is absent from UsedSkins and keeps
 * the remove-ads button in step with ResourceManager's no-ads flag. Home, settings, skin store and
 * remove-ads taps are routed to the UIController, GameManager or Purchaser, each logging a
 * pause-menu analytics event.
 */
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Data;
using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UIPause : UIPopup
    {
        [SerializeField] private Image stikerNewSkins;
        [SerializeField] private UIController uiController;
        [SerializeField] private GameManager game;
        [SerializeField] private SoundManager soundManager;
        [SerializeField] private Purchaser purchaser;
        [SerializeField] private Button isNoAdsButton;
        [SerializeField] private Text isNoAdsPriceText;

        private void OnEnable()
        {
            // Subscribes for later changes, then the direct call below applies the current value.
            ResourceManager.Instance.OnChangeIsNoAds += ResourceManager_OnChangeIsNoAds;

            stikerNewSkins.gameObject.SetActive(!ResourceManager.Instance.UsedSkins.ContainsKey("Skin_10"));

            ResourceManager_OnChangeIsNoAds(ResourceManager.Instance.IsNoAds);
        }

        private void OnDisable()
        {
            if (!ResourceManager.IsNull)
            {
                ResourceManager.Instance.OnChangeIsNoAds -= ResourceManager_OnChangeIsNoAds;
            }
        }

        /// <summary>
        /// Same flow as the main menu's purchase button, except that it logs the pause-menu event.
        /// </summary>
        public void BuyRemoveAds()
        {
            if (ResourceManager.Instance.IsNoAds)
            {
                soundManager.PlaySound("UINegativeClick");
            }
            else
            {
                soundManager.PlaySound("UIClick");
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    uiController.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn,
                        LangManager.Instance.Get("NoInternetConnection"), () => { uiController.AnimHideMessagePopup(); },
                        () => { uiController.AnimHideMessagePopup(); });
                    uiController.AnimShowMessagePopup();
                }
                else
                {
                    purchaser.BuyRemoveAds();
                }

                GameAnalytics.Instance.TrackPauseMenuClicks("no_ads");
            }
        }

        public void ClickHomeButton()
        {
            // Home does not leave the game directly; it opens the restart confirmation popup.
            uiController.ShowRestartGameConfirmPopup();
            GameAnalytics.Instance.TrackPauseMenuClicks("main_screen");
        }

        public void ClickSettingsButton()
        {
            game.SetGameState(GameState.Settings);
            GameAnalytics.Instance.TrackIAPShop();
            GameAnalytics.Instance.TrackPauseMenuClicks("settings");
        }

        public void ClickSkinStoreButton()
        {
            game.SetGameState(GameState.Shop);
            GameAnalytics.Instance.TrackIAPShop();
            GameAnalytics.Instance.TrackPauseMenuClicks("skin_store");
        }

        /// <summary>
        /// The price text takes the button image's RGB. Its alpha is 128 (about half-transparent)
        /// when no-ads is owned and 255 (opaque) when it is not.
        /// </summary>
        private void ResourceManager_OnChangeIsNoAds(bool value)
        {
            isNoAdsButton.interactable = !value;
            var _c = (Color32)isNoAdsButton.image.color;
            _c.a = value ? (byte)128 : (byte)255;
            isNoAdsPriceText.color = _c;
        }
    }
}
