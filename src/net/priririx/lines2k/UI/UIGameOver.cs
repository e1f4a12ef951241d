/*
 * Runs the game-over popup. Each enable counts the score up from zero and shows the stored
 * end-of-game screenshot scaled to a fixed height. It offers a 25-star rewarded video when one is
 * ready and pulses the store button when at least 100 stars are held and some skin is locked. It
 * also shows the finished grid's highest element beside the stored best. It may open the rate-us
 * window or wiggle the home button. Its click handlers restart the game, go home, or show the
 * screenshot full screen.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.Utils;
using PririRix.Lang;
using DG.Tweening.Core;

namespace net.priririx.lines2k.UI
{
    public class UIGameOver : UIPopup
    {
        [SerializeField] private UIController uiController;
        [SerializeField] private GameManager game;
        [SerializeField] private Text currentScore;
        [SerializeField] private Text currentStars;
        [SerializeField] private Image screenshotImage;
        [SerializeField] private Button rwdAddStarsBtn;
        [SerializeField] private Image rwdStarsIcon;
        [SerializeField] private Button storeBtn;
        [SerializeField] private RectTransform storeBtnRectTr;
        [SerializeField] private GameSkins gameSkins;
        [SerializeField] private RectTransform rootLastNum;
        [SerializeField] private RectTransform rootBestNum;

        [SerializeField]
        private RectTransform homeRectTr;

        [Header("Screenshot")]
        [SerializeField]
        private Image fullScreenshotRect;
        [SerializeField]
        private Image fullScreenshotImage;

        /// <summary>
        /// Rebuilt from GameManager.CurrTextureScreenshot on each enable after the previous one is
        /// destroyed. The full-screen view reuses it.
        /// </summary>
        private Sprite screenshotSprite;
        private Tweener storeBtnTweener;
        private UIGridItem uiGridItemLast;
        private UIGridItem uiGridItemBest;

        public bool IsShowFullscreenshot { get { return fullScreenshotRect.gameObject.activeSelf; } }

        private void Start()
        {
            var seq = DOTween.Sequence();
            seq.Append(homeRectTr.DOLocalRotate(new Vector3(0, 0, 3), 0.15f));
            seq.Append(homeRectTr.DOLocalRotate(new Vector3(0, 0, -3), 0.3f));
            seq.Append(homeRectTr.DOLocalRotate(new Vector3(0, 0, 1), 0.15f));
            seq.Append(homeRectTr.DOLocalRotate(new Vector3(0, 0, 0), 0.1f));
            seq.Append(homeRectTr.DOLocalRotate(new Vector3(0, 0, 0), 1.2f));
            seq.SetLoops(-1, LoopType.Restart);
            seq.Pause();
        }

        /// <summary>
        /// Looping wiggle of the home button, created in OnEnable and killed in OnDisable.
        /// </summary>
        Sequence animSq;

        private void OnEnable()
        {   
            currentScore.text =  "0";
            currentScore.rectTransform.DOScale(1.2f, 0.3f).SetDelay(0.5f);
            Debug.Log("CURRENT SCORE: " + ResourceManager.Instance.CurrentScore);
            // The coroutine is started on this component, so deactivating the popup stops the
            // count-up.
            StartCoroutine(Helpers.AnimRouletteNumberText(currentScore, 0, ResourceManager.Instance.CurrentScore, 1, 0.5f));

            if(GameManager.CurrTextureScreenshot != null)
            {
                if (screenshotSprite != null) Destroy(screenshotSprite);
                screenshotSprite = Sprite.Create(GameManager.CurrTextureScreenshot, Rect.MinMaxRect(0, 0, GameManager.CurrTextureScreenshot.width, GameManager.CurrTextureScreenshot.height), new Vector2(0.5f, 0.5f));
                screenshotImage.sprite = screenshotSprite;
                // The width keeps the screenshot's aspect ratio at a height of 262, then both
                // sides are scaled by 1.2, since 314.4 = 262 × 1.2. For example, a 1080×1920
                // capture gives w = 147.375 and a final size of 176.85 × 314.4.
                var w = (float)GameManager.CurrTextureScreenshot.width * 262 / (float)GameManager.CurrTextureScreenshot.height;
                screenshotImage.rectTransform.sizeDelta = new Vector2(w * 1.2f, 314.4f);
            }

            if (PublishingService.Instance.IsRewardedVideoReady())
            {
                rwdAddStarsBtn.interactable = true;
                // The star icon is tinted by hand to follow the button's normal or disabled
                // colour.
                rwdStarsIcon.color = rwdAddStarsBtn.colors.normalColor;
                GameAnalytics.Instance.TrackRVImpression("COINS");
            }
            else
            {
                rwdAddStarsBtn.interactable = false;
                rwdStarsIcon.color = rwdAddStarsBtn.colors.disabledColor;
            }

            UpdateStoreBtn();

            if(uiGridItemLast != null) Destroy(uiGridItemLast.gameObject);
            if (uiGridItemBest != null) Destroy(uiGridItemBest.gameObject);

            // The last number is the grid's highest element and the best number is the stored
            // best, both drawn with the first skin.
            var num = FindObjectOfType<GridMatch>().CurrMaxElement;
            var skin = gameSkins.Skins[0];
            uiGridItemLast = Instantiate(skin.UIItemPrefab);
            uiGridItemLast.transform.SetParent(rootLastNum, false);
            uiGridItemLast.UpdateValues(skin, num);

            uiGridItemBest = Instantiate(skin.UIItemPrefab);
            uiGridItemBest.transform.SetParent(rootBestNum, false);
            uiGridItemBest.UpdateValues(skin, ResourceManager.Instance.BestCellNum);

            // Reaching a 512 element opens the rate-us window one second later, but only while
            // RateUsValue is at most 1.
            if(num >= 512)
            {
                if (ResourceManager.Instance.RateUsValue <= 1)
                {
                    DOVirtual.DelayedCall(1.0f, uiController.ShowRateUsWindow);
                }
            }

            // The home button wiggles only while neither m4x4 nor m3x3 has a recorded best. Each
            // loop lasts 1.9 seconds: 0.7 seconds swinging through 3, -3, 1 and 0 degrees, then a
            // 1.2-second tween that holds at 0 as a pause.
            if(ResourceManager.Instance.BestCellNums[GameMode.m4x4.ToString()] == 0 &&
                ResourceManager.Instance.BestCellNums[GameMode.m3x3.ToString()] == 0)
            {
                animSq = DOTween.Sequence();
                animSq.Append(homeRectTr.DOLocalRotate(new Vector3(0, 0, 3), 0.15f));
                animSq.Append(homeRectTr.DOLocalRotate(new Vector3(0, 0, -3), 0.3f));
                animSq.Append(homeRectTr.DOLocalRotate(new Vector3(0, 0, 1), 0.15f));
                animSq.Append(homeRectTr.DOLocalRotate(new Vector3(0, 0, 0), 0.1f));
                animSq.Append(homeRectTr.DOLocalRotate(new Vector3(0, 0, 0), 1.2f));
                animSq.SetLoops(-1, LoopType.Restart);
            }
            else if(animSq != null && animSq.IsPlaying())
            {
                animSq.Kill();
                homeRectTr.localEulerAngles = Vector3.zero;
            }
        }

        private void OnDisable()
        {
            // The wiggle ends with the popup; OnEnable starts it again when it is still wanted.
            if (animSq != null) animSq.Kill();
            homeRectTr.localEulerAngles = Vector3.zero;
        }

        private string ConvertNumberToSystem(int number)
        {
            if(number < 1000)
            {
                return number.ToString();
            }
            else if(number < 1000000)
            {
                number /= 1000;
                return number + "K";
            }
            else if(number < 1000000000)
            {
                number /= 1000000;
                return number + "M";
            }
            return number.ToString();
        }

        private void UpdateStoreBtn()
        {
            // Killing the old pulse and restoring scale 1 first keeps repeated calls from stacking
            // yoyo tweens.
            if (storeBtnTweener != null)
            {
                storeBtnTweener.Kill();
                storeBtnRectTr.localScale = Vector3.one;
            }

            // Pulses between scale 1 and 1.04 every 0.4 seconds.
            if (ResourceManager.Instance.Stars >= 100 && !gameSkins.IsAllSkinsOpen())
            {
                storeBtnTweener = storeBtnRectTr.DOScale(1.04f, 0.4f).SetLoops(-1, LoopType.Yoyo);
            }
        }

        public void ClickRestartGame()
        {
            // The restart and its analytics event run in the interstitial's callback.
            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
            {
                game.Restart();
                GameAnalytics.Instance.TrackInterstitial();
            });
        }

        public void ClickHome()
        {
            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
            {
                game.SetGameState(GameState.Menu);
                GameAnalytics.Instance.TrackInterstitial();
            });
        }

        public void ClickShowRwdAd()
        {
            // Disabled before the video whatever its outcome; only the next OnEnable can enable it
            // again.
            rwdAddStarsBtn.interactable = false;
            rwdStarsIcon.color = rwdAddStarsBtn.colors.disabledColor;
            GameAnalytics.Instance.TrackRV("COINS");
            PublishingService.Instance.ShowRewardedVideo(isComplete =>
            {
                if (isComplete)
                {
                    // A completed video adds 25 stars and re-checks the store pulse. For example,
                    // 80 stars become 105 and the pulse starts.
                    ResourceManager.Instance.Stars += 25;
                    UpdateStoreBtn();
                    GameAnalytics.Instance.TrackRVComplete("COINS");
                }
            });
        }

        public void ShowFullScreenshot()
        {
            // Shows the sprite built in OnEnable. HideFullScreenshot drops only the overlay's
            // reference and keeps the sprite for the next show.
            fullScreenshotImage.sprite = screenshotSprite;
            fullScreenshotRect.gameObject.SetActive(true);
        }

        public void HideFullScreenshot()
        {
            fullScreenshotRect.gameObject.SetActive(false);
            fullScreenshotImage.sprite = null;
        }
    }
}
