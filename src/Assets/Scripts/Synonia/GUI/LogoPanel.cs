/*
 * Plays a short intro animation on the logo images when the panel starts. StartShowing activates
 * the panel, hides the _2KImageGameObject image at scale 0, flattens the other image to zero
 * height and centres both. It then slides the first image left and bounces its scale in.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Synonia.GUI
{
    public class LogoPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject _2KImageGameObject;

        [SerializeField]
        private GameObject _tallerelGamesGameObject;

        private void Start()
        {
            StartShowing();
        }

        public void StartShowing()
        {
            gameObject.SetActive(true);

            _2KImageGameObject.GetComponent<RectTransform>().localScale = Vector3.zero;
            // Full width but zero height, so this image stays invisible until its Y scale is
            // raised.
            _tallerelGamesGameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 0);
            _2KImageGameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            _tallerelGamesGameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            Sequence mySequence1 = DOTween.Sequence();
            // DOTween sequences are built as tweens are appended.
            mySequence1.Append(_2KImageGameObject.GetComponent<RectTransform>().DOAnchorPosX(0, 0)); //сразу возвращаем анимацию в начало
            // PrependInterval adds 0.3 s to the front of the whole sequence. The slide to x = -108
            // therefore runs from 0.3 s to 0.6 s, while the scale bounce below runs from 0 to 0.4
            // s at the same time.
            mySequence1.Append(_2KImageGameObject.GetComponent<RectTransform>().DOAnchorPosX(-108, 0.3f)).PrependInterval(0.3f).OnComplete(TwoKeyAnimation);

            Sequence mySequence2 = DOTween.Sequence();
            mySequence2.Append(_2KImageGameObject.GetComponent<RectTransform>().DOScale(1.1f, 0.3f)).Append(_2KImageGameObject.GetComponent<RectTransform>().DOScale(1f, 0.1f));
        }

        void TwoKeyAnimation()
        {
        }

        /// <summary>
        /// Same pattern vertically: after 0.3 s the image drops to y = -80 over 0.3 s while its Y
        /// scale grows to 1.1 and settles at 1.
        /// </summary>
        void TallerelGamesAnimation()
        {
            Sequence mySequence1 = DOTween.Sequence();
            mySequence1.PrependInterval(0.3f);
            mySequence1.Append(_tallerelGamesGameObject.GetComponent<RectTransform>().DOAnchorPosY(0, 0)); //сразу возвращаем анимацию в начало
            mySequence1.Append(_tallerelGamesGameObject.GetComponent<RectTransform>().DOAnchorPosY(-80, 0.3f));

            Sequence mySequence2 = DOTween.Sequence();
            mySequence2.PrependInterval(0.3f).Append(_tallerelGamesGameObject.GetComponent<RectTransform>().DOScaleY(1.1f, 0.3f)).Append(_tallerelGamesGameObject.GetComponent<RectTransform>().DOScaleY(1f, 0.1f));
        }

        public void Hide()
        {
        }
    }
}
