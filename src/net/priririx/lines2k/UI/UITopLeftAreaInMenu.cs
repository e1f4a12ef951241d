/*
 * Decides what the top-left button shows: the daily gift panel when ResourceManager.Instance.Gift
 * is available, else the mission panel when a mission is available, else nothing. Gift events
 * re-run that choice, while mission events only refresh the "current/target" label. The click
 * handler opens the screen of whichever panel is active and reports which button was used to
 * GameAnalytics.
 */
using Assets.Scripts.Synonia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UITopLeftAreaInMenu : MonoBehaviour
    {
        [SerializeField] GameManager game;
        [SerializeField] Assets.Scripts.Synonia.Data.SoundManager sound;
        [SerializeField] RectTransform innerRect;
        [SerializeField] RectTransform missionPanel;
        [SerializeField] RectTransform dailyGiftPanel;
        [SerializeField] Text progressText;

        ResourceManager rm;
        Sequence animSq;

        private void Awake()
        {
            rm = ResourceManager.Instance;
        }
        private void OnEnable()
        {
            rm.Mission.CurrentMission.OnUpdateCurrent += Mission_OnUpdateCurrent;
            rm.Mission.CurrentMission.OnNewGenerated += Mission_OnNewGenerated;
            rm.Mission.CurrentMission.OnLoadFromJson += Mission_OnLoadFromJson;
            rm.Mission.CurrentMission.OnReset += Mission_OnReset;
            rm.Gift.OnUpdateTime += Gift_OnUpdateTime;
            rm.Gift.OnUsedGift += Gift_OnUsedGift;

            // The label and the visible panel are set once on enable, because the events only
            // report later changes.
            Mission_OnNewGenerated(rm.Mission.CurrentMission);
            UpdateState();
        }
        private void OnDisable()
        {
            if (!ResourceManager.IsNull)
            {
                rm.Mission.CurrentMission.OnUpdateCurrent -= Mission_OnUpdateCurrent;
                rm.Mission.CurrentMission.OnNewGenerated -= Mission_OnNewGenerated;
                rm.Mission.CurrentMission.OnLoadFromJson -= Mission_OnLoadFromJson;
                rm.Mission.CurrentMission.OnReset -= Mission_OnReset;
                rm.Gift.OnUpdateTime -= Gift_OnUpdateTime;
                rm.Gift.OnUsedGift -= Gift_OnUsedGift;
            }
        }

        void UpdateState()
        {
            // The gift wins when both are available. When neither is, the whole inner area is
            // hidden and the panels keep their last states.
            if (rm.Gift.IsAvailable)
            {
                innerRect.gameObject.SetActive(true);
                missionPanel.gameObject.SetActive(false);
                dailyGiftPanel.gameObject.SetActive(true);
            }
            else if (rm.Mission.IsAvailable)
            {
                innerRect.gameObject.SetActive(true);
                missionPanel.gameObject.SetActive(true);
                dailyGiftPanel.gameObject.SetActive(false);
            }
            else
            {
                innerRect.gameObject.SetActive(false);
            }
        }

        private void Gift_OnUpdateTime()
        {
            UpdateState();
        }
        private void Gift_OnUsedGift()
        {
            UpdateState();
        }

        /// <summary>
        /// Each mission event rewrites the label the same way; for example, 4 of 10 shows "4/10".
        /// </summary>
        private void Mission_OnUpdateCurrent(Mission mission)
        {
            progressText.text = mission.Current.ToString() + "/" + mission.Target.ToString();
        }
        private void Mission_OnReset(Mission mission)
        {
            progressText.text = mission.Current.ToString() + "/" + mission.Target.ToString();
        }
        private void Mission_OnNewGenerated(Mission mission)
        {
            progressText.text = mission.Current.ToString() + "/" + mission.Target.ToString();
        }
        private void Mission_OnLoadFromJson(Mission mission)
        {
            progressText.text = mission.Current.ToString() + "/" + mission.Target.ToString();
        }

        public void Click()
        {
            // The active panel decides the target: the mission panel opens Missions, and anything
            // else opens Gift, including when the inner area is hidden.
            if (missionPanel.gameObject.activeSelf)
            {
                game.SetGameState(GameState.Missions);
                sound.PlaySound("UIClick");
                GameAnalytics.Instance.TrackMainScreenClicks("mission_button");
            }
            else
            {
                game.SetGameState(GameState.Gift);
                sound.PlaySound("UIClick");
                GameAnalytics.Instance.TrackMainScreenClicks("gift_button");
            }
        }
    }
}
