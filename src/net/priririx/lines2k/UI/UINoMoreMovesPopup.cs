/*
 * Popup shown when the board has no moves left. It offers a new game, a power-up, or undoing the
 * last move. Power-up clicks are passed to UIPowerUpPanel with a callback that resumes the game.
 * The undo panels are recomputed on enable and on every Undo.OnUpdateTime tick, showing the undo
 * steps left or, when none remain, a countdown. The last remaining undo step is offered for a
 * rewarded video; any other undo step plays an interstitial.
 */
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UINoMoreMovesPopup : UIPopup
    {
        [SerializeField] private UIPowerUpPanel uiPowerUpPanel;
        [SerializeField] private GameManager gameManager;
        [SerializeField] private UIController uiController;
        [SerializeField] private Assets.Scripts.Synonia.Grid.Grid grid;
        [SerializeField, Header("Undo panel")] private RectTransform undoStepPanel;
        [SerializeField] private Text undoCountStepText;
        [SerializeField] private GameObject undoRewardedGameObject;
        [SerializeField] private Image undoBGImage;
        [SerializeField] private RectTransform undoTimePanel;
        [SerializeField] private Text undoTimeText;
        
        /// <summary>
        /// Time of the last accepted undo tap; taps within 1.5 seconds of it are ignored. For
        /// example, a tap at 10.0 is accepted, one at 11.2 is ignored, and one at 11.6 is accepted.
        /// </summary>
        private float clickLastTime;

        /// <summary>
        /// Reads the singleton on every access instead of caching it.
        /// </summary>
        private ResourceManager rm
        {
            get { return ResourceManager.Instance; }
        }

        private void OnEnable()
        {
            UpdateUndo();
            ResourceManager.Instance.Undo.OnUpdateTime += UndoManager_OnUpdateTime;
        }

        private void OnDisable()
        {
            if (!ResourceManager.IsNull)
            {
                ResourceManager.Instance.Undo.OnUpdateTime -= UndoManager_OnUpdateTime;
            }
        }

        public void ClickNewGame()
        {
            uiController.HideNoMoreMovesWindow();
            gameManager.GameOverAfterNoMoreMoves();
        }

        /// <summary>
        /// The game resumes only if UIPowerUpPanel invokes the callback.
        /// </summary>
        public void ClickX2PowerUp()
        {
            uiPowerUpPanel.ClickX2PowerUp(() => { gameManager.ContinueGameAfterNoMoreMoves(); });
        }

        public void ClickHammerPowerUp()
        {
            uiPowerUpPanel.ClickHammerPowerUp(() => { gameManager.ContinueGameAfterNoMoreMoves(); });
        }

        public void ClickShufflePowerUp()
        {
            uiPowerUpPanel.ClickShufflePowerUp(() => { gameManager.ContinueGameAfterNoMoreMoves(); });
        }

        public void ClickUndoStep()
        {
            if (Time.time - clickLastTime > 1.5f)
            {
                clickLastTime = Time.time;
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    uiController.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn,
                        LangManager.Instance.Get("NoInternetConnection"), () => { uiController.AnimHideMessagePopup(); },
                        () => { uiController.AnimHideMessagePopup(); });
                    uiController.AnimShowMessagePopup();
                }
                else if (rm.Undo.Count == 1 && PublishingService.Instance.IsRewardedVideoReady())
                {
                    GameAnalytics.Instance.TrackRV("UNDO");
                    PublishingService.Instance.ShowRewardedVideo((isComplete) =>
                    {
                        if (isComplete)
                        {
                            // Uses the undo step, adds one to CountMoves, restores the previous
                            // board, resumes play and refreshes the panels. All of this happens
                            // only after a completed video.
                            rm.Undo.UseUndo();
                            rm.CountMoves++;
                            grid.RevertToPrevState();
                            GameAnalytics.Instance.TrackRVComplete("UNDO");
                            gameManager.ContinueGameAfterNoMoreMoves();
                            UpdateUndo();
                        }
                    });
                }
                else if (rm.Undo.Count > 0)
                {
                    // The undo itself is done only inside the interstitial's callback, so nothing
                    // changes until that call invokes it.
                    PublishingService.Instance.ShowInSceneIntersitital(() =>
                    {
                        grid.RevertToPrevState();
                        rm.Undo.UseUndo();
                        rm.CountMoves++;
                        GameAnalytics.Instance.TrackInterstitial();
                        gameManager.ContinueGameAfterNoMoreMoves();
                        UpdateUndo();
                    });
                }
            }
        }

        /// <summary>
        /// Shows at most one of the two panels: the step panel while undo steps remain, or the time
        /// panel when none remain.
        /// </summary>
        private void UpdateUndo()
        {
            // With no connection or no earlier board state to go back to the undo option is hidden entirely.
            if (Application.internetReachability == NetworkReachability.NotReachable || grid.CountGridStates < 2)
            {
                undoStepPanel.gameObject.SetActive(false);
                undoTimePanel.gameObject.SetActive(false);
                return;
            }

            // With no undo steps left, the countdown text from PrintTime is shown. It is refreshed
            // on each OnUpdateTime tick.
            if (rm.Undo.Count == 0)
            {
                undoStepPanel.gameObject.SetActive(false);
                undoTimePanel.gameObject.SetActive(true);
                undoTimeText.text = rm.Undo.PrintTime;
            }
            else
            {
                undoCountStepText.text = rm.Undo.Count.ToString() + " " + LangManager.Instance.Get("StepLeft");
                // The rewarded marker appears only on the last step, matching the click handler's
                // video branch.
                undoRewardedGameObject.SetActive(rm.Undo.Count == 1);
                if (rm.Undo.Count == 1)
                {
                    // On the last step, the panel stays hidden until a video is ready. Later
                    // OnUpdateTime ticks re-run this check.
                    if (PublishingService.Instance.IsRewardedVideoReady())
                    {
                        GameAnalytics.Instance.TrackRVImpression("UNDO");
                        undoStepPanel.gameObject.SetActive(true);
                    }
                    else
                    {
                        undoStepPanel.gameObject.SetActive(false);
                    }
                }
                else
                {
                    undoStepPanel.gameObject.SetActive(true);
                }

                undoTimePanel.gameObject.SetActive(false);
            }
        }

        private void UndoManager_OnUpdateTime()
        {
            UpdateUndo();
        }
    }
}
