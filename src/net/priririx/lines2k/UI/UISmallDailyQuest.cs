/*
 * Shows the daily quest widget: a count of opened letters out of five, or the remaining time once
 * the quest has timed out, plus a looping icon wiggle while a reward is waiting. It listens to the
 * daily quest events on ResourceManager.Instance and to game state changes between OnEnable and
 * OnDisable, and refreshes the text and visibility on each enable. The game moves to the
 * DailyQuest state unless it is over when a word opens, when the first letter opens, or on a click
 * that also requires uiController.IsAlreadyLaunch.
 */
using Assets.Scripts.Synonia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UISmallDailyQuest : MonoBehaviour
    {
        [SerializeField] GameManager game;
        [SerializeField] Assets.Scripts.Synonia.Data.SoundManager sound;
        [SerializeField] RectTransform innerRectTr;
        [SerializeField] RectTransform icon;
        [SerializeField] Text text;
        [SerializeField] UIController uiController;

        /// <summary>
        /// Cached in Awake so that OnEnable, which runs after Awake, can subscribe through it.
        /// </summary>
        ResourceManager rm;
        Sequence animSq;

        private void Awake()
        {
            rm = ResourceManager.Instance;
        }
        private void Start()
        {
            // One loop swings the icon to 5, -5, 3 and 0 degrees in 0.7 s, then holds at 0 for 1.2
            // s, so the wiggle repeats every 1.9 s. It starts paused and only
            // DailyQuestManager_OnUpdateTime plays it. It is built in Start, so it stays null
            // until then, which is why OnDisable checks it.
            animSq = DOTween.Sequence();
            animSq.Append(icon.DOLocalRotate(new Vector3(0, 0, 5), 0.15f));
            animSq.Append(icon.DOLocalRotate(new Vector3(0, 0, -5), 0.3f));
            animSq.Append(icon.DOLocalRotate(new Vector3(0, 0, 3), 0.15f));
            animSq.Append(icon.DOLocalRotate(new Vector3(0, 0, 0), 0.1f));
            animSq.Append(icon.DOLocalRotate(new Vector3(0, 0, 0), 1.2f));
            animSq.SetLoops(-1);
            animSq.Pause();
        }

        private void OnEnable()
        {
            rm.DailyQuest.OnOpenedWord += DailyQuestManager_OnOpenedWord;
            rm.DailyQuest.OnUpdateTime += DailyQuestManager_OnUpdateTime;
            rm.DailyQuest.OnOpenedLetter += DailyQuestManager_OnOpenedLetter;
            game.OnChangeGameState += GameManager_OnChangeGameState;

            UpdateText();
            // Sets the visibility for the current mode immediately rather than waiting for the
            // next state change.
            GameManager_OnChangeGameState(game.GetGameState());
        }
        private void OnDisable()
        {
            // Paused while hidden; the next OnUpdateTime plays it again where it is due.
            if (animSq != null) animSq.Pause();
            if (!ResourceManager.IsNull)
            {
                rm.DailyQuest.OnOpenedWord -= DailyQuestManager_OnOpenedWord;
                rm.DailyQuest.OnUpdateTime -= DailyQuestManager_OnUpdateTime;
                rm.DailyQuest.OnOpenedLetter -= DailyQuestManager_OnOpenedLetter;
            }
            game.OnChangeGameState -= GameManager_OnChangeGameState;
        }

        private void GameManager_OnChangeGameState(GameState state)
        {
            // The state argument is not read. The inner panel is hidden in the sec60 and sec120
            // modes and shown in every other mode.
            innerRectTr.gameObject.SetActive(!(ResourceManager.Instance.CurrentGameMode == GameMode.sec60 || ResourceManager.Instance.CurrentGameMode == GameMode.sec120));
        }

        private void DailyQuestManager_OnOpenedWord(string word)
        {
            // The game-over check runs after the 0.2 s delay, so a game that ends within that
            // window does not switch state.
            DOVirtual.DelayedCall(0.2f, () =>
            {
                if (!game.IsGameOver)
                    game.SetGameState(GameState.DailyQuest);
            });
        }
        private void DailyQuestManager_OnUpdateTime()
        {
            UpdateText();

            // The wiggle plays only in the Reward state. Every other state stops it and zeroes the
            // angle, because pausing leaves the icon at whatever tilt it had mid-swing.
            if (rm.DailyQuest.State == DailyQuestState.Reward)
            {
                animSq.Play();
            }
            else
            {
                icon.localEulerAngles = Vector3.zero;
                animSq.Pause();
            }
        }
        private void UpdateText()
        {
            // Timeout shows the countdown text. Every other state shows the count, for example "3
            // / 5".
            if (rm.DailyQuest.State == DailyQuestState.Timeout)
            {
                text.text = rm.DailyQuest.PrintTime;
            }
            else
            {
                text.text = rm.DailyQuest.GetOpenLettersCount() + " / 5";
            }
        }
        private void DailyQuestManager_OnOpenedLetter(int obj)
        {
            text.text = rm.DailyQuest.GetOpenLettersCount() + " / 5";

            Sequence sq = DOTween.Sequence();
            // X goes to -1.2 and back to -1 while Y goes to 1.2 and back to 1, each half taking
            // 0.3 s. The result is a 0.6 s pop that leaves the panel with a negative X scale, so
            // it stays mirrored horizontally.
            sq.Insert(0, innerRectTr.DOScaleX(-1.2f, 0.3f));
            sq.Insert(0.3f, innerRectTr.DOScaleX(-1f, 0.3f));
            sq.Insert(0, innerRectTr.DOScaleY(1.2f, 0.3f));
            sq.Insert(0.3f, innerRectTr.DOScaleY(1f, 0.3f));

            DOVirtual.DelayedCall(0.2f, () =>
            {
                // The count is read when the callback fires, so only the first opened letter of a
                // quest opens the DailyQuest screen automatically.
                if (rm.DailyQuest.GetOpenLettersCount() == 1 && !game.IsGameOver)
                    game.SetGameState(GameState.DailyQuest);
            });
        }

        public void Click()
        {
            // Clicks get the negative sound while the game is over or before uiController reports
            // IsAlreadyLaunch. Only after both checks pass is the state changed and the click
            // tracked with the current letter count.
            if (game.IsGameOver)
            {
                sound.PlaySound("UINegativeClick");
                return;
            }
            if (!uiController.IsAlreadyLaunch)
            {
                sound.PlaySound("UINegativeClick");
                return;
            }

            game.SetGameState(GameState.DailyQuest);
            sound.PlaySound("UIClick");

            GameAnalytics.Instance.TrackWordChallengeButtonClick(rm.DailyQuest.GetOpenLettersCount());
        }
    }
}
