/*
 * Shows the current mission as a compact badge with a title, a "current/target" label and a fill
 * bar. When the mission's progress changes or it completes, a 2.5 s DOTween sequence widens the
 * badge, animates the fill and rolls a number from the last shown value to the new one, then
 * shrinks the badge back. fillProgressStart carries that last shown value from one event to the
 * next. On completion, the Missions screen opens once the animation has finished. Handlers are
 * attached to the mission object that is current when the widget is enabled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using PririRix.Lang;

namespace net.priririx.lines2k.UI
{
    using Assets.Scripts.Synonia;

    public class UISmallMissions : MonoBehaviour
    {
        [SerializeField] GameManager game;
        [SerializeField] Assets.Scripts.Synonia.Data.SoundManager sound;
        [SerializeField] UIController uiController;
        [SerializeField] RectTransform innerRect;
        [SerializeField] RectTransform activeState;
        [SerializeField] RectTransform notActiveState;
        [SerializeField] Image activeIcon;
        [SerializeField] Text time;
        [SerializeField] Text progressText;
        [SerializeField] RectTransform fillProgressRectTr;
        [SerializeField] Image fillProgressImage;
        [SerializeField] Text fillProgressText;
        [SerializeField] Text title;

        ResourceManager rm;
        Sequence animSq;
        /// <summary>
        /// The value of Current that the fill label last showed. The rolling number in Anim counts
        /// up from it, and it is then set to the new Current.
        /// </summary>
        int fillProgressStart;
        private void Awake()
        {
            rm = ResourceManager.Instance;
        }
        private void OnEnable()
        {
            rm.Mission.CurrentMission.OnUpdateCurrent += Mission_OnUpdateCurrent;
            rm.Mission.CurrentMission.OnNewGenerated += Mission_OnNewGenerated;
            rm.Mission.CurrentMission.OnLoadFromJson += Mission_OnLoadFromJson;
            rm.Mission.CurrentMission.OnCompleted += Mission_OnCompleted;
            rm.Mission.CurrentMission.OnReset += Mission_OnReset;

            // Fills the labels and bar straight away from the current mission, then puts the
            // layout into its collapsed form, so every enable starts from that layout whatever the
            // last animation left behind.
            Mission_OnNewGenerated(rm.Mission.CurrentMission);
            ResetAnimValues();
        }
        private void OnDisable()
        {
            if (!ResourceManager.IsNull)
            {
                rm.Mission.CurrentMission.OnUpdateCurrent -= Mission_OnUpdateCurrent;
                rm.Mission.CurrentMission.OnNewGenerated -= Mission_OnNewGenerated;
                rm.Mission.CurrentMission.OnLoadFromJson -= Mission_OnLoadFromJson;
                rm.Mission.CurrentMission.OnCompleted -= Mission_OnCompleted;
                rm.Mission.CurrentMission.OnReset -= Mission_OnReset;
            }
        }

        private void Mission_OnUpdateCurrent(Mission mission)
        {
            // Kills a running sequence so that Anim, which builds only when none is playing,
            // builds a new one. The new tweens start from wherever the killed ones left the
            // layout.
            if (animSq != null && animSq.IsPlaying())
            {
                animSq.Kill();
            }
            Anim(mission);
        }
        private void Mission_OnReset(Mission mission)
        {
            // Id is zero-based, so Id 0 shows as "Mission 1". The number comes from
            // rm.Mission.CurrentMission, not from the argument.
            title.text = LangManager.Instance.Get("Mission") + " " + (rm.Mission.CurrentMission.Id + 1);
            progressText.text = mission.Current.ToString() + "/" + mission.Target.ToString();
            fillProgressText.text = mission.Current.ToString() + "/" + mission.Target.ToString();
            fillProgressImage.fillAmount = mission.NormalizeProgress;

            // Resetting this makes the next roll start from the reset value rather than from the
            // old progress.
            fillProgressStart = mission.Current;
        }
        private void Mission_OnNewGenerated(Mission mission)
        {
            // Sets the same title, labels, fill and fillProgressStart as Mission_OnReset, with no
            // animation.
            title.text = LangManager.Instance.Get("Mission") + " " + (rm.Mission.CurrentMission.Id + 1);
            progressText.text = mission.Current.ToString() + "/" + mission.Target.ToString();
            fillProgressText.text = mission.Current.ToString() + "/" + mission.Target.ToString();
            fillProgressImage.fillAmount = mission.NormalizeProgress;

            fillProgressStart = mission.Current;
        }
        private void Mission_OnLoadFromJson(Mission mission)
        {
            // Same refresh as Mission_OnReset, applied after the mission is loaded.
            title.text = LangManager.Instance.Get("Mission") + " " + (rm.Mission.CurrentMission.Id + 1);
            progressText.text = mission.Current.ToString() + "/" + mission.Target.ToString();
            fillProgressText.text = mission.Current.ToString() + "/" + mission.Target.ToString();
            fillProgressImage.fillAmount = mission.NormalizeProgress;

            fillProgressStart = mission.Current;
        }

        void Anim(Mission mission)
        {
            // Nothing is built while a sequence is still playing, so callers kill the running one
            // first to get a fresh animation.
            if (animSq == null || !animSq.IsPlaying())
            {
                animSq = DOTween.Sequence();
                // From 0 to 0.5 s the badge widens from 212 to 390, and the icon, title, label and
                // bar move into the expanded layout.
                animSq.Insert(0f, innerRect.DOSizeDelta(new Vector2(390, innerRect.sizeDelta.y), 0.5f));
                animSq.Insert(0f, progressText.rectTransform.DOAnchorPosY(-78f, 0.5f));
                animSq.Insert(0f, activeIcon.rectTransform.DOAnchorPos(new Vector2(110, -10), 0.5f));
                animSq.Insert(0f, activeIcon.rectTransform.DOSizeDelta(new Vector2(64, 64), 0.5f));
                animSq.Insert(0f, fillProgressRectTr.DOAnchorPosY(-30f, 0.5f));
                animSq.Insert(0f, title.rectTransform.DOAnchorPosY(8, 0.5f));

                // From 0.5 s the fill eases to NormalizeProgress over 1 s while the label rolls
                // over the same second. For example, going from 3 to 5 of 10, the label rolls from
                // "3 / 10" to "5 / 10".
                animSq.Insert(0.5f, fillProgressImage.DOFillAmount(mission.NormalizeProgress, 1f));
                animSq.InsertCallback(0.5f, () =>
                {
                    progressText.text = mission.Current.ToString() + "/" + mission.Target.ToString();
                    StartCoroutine(Helpers.AnimRouletteNumberText(fillProgressText, fillProgressStart, mission.Current, 1f, 0, null, "{0} / " + mission.Target.ToString()));
                    fillProgressStart = mission.Current;
                });

                // From 2 s to 2.5 s every element returns to the collapsed values that
                // ResetAnimValues also sets.
                animSq.Insert(2f, innerRect.DOSizeDelta(new Vector2(212, innerRect.sizeDelta.y), 0.5f));
                animSq.Insert(2f, progressText.rectTransform.DOAnchorPosY(-50f, 0.5f));
                animSq.Insert(2f, activeIcon.rectTransform.DOAnchorPos(new Vector2(0, 0), 0.5f));
                animSq.Insert(2f, activeIcon.rectTransform.DOSizeDelta(new Vector2(72, 72), 0.5f));
                animSq.Insert(2f, fillProgressRectTr.DOAnchorPosY(-80f, 0.5f));
                animSq.Insert(2f, title.rectTransform.DOAnchorPosY(70, 0.5f));
            }
        }
        void ResetAnimValues()
        {
            // The collapsed layout is width 212, the icon at the origin at 72 by 72, the label at
            // y -50, the bar at y -80 and the title at y 70.
            innerRect.sizeDelta = new Vector2(212, innerRect.sizeDelta.y);
            progressText.rectTransform.anchoredPosition = new Vector2(progressText.rectTransform.anchoredPosition.x, -50);
            activeIcon.rectTransform.anchoredPosition = Vector2.zero;
            activeIcon.rectTransform.sizeDelta = new Vector2(72, 72);
            fillProgressRectTr.anchoredPosition = new Vector2(fillProgressRectTr.anchoredPosition.x, -80);
            title.rectTransform.anchoredPosition = new Vector2(title.rectTransform.anchoredPosition.x, 70);
        }
        void Mission_OnCompleted(Mission mission)
        {
            if (animSq != null && animSq.IsPlaying())
            {
                animSq.Kill();
            }
            Anim(mission);

            // The 2.5 s delay matches the sequence length, so the Missions screen opens after the
            // badge has collapsed. It is skipped if that screen or the NoMoreMoves state is
            // already showing.
            DOVirtual.DelayedCall(2.5f, () =>
            {
                if (game.GetGameState() != GameState.Missions && game.GetGameState() != GameState.NoMoreMoves)
                    game.SetGameState(GameState.Missions);
            });
        }

        public void Click()
        {
            // These are the same guards as the daily quest button: game over blocks the click only
            // in the Game state, and nothing opens before uiController reports IsAlreadyLaunch.
            if (game.IsGameOver && game.GetGameState() == GameState.Game)
            {
                sound.PlaySound("UINegativeClick");
                return;
            }
            if (!uiController.IsAlreadyLaunch)
            {
                sound.PlaySound("UINegativeClick");
                return;
            }

            game.SetGameState(GameState.Missions);
            sound.PlaySound("UIClick");
        }
    }
}
