/*
 * Shows the current mission in a popup: title, description, progress bar, and either skip and
 * close buttons or a reward button, depending on whether the mission is complete. Enabling the
 * popup starts a looping pulse on the reward button. It also subscribes UpdateValues to the
 * mission's OnNewGenerated event, so the view refreshes when a new mission is generated. For the
 * three match-dot mission types, the number in the description is swapped for a blank gap, and a
 * grid tile is placed over that gap once text layout has run. Skipping plays a rewarded video; on
 * completion it sets a flag, and the next Update generates the replacement mission.
 */
using Assets.Scripts.Synonia.Data;
using DG.Tweening;
using PririRix.Lang;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UIMissions : UIPopup
    {
        [SerializeField] private SoundManager sound;
        [SerializeField] private GameObject activeContent;
        [SerializeField] private TextMeshProUGUI windowTitle;
        [SerializeField] private TextMeshProUGUI missionTitle;
        [SerializeField] private Image progressFillAmount;
        [SerializeField] private Text progressText;
        [SerializeField] private Text description;
        [SerializeField] private Button skipMissionButton;
        [SerializeField] private Button getRewardButton;
        [SerializeField] private ParticleSystem boom;
        [SerializeField] private Button closeButton;
        [SerializeField] private UIGridItem gridItem;
        [SerializeField] private GameSkins skins;

        private ResourceManager rm;
        /// <summary>
        /// Set inside the ad callback and consumed in Update, so mission generation runs in the
        /// normal frame loop and not inside the ad callback.
        /// </summary>
        private bool isNeedGenerationMission;
        private Sequence animGiggleSq;
        private bool isNeedUpdateDynamicText;

        private void Awake()
        {
            rm = ResourceManager.Instance;
        }

        private void OnEnable()
        {
            // Resets the scale so a pulse that was killed mid-way on the last disable does not
            // leave the button enlarged.
            var _rt = getRewardButton.GetComponent<RectTransform>();
            _rt.localScale = Vector3.one;
            animGiggleSq = DOTween.Sequence();
            // One cycle scales the button from 1 to 1.05 over 0.3 seconds and back over 0.3
            // seconds. Loops of -1 repeat it until OnDisable kills the sequence.
            animGiggleSq.Append(_rt.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.3f));
            animGiggleSq.Append(_rt.DOScale(new Vector3(1f, 1f, 1f), 0.3f));
            animGiggleSq.SetLoops(-1, LoopType.Restart);
            // The view is filled before subscribing, so it is correct even if no new mission is
            // generated while the popup is open.
            UpdateValues(rm.Mission.CurrentMission);
            rm.Mission.CurrentMission.OnNewGenerated += UpdateValues;
        }

        private void OnDisable()
        {
            if (!ResourceManager.IsNull)
            {
                rm.Mission.CurrentMission.OnNewGenerated -= UpdateValues;
            }

            if (animGiggleSq != null)
            {
                animGiggleSq.Kill();
            }
        }

        private void Update()
        {
            if (isNeedGenerationMission)
            {
                isNeedGenerationMission = false;
                rm.Mission.GenerateNewMission(MissionsManager.UnlockType.Skipped);
            }
        }

        private IEnumerator UpdateDynamicText(Mission mission)
        {
            // String.Replace swaps every occurrence of Var1's text for a seven-space gap. For
            // example, with Var1 = 64, "Merge 64 in one line" becomes "Merge        in one line".
            string _desc = rm.Mission.CurrentMission.Description.Replace(mission.Var1.ToString(), "       ");
            description.text = _desc;
            bool _isUpdated = false;
            int count = 0;
            while (!_isUpdated)
            {
                // Waiting to the end of the frame gives the Text component a chance to lay out the
                // new string before its vertices are read.
                yield return new WaitForEndOfFrame();
                Debug.Log(
                    $"Desc LENGH: {_desc.Length}, description.cachedTextGenerator.characterCount: {description.cachedTextGenerator.characterCount}");
                // Layout counts as done only when the generator's character count is exactly one
                // more than the string length.
                if (_desc.Length + 1 == description.cachedTextGenerator.characterCount)
                {
                    int _index = description.text.IndexOf("       ");
                    if (_index >= 0)
                    {
                        // Each laid-out character has four vertices, so index*4 is the first
                        // vertex of the gap. For a gap at index 6, that is vertex 24. Dividing by
                        // pixelsPerUnit converts the position to canvas units.
                        var _pos = (Vector2)description.cachedTextGenerator.verts[_index * 4].position *
                                   (1.0f / description.pixelsPerUnit);
                        // The fixed offset of (33, 9) moves the tile from the gap's corner toward
                        // its middle.
                        gridItem.RectTr.anchoredPosition = _pos + new Vector2(33f, 9f);
                        gridItem.UpdateValues(skins.Skins[0], mission.Var1);
                        gridItem.gameObject.SetActive(true);
                        _isUpdated = true;
                    }
                }

                // Gives up after nine frames (count reaches 9 > 8). In that case the tile is
                // neither moved nor shown.
                count++;
                if (count > 8)
                {
                    _isUpdated = true;
                }
            }
        }

        private void UpdateValues(Mission mission)
        {
            // Id is zero-based, so Id 0 is shown as "Mission 1".
            missionTitle.text = LangManager.Instance.Get("Mission") + " " + (rm.Mission.CurrentMission.Id + 1);
            if (mission.Type == MissionType.MatchDotsIn1Run || mission.Type == MissionType.MatchDotsInOneLine ||
                mission.Type == MissionType.MatchDotsInTotal)
            {
                StartCoroutine(UpdateDynamicText(mission));
            }
            else
            {
                // Other mission types show the plain description and hide the tile.
                description.text = rm.Mission.CurrentMission.Description;
                gridItem.gameObject.SetActive(false);
            }

            progressFillAmount.fillAmount = rm.Mission.CurrentMission.NormalizeProgress;
            progressText.text = rm.Mission.CurrentMission.Current + " / " +
                                rm.Mission.CurrentMission.Target;

            // A completed mission shows only the reward button, so the popup cannot be closed or
            // skipped until the reward is claimed.
            if (rm.Mission.CurrentMission.IsCompleted)
            {
                windowTitle.text = LangManager.Instance.Get("MissionCompleted");
                skipMissionButton.gameObject.SetActive(false);
                closeButton.gameObject.SetActive(false);
                getRewardButton.gameObject.SetActive(true);
            }
            else
            {
                windowTitle.text = LangManager.Instance.Get("NewMission");
                skipMissionButton.gameObject.SetActive(true);
                getRewardButton.gameObject.SetActive(false);
                closeButton.gameObject.SetActive(true);
                // Ad readiness is checked only when the values are refreshed, not polled, so the
                // skip button stays as set until the next UpdateValues.
                if (PublishingService.Instance.IsRewardedVideoReady())
                {
                    skipMissionButton.interactable = true;
                    GameAnalytics.Instance.TrackRVImpression("SKIP_MISSION");
                }
                else
                {
                    skipMissionButton.interactable = false;
                }
            }
        }

        public void SkipMission()
        {
            // Disabled to stop double taps. It is set again only by the next UpdateValues.
            skipMissionButton.interactable = false;
            GameAnalytics.Instance.TrackRV("SKIP_MISSION");
            PublishingService.Instance.ShowRewardedVideo((isComplete) =>
            {
                if (isComplete)
                {
                    isNeedGenerationMission = true;
                    GameAnalytics.Instance.TrackRVComplete("SKIP_MISSION");
                    GameAnalytics.Instance.TrackMissionStartPopupClicks("rv_skip_enabled");
                }
            });
        }

        public void GetReward()
        {
            // Grants the reward, then plays the particle burst and sound as feedback.
            rm.Mission.GetReward();
            boom.Play();
            sound.PlaySound("MatchNewNumber");
            GameAnalytics.Instance.TrackMissionStartPopupClicks("coins_reward");
        }
    }
}
