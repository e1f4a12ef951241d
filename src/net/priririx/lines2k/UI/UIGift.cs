/*
 * Runs the gift popup: the player opens a gift to see its star count, may watch a rewarded video
 * for an extra reward, then collects. ClickGetGift plays the shake animation that swaps the gift
 * view for the rewarded view. ClickRwd shows the video and calls rm.Gift.Reward when it completes.
 * ClickOk schedules rm.Gift.Use, flies a star to the top counter and returns to the previous game
 * state. Two shared flags stop the gift from being opened twice or the video reward from being
 * granted twice, until ClickOk resets them.
 */
using DG.Tweening;
using System;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Data;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UIGift : UIPopup
    {
        [SerializeField] GameManager game;
        [SerializeField] SoundManager sound;
        [Header("GIFT")]
        [SerializeField] CanvasGroup gift;
        [SerializeField] RectTransform giftIcon;
        [Header("REWARDED")]
        [SerializeField] CanvasGroup rewarded;
        [SerializeField] ParticleSystem boom;
        [SerializeField] Text rewardedStars;
        [SerializeField] Button rwdBtn;
        [SerializeField] Button getBtn;

        
        [SerializeField] GameObject animStarGameObject;
        [SerializeField] RectTransform topStarIcon;
        

        ResourceManager rm;
        /// <summary>
        /// Set once the gift is opened. While it is true, re-enabling the popup keeps the rewarded
        /// view instead of showing the closed gift again.
        /// </summary>
        bool isAlreadyClickOpenGift = false;
        /// <summary>
        /// Set after a completed video reward; it keeps the video button disabled on later enables
        /// until ClickOk.
        /// </summary>
        bool isAlreadyReward = false;

        void Awake()
        {
            rm = ResourceManager.Instance;
        }

        void OnEnable()
        {
            // sadece bir kere hediyeye tiklayip acilsin.
            if (!isAlreadyClickOpenGift)
            {
                rewarded.gameObject.SetActive(false);
                gift.alpha = 1;
                gift.gameObject.SetActive(true);
            }

            // oduml sadece bir kez
            if (!isAlreadyReward)
            {
                // The video button is usable only when no video reward has been granted and an ad
                // is ready. An impression is logged only if the rewarded view is already on
                // screen.
                rwdBtn.interactable = PublishingService.Instance.IsRewardedVideoReady();

                if (PublishingService.Instance.IsRewardedVideoReady() && rewarded.gameObject.activeSelf)
                {
                    GameAnalytics.Instance.TrackRVImpression("GIFT");
                }
            }
            else
            {
                rwdBtn.interactable = false;
            }

            GameAnalytics.Instance.TrackGiftPopupOpened();
        }

        public void ClickGetGift()
        {
            // Opening needs rm.Gift.IsAvailable and is ignored after the first click, so repeated
            // taps during the animation do nothing.
            if (!isAlreadyClickOpenGift && rm.Gift.IsAvailable)
            {
                isAlreadyClickOpenGift = true;
                AnimOpenGift(() =>
                {
                });
            }
        }

        public void ClickOk()
        {
            // Gift.Use runs half a second later while the star animation starts now. Both flags
            // are reset so the next gift starts closed and can be rewarded again.
            DOVirtual.DelayedCall(0.5f, rm.Gift.Use);
            AnimCollectStars();
            game.ChangePrevGameState();

            isAlreadyClickOpenGift = false;
            isAlreadyReward = false;

            GameAnalytics.Instance.TrackGiftCoinsCollected();
        }

        public void ClickRwd()
        {
            if (rwdBtn.interactable && PublishingService.Instance.IsRewardedVideoReady())
            {
                GameAnalytics.Instance.TrackRV("GIFT");

                // The button is disabled right after the request, before this callback runs. If
                // the video is not completed, nothing is granted and the button stays off until
                // the popup is enabled again.
                PublishingService.Instance.ShowRewardedVideo((isComplete) =>
                {
                    if (isComplete)
                    {
                        rm.Gift.Reward();
                        rewardedStars.text = rm.Gift.ReceivedStars.ToString();
                        sound.PlaySound("MatchNewNumber");
                        isAlreadyReward = true;
                        
                        GameAnalytics.Instance.TrackRVComplete("GIFT");
                        GameAnalytics.Instance.TrackGiftOneMoreClick();
                    }
                });
                
                rwdBtn.interactable = false;
            }
        }
    
        /// <summary>
        /// The shake swings side to side with angles growing from 1 to 12 degrees, lasting 0.1 plus
        /// twelve 0.2 second steps, 2.5 seconds in all. That matches the 2.5 second scale-up
        /// inserted at 0 and the 0.1 second fade inserted at 2.4, so the gift is fully faded when
        /// OnComplete shows the rewarded view.
        /// </summary>
        private void AnimOpenGift(Action afterCompleted)
        {
            // 1)  Diger animasyon devam ederken, hediyeyi sagdan sola hizlca sallayalim
            DOTween.Sequence()
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 1), 0.1f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, -1), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 3), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, -3), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 5), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, -5), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 7), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, -7), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 9), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, -9), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 12), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, -12), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 0), 0.2f))
                .Insert(0, giftIcon.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 2.5f))
                .Insert(2.4f, gift.DOFade(0, 0.1f))
                .OnComplete(() =>
                {
                    // Oduli goster
                    rewardedStars.text = rm.Gift.ReceivedStars.ToString();
                    gift.gameObject.SetActive(false);
                    rewarded.alpha = 1;
                    rewarded.gameObject.SetActive(true);
                    boom.Play();
                    
                    sound.PlaySound("MatchNewNumber"); // ses bas

                    // The collect button stays hidden for 2 seconds after the reveal; the true
                    // argument makes that delay use unscaled time.
                    getBtn.gameObject.SetActive(false);

                    DOVirtual.DelayedCall(2, () =>
                    {
                        getBtn.gameObject.SetActive(true);
                    },true);

                    if (PublishingService.Instance.IsRewardedVideoReady() && rewarded.gameObject.activeSelf)
                    {
                        GameAnalytics.Instance.TrackRVImpression("GIFT");
                    }

                    if (afterCompleted != null)
                    {
                        afterCompleted();
                    }
                });
        }
    
        /// <summary>
        /// Spawns a pooled star at the world origin and runs two sequences on it at once. The scale
        /// track shrinks, holds, then drops within 0.5 seconds. The move track drifts one unit left
        /// and up in 0.5 seconds, flies to topStarIcon in another 0.5 seconds, then returns the
        /// object to the pool.
        /// </summary>
        private void AnimCollectStars()
        {
            // yildiz uco dogru ucar ve bitince yok olur

            // 1) grid animasyonunda ortaya kucuk bir yildiz olusur ve once kiyisindan yukari gelir
            
            GameObject starGridObject = TrashMan.spawn(animStarGameObject, new Vector3(), new Quaternion());
            starGridObject.transform.position = new Vector3(0, 0, 0); // ortada olsun.
            
            DOTween.Sequence()
                .Append(starGridObject.transform.DOScale(0.2f, 0.1f)) // 1'den 0.2'ye kucult
                .Append(starGridObject.transform.DOScale(0.2f, 0.3f)) // sabir
                .Append(starGridObject.transform.DOScale(0.15f, 0.1f)); // hizla kayboldu (yok oldu)

            // 3)
            DOTween.Sequence()
                .Append(starGridObject.transform.DOMove(starGridObject.transform.position - new Vector3(1, -1, 0), 0.5f)) //birazcik sola, yukari
                .SetEase(Ease.OutSine)
                .Append(starGridObject.transform.DOMove(topStarIcon.transform.position, 0.5f)) // top yildiza varsin
                .OnComplete(()=>TrashMan.despawn(starGridObject));
        }
    }
}
