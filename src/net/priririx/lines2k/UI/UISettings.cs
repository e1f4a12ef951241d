/*
 * Runs the settings popup. It mirrors the sound, music and no-ads state onto their buttons,
 * switches game-services sign-in, and handles the purchase, restore, leaderboard, achievement and
 * policy-link clicks. OnEnable subscribes to change events from the sound, resource and language
 * managers, then calls each handler once with the current value so the buttons are right before
 * any event fires. OnDisable removes those handlers. While the popup is enabled, a coroutine
 * redraws the game-services button every half second; language changes and sign-in or sign-out
 * callbacks also redraw it. Every action that needs the network first checks reachability and
 * shows a one-button message popup if there is none.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UISettings : UIPopup
    {
        /// <summary>
        /// Supplies the message popup used for the no-internet and restore-result notices below;
        /// both callbacks passed to it just hide the popup again.
        /// </summary>
        [SerializeField] UIController uiContoller;
        [SerializeField] Assets.Scripts.Synonia.Purchaser purchaser;
        [SerializeField] Assets.Scripts.Synonia.Data.SoundManager soundManager;

        // SOUND
        [SerializeField] Image soundButtonImage;
        [SerializeField] Sprite soundOnSprite;
        [SerializeField] Sprite soundOffSprite;

        // MUSIC
        [SerializeField] Image musicButtonImage;
        [SerializeField] Sprite musicOnSprite;
        [SerializeField] Sprite musicOffSprite;

        // IAPS
        [SerializeField] Button isNoAdsButton;
        [SerializeField] Text isNoAdsText;
        [SerializeField] Color32 activeColorIsNoAds;
        [SerializeField] Color32 disableColorIsNoAds;
        [SerializeField] Color32 activeColorRestorePurchases;
        [SerializeField] Color32 disableColorRestorePurchases;
        [SerializeField] Button restorePurchasesButton;

        // GooglePlayGames
        [Header("Play game services button")]
        [SerializeField] Button gpgBtn;
        [SerializeField] Text gpgText;
        [SerializeField] Image gpgIcon;
        [SerializeField] Sprite gpgActiveIcon;
        [SerializeField] Sprite gpgDeactiveIcon;

        /// <summary>
        /// Game time of the last accepted restore click. Starting at 0 means the first click is
        /// accepted only once Time.time passes 0.5.
        /// </summary>
        float latestClickRestore = 0;

        /// <summary>
        /// Handle to the polling loop, kept so it can be stopped. Disabling a component does not
        /// stop coroutines started on it.
        /// </summary>
        Coroutine coroutineUpdateGPGBtn;

        void Start()
        {
            // Start runs once, after the first OnEnable: the restore button is hidden and the
            // game-services button is shown.
            restorePurchasesButton.gameObject.SetActive(false);
            gpgBtn.gameObject.SetActive(true);
        }

        void OnEnable()
        {
            ResourceManager.Instance.OnChangeIsNoAds += ResourceManager_OnChangeIsNoAds;
            soundManager.OnChangeEnabledSound += SoundManager_OnChangeEnabledSound;
            soundManager.OnChangeEnabledMusic += SoundManager_OnChangeEnabledMusic;

            // The events only report later changes, so each handler is called here with the
            // current value to set the sprites and no-ads state at once.
            SoundManager_OnChangeEnabledSound(soundManager.IsSoundEnabled);
            SoundManager_OnChangeEnabledMusic(soundManager.IsMusicEnabled);
            ResourceManager_OnChangeIsNoAds(ResourceManager.Instance.IsNoAds);

            PririRix.Lang.LangManager.Instance.OnChangeLanguage += LanguageManager_OnChangeLanguage;

            // Stops any loop left from an earlier enable before starting a new one, so at most one
            // polling loop runs per popup.
            if (coroutineUpdateGPGBtn != null)
            {
                StopCoroutine(coroutineUpdateGPGBtn);
            }
            coroutineUpdateGPGBtn = StartCoroutine(UpdateGPGBtnCoroutine());
        }

        void OnDisable()
        {
            // On teardown these sources may already be gone, so each one is checked before
            // unsubscribing: the sound manager by Unity's null check, the singletons through
            // IsNull.
            if (soundManager != null)
            {
                soundManager.OnChangeEnabledSound -= SoundManager_OnChangeEnabledSound;
                soundManager.OnChangeEnabledMusic -= SoundManager_OnChangeEnabledMusic;
            }
            if (!ResourceManager.IsNull)
            {
                ResourceManager.Instance.OnChangeIsNoAds -= ResourceManager_OnChangeIsNoAds;
            }
            if (!PririRix.Lang.LangManager.IsNull)
            {
                PririRix.Lang.LangManager.Instance.OnChangeLanguage -= LanguageManager_OnChangeLanguage;
            }

            // Without this stop, the loop would keep polling the button while the popup is
            // disabled.
            if (coroutineUpdateGPGBtn != null)
            {
                StopCoroutine(coroutineUpdateGPGBtn);
            }
        }

        IEnumerator UpdateGPGBtnCoroutine()
        {
            // Runs until stopped by OnEnable or OnDisable. Sign-in state is polled because no
            // authentication-change event is subscribed to here.
            while (true)
            {
                UpdateGPGBtn();

                yield return new WaitForSeconds(0.5f);
            }
        }

        void LanguageManager_OnChangeLanguage(PririRix.Lang.LangManager thisLanguageManager)
        {
            UpdateGPGBtn();
        }

        void SoundManager_OnChangeEnabledSound(bool value)
        {
            // True shows the on sprite and false the off sprite; the music handler below works the
            // same way.
            soundButtonImage.sprite = (value) ? soundOnSprite : soundOffSprite;
        }

        void SoundManager_OnChangeEnabledMusic(bool value)
        {
            musicButtonImage.sprite = (value) ? musicOnSprite : musicOffSprite;
        }

        void ResourceManager_OnChangeIsNoAds(bool value)
        {
            // When no-ads is owned, the button stops taking clicks and its text takes the disabled
            // color. For example, value true gives interactable false and disableColorIsNoAds.
            isNoAdsButton.interactable = !value;
            isNoAdsText.color = (value) ? disableColorIsNoAds : activeColorIsNoAds;
        }

        public void ClickGPGSign()
        {
            // When offline, only the message is shown. When online, the click toggles: signed in
            // means sign out, otherwise sign in. Either way the callback's result is ignored and
            // the button is simply redrawn.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, PririRix.Lang.LangManager.Instance.Get("NoInternetConnection"), delegate
                {
                    uiContoller.AnimHideMessagePopup();
                }, delegate
                {
                    uiContoller.AnimHideMessagePopup();
                });
                uiContoller.AnimShowMessagePopup();
            }
            else
            {
                if (GameServicesIntegration.Instance.IsAuthenticated)
                {
                    // Click sign out
                    GameServicesIntegration.Instance.SignOut((bool isResult) =>
                    {
                        UpdateGPGBtn();
                    });
                }
                else
                {
                    // Click sign in
                    GameServicesIntegration.Instance.SignIn((bool isResult) =>
                    {
                        UpdateGPGBtn();
                    });
                }
            }
        }

        public void UpdateGPGBtn()
        {
            // The label names the action the next click will take: signed in shows the
            // "GPGSignOut" text, signed out shows "GPGSignIn".
            gpgText.text = (GameServicesIntegration.Instance.IsAuthenticated) ? PririRix.Lang.LangManager.Instance.Get("GPGSignOut") : PririRix.Lang.LangManager.Instance.Get("GPGSignIn");
            // The icon follows the same rule in reverse: authenticated uses the deactive icon,
            // unauthenticated the active one.
            gpgIcon.sprite = (GameServicesIntegration.Instance.IsAuthenticated) ? gpgDeactiveIcon : gpgActiveIcon;
        }

        public void BuyRemoveAds()
        {
            // If no-ads is already owned, the click plays only the negative sound. Otherwise the
            // click sound plays before the network check, so an offline click still gets it.
            if (ResourceManager.Instance.IsNoAds)
            {
                soundManager.PlaySound("UINegativeClick");
            }
            else
            {
                soundManager.PlaySound("UIClick");

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, PririRix.Lang.LangManager.Instance.Get("NoInternetConnection"), delegate
                    {
                        uiContoller.AnimHideMessagePopup();
                    }, delegate
                    {
                        uiContoller.AnimHideMessagePopup();
                    });
                    uiContoller.AnimShowMessagePopup();
                }
                else
                {
                    purchaser.BuyRemoveAds();
                }
            }
        }

        public void RestorePurchases()
        {
            // Ignores clicks within 0.5 seconds of the last accepted one. For example, after a
            // click at 10.0, a click at 10.3 does nothing and one at 10.6 goes through. Every
            // accepted click resets the timer, even one that only plays the negative sound.
            if (latestClickRestore + 0.5f < Time.time)
            {
                // This PlayerPrefs flag is written to 1 by IAP_OnRestorePurchasesComplete. Once it
                // is set, restore only plays the negative sound.
                if (PlayerPrefs.GetInt("IS_ALREADY_RESTORE", 0) == 1)
                {
                    soundManager.PlaySound("UINegativeClick");
                }
                else
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, PririRix.Lang.LangManager.Instance.Get("NoInternetConnection"), delegate
                        {
                            uiContoller.AnimHideMessagePopup();
                        }, delegate
                        {
                            uiContoller.AnimHideMessagePopup();
                        });
                        uiContoller.AnimShowMessagePopup();
                    }
                    else
                    {
                        purchaser.RestorePurchases();
                    }

                    // Plays after either the offline popup or the restore request.
                    soundManager.PlaySound("UIClick");
                }

                latestClickRestore = Time.time;
            }
        }

        /// <summary>
        /// Shows a success or nothing-to-restore message depending on the result. The flag is set
        /// in both cases, so after any completed attempt further restore clicks are refused.
        /// </summary>
        void IAP_OnRestorePurchasesComplete(bool result)
        {
            if (result)
            {
                uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, PririRix.Lang.LangManager.Instance.Get("RestoredSuccessfully"), delegate
                {
                    uiContoller.AnimHideMessagePopup();
                }, delegate
                {
                    uiContoller.AnimHideMessagePopup();
                });
                uiContoller.AnimShowMessagePopup();
            }
            else
            {
                uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, PririRix.Lang.LangManager.Instance.Get("NoPreviouslyMadePurchases"), delegate
                {
                    uiContoller.AnimHideMessagePopup();
                }, delegate
                {
                    uiContoller.AnimHideMessagePopup();
                });
                uiContoller.AnimShowMessagePopup();
            }

            // PlayerPrefs keeps the flag across sessions.
            PlayerPrefs.SetInt("IS_ALREADY_RESTORE", 1);
            UpdateRestorePurchasesBtn();
        }

        void UpdateRestorePurchasesBtn()
        {
            // The button is tinted with the disabled color once a restore has completed, and with
            // the active color before that.
            if (PlayerPrefs.GetInt("IS_ALREADY_RESTORE", 0) == 1)
            {
                restorePurchasesButton.image.color = disableColorRestorePurchases;
            }
            else
            {
                restorePurchasesButton.image.color = activeColorRestorePurchases;
            }
        }

        public void ShowLeaderboard()
        {
            // Same offline gate as the other network actions. The achievements button below
            // follows the same pattern.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, PririRix.Lang.LangManager.Instance.Get("NoInternetConnection"), delegate
                {
                    uiContoller.AnimHideMessagePopup();
                }, delegate
                {
                    uiContoller.AnimHideMessagePopup();
                });
                uiContoller.AnimShowMessagePopup();
            }
            else
            {
                GameServicesIntegration.Instance.ShowLeaderboards();
            }
        }

        public void ShowAchievements()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, PririRix.Lang.LangManager.Instance.Get("NoInternetConnection"), delegate
                {
                    uiContoller.AnimHideMessagePopup();
                }, delegate
                {
                    uiContoller.AnimHideMessagePopup();
                });
                uiContoller.AnimShowMessagePopup();
            }
            else
            {
                GameServicesIntegration.Instance.ShowAchievements();
            }
        }

        public void TermsOfUse()
        {
            Application.OpenURL("https://publisher.example/terms_of_use_none_multiview.html");
        }

        public void PrivacyPolicy()
        {
            Application.OpenURL("https://publisher.example/privacy_policy_none_multiview.html");
        }
    }
}
