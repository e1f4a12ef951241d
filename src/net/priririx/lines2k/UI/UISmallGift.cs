/*
 * Shows the gift button. When ResourceManager.Instance.Gift reports the gift available, an active
 * panel with a looping icon wiggle is shown; otherwise an inactive panel shows the remaining time.
 * The panels switch only when the gift raises OnUpdateTime, which the widget listens to between
 * OnEnable and OnDisable. A click opens the Gift state when the gift is available and plays the
 * negative sound otherwise.
 */
using Assets.Scripts.Synonia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UISmallGift : MonoBehaviour
    {
        [SerializeField] GameManager game;
        [SerializeField] Assets.Scripts.Synonia.Data.SoundManager sound;
        [SerializeField] RectTransform innerRectTr;
        [SerializeField] RectTransform activeState;
        [SerializeField] RectTransform notActiveState;
        [SerializeField] RectTransform activeStateIcon;
        [SerializeField] Text time;

        ResourceManager rm;
        Sequence animSq;

        private void Awake()
        {
            rm = ResourceManager.Instance;
        }
        private void Start()
        {
            animSq = DOTween.Sequence();
            // Swings the icon to 3, -3 and 1 degrees in 0.7 s, then holds at 0 for 1.2 s, giving a
            // 1.9 s cycle.
            animSq.Append(activeStateIcon.DOLocalRotate(new Vector3(0, 0, 3), 0.15f));
            animSq.Append(activeStateIcon.DOLocalRotate(new Vector3(0, 0, -3), 0.3f));
            animSq.Append(activeStateIcon.DOLocalRotate(new Vector3(0, 0, 1), 0.15f));
            animSq.Append(activeStateIcon.DOLocalRotate(new Vector3(0, 0, 0), 0.1f));
            animSq.Append(activeStateIcon.DOLocalRotate(new Vector3(0, 0, 0), 1.2f));
            // This wiggle runs from Start even while the active state is hidden; it pauses only
            // while the widget itself is disabled.
            animSq.SetLoops(-1);
        }

        private void OnEnable()
        {
            rm.Gift.OnUpdateTime += Gift_OnUpdateTime;
            game.OnChangeGameState += GameManager_OnChangeGameState;
            // On the first enable Start has not run yet, so animSq is still null and is skipped.
            // On later enables this resumes the sequence that OnDisable paused.
            if (animSq != null) animSq.Play();

            GameManager_OnChangeGameState(game.GetGameState());
        }
        private void OnDisable()
        {
            if (animSq != null) animSq.Pause();
            if (!ResourceManager.IsNull)
            {
                rm.Gift.OnUpdateTime -= Gift_OnUpdateTime;
            }
            if (game != null)
            {
                game.OnChangeGameState -= GameManager_OnChangeGameState;
            }
        }
        private void Gift_OnUpdateTime()
        {
            if (rm.Gift.IsAvailable)
            {
                activeState.gameObject.SetActive(true);
                notActiveState.gameObject.SetActive(false);
            }
            else
            {
                activeState.gameObject.SetActive(false);
                notActiveState.gameObject.SetActive(true);
                // The time text is written only while the gift is unavailable, since that panel is
                // the only one showing it.
                time.text = rm.Gift.PrintTime;
            }
        }
        private void GameManager_OnChangeGameState(GameState state)
        {
        }

        public void Click()
        {
            // Game over blocks the click only while the state is Game; in any other state an
            // available gift still opens.
            if (game.IsGameOver && game.GetGameState() == GameState.Game)
            {
                sound.PlaySound("UINegativeClick");
                return;
            }

            if (rm.Gift.IsAvailable)
            {
                game.SetGameState(GameState.Gift);
                sound.PlaySound("UIClick");
            }
            else
            {
                sound.PlaySound("UINegativeClick");
            }
        }
    }
}
