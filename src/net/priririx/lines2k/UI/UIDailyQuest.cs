/*
 * Shows the daily word quest popup: while the manager's quest is Open or Reward it builds one
 * UILetter per character of the current word and marks which ones are opened, and in any other
 * state it shows a countdown and a rewarded-video button to unlock a word early. Enabling
 * subscribes to the manager's OnUpdateTime and OnOpenedWord events and redraws; disabling
 * unsubscribes. Each time tick re-runs UpdateLetters. A completed video only sets a flag, and
 * Update turns that flag into a new-word request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PririRix.Lang;

namespace net.priririx.lines2k.UI
{
    public class UIDailyQuest : UIPopup
    {
        [SerializeField] private UILetter template;
        [SerializeField] private Transform lettersParent;
        [Header("Exist word")]
        [SerializeField] private RectTransform existWordPanel;
        [SerializeField] private Button getBtn;
        [SerializeField] private ParticleSystem boom;

        [Header("Not available word")]
        [SerializeField] private RectTransform wordNotAvailablePanel;
        [SerializeField] private Text timer;
        [SerializeField] private Button unlockNowForRwdBtn;
        [SerializeField] private RectTransform unlockNowPanel;

        private List<UILetter> letters;
        private ResourceManager rm;
        /// <summary>
        /// Word the letters were last built for. Unity runs OnEnable before Start, so on the first
        /// enable this is still empty, any non-empty manager word differs from it, and
        /// UpdateLetters builds the letters; Start then stores the same word.
        /// </summary>
        private string currentWord = string.Empty;
        /// <summary>
        /// Set in the rewarded-video callback and consumed by Update, so the new word is requested
        /// from the frame loop. Update runs only while the popup is enabled, so a flag set while it
        /// is hidden waits until it is shown again.
        /// </summary>
        private bool isNeedGenerateNewWord;
        
        private void Awake()
        {
            rm = ResourceManager.Instance;
        }

        private void Start()
        {
            currentWord = rm.DailyQuest.CurrentWord;
        }

        private void Update()
        {
            if(isNeedGenerateNewWord)
            {
                rm.DailyQuest.GenerateNewWord(DailyQuestManager.GenerateType.RV);
                isNeedGenerateNewWord = false;
            }
        }

        private void OnEnable()
        {
            // This is the only place the unlock button is turned back on after UnlockNow disables
            // it, and only when a video can be shown right now.
            var isRvReady = PublishingService.Instance.IsRewardedVideoReady();
            unlockNowForRwdBtn.interactable = isRvReady ? true : false;
            var wasWordNotAvailable = wordNotAvailablePanel.gameObject.activeSelf;
            UpdateLetters();
            rm.DailyQuest.OnUpdateTime += DailyQuestManager_OnUpdateTime;
            rm.DailyQuest.OnOpenedWord += DailyQuestManager_OnOpenedWord;

            // An impression is counted only when the unlock button is both usable and actually
            // visible, and once: a switch to that panel in UpdateLetters has counted it already.
            if(isRvReady && wasWordNotAvailable && wordNotAvailablePanel.gameObject.activeSelf)
                GameAnalytics.Instance.TrackRVImpression("DAILY_QUEST_UNLOCK_NOW");
            UpdateColors();
        }

        private void OnDisable()
        {
            if(!ResourceManager.IsNull)
            {
                rm.DailyQuest.OnUpdateTime -= DailyQuestManager_OnUpdateTime;
                rm.DailyQuest.OnOpenedWord -= DailyQuestManager_OnOpenedWord;
            }
        }

        private void DailyQuestManager_OnOpenedWord(string obj)
        {
        }

        private void DailyQuestManager_OnUpdateTime()
        {
            UpdateLetters();
        }

        /// <summary>
        /// The first argument is whether status index i is '1'. The second is true only for index
        /// opened - 1: with opened = 3, letters[2] gets true and every other letter gets false, and
        /// with opened = 0 no letter gets true.
        /// </summary>
        private void UpdateColors()
        {
            var opened = rm.DailyQuest.GetOpenLettersCount();
            for(int i=0; i<letters.Count; i++)
            {
                if(opened == i + 1)
                {
                    letters[i].SetActive(rm.DailyQuest.CurrentWordStatus[i].Equals('1'), true);
                }
                else
                {
                    letters[i].SetActive(rm.DailyQuest.CurrentWordStatus[i].Equals('1'), false);
                }
            }
        }

        private void UpdateLetters()
        {
            if (letters == null)
                letters = new List<UILetter>();

            if (rm.DailyQuest.State == DailyQuestState.Open || rm.DailyQuest.State == DailyQuestState.Reward)
            {
                existWordPanel.gameObject.SetActive(true);
                wordNotAvailablePanel.gameObject.SetActive(false);

                var newWord = rm.DailyQuest.CurrentWord;

                // Letters are rebuilt only when the word changes, so ticks that keep the same word
                // keep the existing letter objects. The old objects are destroyed before the list
                // is cleared.
                if(!currentWord.Equals(newWord))
                {
                    for(int i=0; i<letters.Count; i++)
                    {
                        Destroy(letters[i].gameObject);
                    }
                    letters.Clear();
                    
                    for(int i=0; i<newWord.Length; i++)
                    {
                        var go = Instantiate(template.gameObject);
                        go.transform.SetParent(lettersParent, false);
                        var letter = go.GetComponent<UILetter>();
                        letter.Set(newWord[i], rm.DailyQuest.CurrentWordStatus[i].Equals('1'));
                        letters.Add(letter);
                    }
                }
                currentWord = newWord;
                getBtn.gameObject.SetActive(rm.DailyQuest.State == DailyQuestState.Reward);
            }
            else
            {
                // The slide-in runs only when switching away from the word panel. While the
                // countdown is already up, each call only rewrites the timer text below, which
                // keeps it live.
                if(existWordPanel.gameObject.activeSelf)
                {
                    existWordPanel.gameObject.SetActive(false);
                    wordNotAvailablePanel.gameObject.SetActive(true);
                    // The timer starts 500 units to the left and the unlock panel 500 units to the
                    // right. Both ease to x = 0 over one second with OutCubic.
                    timer.rectTransform.anchoredPosition = new Vector2(-500, timer.rectTransform.anchoredPosition.y);
                    timer.rectTransform.DOAnchorPosX(0, 1).SetEase(Ease.OutCubic);
                    unlockNowPanel.anchoredPosition = new Vector2(500, unlockNowPanel.anchoredPosition.y);
                    unlockNowPanel.DOAnchorPosX(0, 1).SetEase(Ease.OutCubic);
                    if(unlockNowForRwdBtn.interactable && wordNotAvailablePanel.gameObject.activeSelf)
                        GameAnalytics.Instance.TrackRVImpression("DAILY_QUEST_UNLOCK_NOW");
                }
                timer.text = LangManager.Instance.Get("NewWord") + ": " + rm.DailyQuest.PrintTime;
            }
        }

        public void GetReward()
        {
            boom.gameObject.SetActive(true);
            boom.Play();
            // UpdateLetters then redraws from the manager's new state, and the get button stays
            // visible only if that state is still Reward.
            rm.DailyQuest.GetReward();
            UpdateLetters();
        }

        public void UnlockNow()
        {
            if(unlockNowForRwdBtn.interactable && PublishingService.Instance.IsRewardedVideoReady())
            {
                GameAnalytics.Instance.TrackRV("DAILY_QUEST_UNLOCK_NOW");
                PublishingService.Instance.ShowRewardedVideo(isComplete =>
                {
                    if (isComplete)
                    {
                        isNeedGenerateNewWord = true;
                        GameAnalytics.Instance.TrackRVComplete("DAILY_QUEST_UNLOCK_NOW");
                        GameAnalytics.Instance.TrackWordChallengeUnlockNowClick();
                    }
                });
                // Disabled as soon as the video starts, whatever its outcome, so repeated taps
                // cannot start another video until OnEnable re-enables the button.
                unlockNowForRwdBtn.interactable = false;
            }
        }
    }
}
