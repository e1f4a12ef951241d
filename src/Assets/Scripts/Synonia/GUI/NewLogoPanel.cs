/*
 * Plays a timed logo intro each time the panel is enabled. Awake records the starting anchored
 * positions of eight logo parts. OnEnable puts them back at those positions and scale 0, and 0.3 s
 * later StartAnimation schedules staggered DOTween calls. The images zoom in and shift, the lines
 * stretch, the rounds part slides, the text grows, and the panel finally collapses vertically
 * after _logoDelay. MoveTo offsets are relative, so the reset in OnEnable keeps repeated plays
 * ending in the same place.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Synonia.GUI
{
    public class NewLogoPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject _first8ImageGameObject;

        [SerializeField]
        private GameObject _second8ImageGameObject;

        [SerializeField]
        private GameObject _third8ImageGameObject;

        [SerializeField]
        private GameObject _2kImageGameObject;

        [SerializeField]
        private GameObject _firstLineImageGameObject;

        [SerializeField]
        private GameObject _secondLineImageGameObject;

        [SerializeField]
        private GameObject _roundsGameObject;

        [SerializeField]
        private GameObject _logoTextGameObject;

        [SerializeField]
        private float _logoDelay;

        private List<GameObject> _gameObjects;

        /// <summary>
        /// Matches _gameObjects by index. Both hold eight entries, and the loops use this array's
        /// length, so list order and array size must stay in step.
        /// </summary>
        private Vector2[] _startPositionsVector2;

        private void Awake()
        {
            _startPositionsVector2 = new Vector2[8];

            _gameObjects = new List<GameObject>() { _first8ImageGameObject, _second8ImageGameObject, _third8ImageGameObject, _2kImageGameObject, _firstLineImageGameObject, _secondLineImageGameObject, _roundsGameObject, _logoTextGameObject };

            for (int i = 0; i < _startPositionsVector2.Length; i++)
            {
                // Captured in Awake, before any tween has moved a part.
                _startPositionsVector2[i] = _gameObjects[i].GetComponent<RectTransform>().anchoredPosition;
            }
        }

        private void OnEnable()
        {
            // Resetting before the 0.3 s delayed start keeps every part invisible at scale 0
            // during the wait.
            ResetAllItems();

            DOVirtual.DelayedCall(0.3f, () =>
            {
                StartAnimation();
            });
        }

        private void ResetAllItems()
        {
            for (int i = 0; i < _startPositionsVector2.Length; i++)
            {
                _gameObjects[i].GetComponent<RectTransform>().anchoredPosition = _startPositionsVector2[i];
                _gameObjects[i].GetComponent<RectTransform>().localScale = Vector3.zero;
            }
        }

        void StartAnimation()
        {
            // The panel opens vertically from zero height to full height over 0.3 s.
            transform.localScale = new Vector3(1, 0);
            transform.DOScale(1, 0.3f);

            // The rounds part appears at full size at once; it is the only part not zoomed in.
            _roundsGameObject.GetComponent<RectTransform>().localScale = Vector3.one;

            //лого картинки появляются, увеличиая масштаб
            ZoomPlusZoom(_first8ImageGameObject.GetComponent<RectTransform>());
            // The four images start at 0, 0.4, 0.8 and 1.2 s. Each zoom takes 0.6 s: up to 1.1 in
            // 0.3 s, then down to 1 in 0.3 s.
            ZoomPlusZoom(_second8ImageGameObject.GetComponent<RectTransform>(), 0.4f);
            ZoomPlusZoom(_third8ImageGameObject.GetComponent<RectTransform>(), 0.8f);
            ZoomPlusZoom(_2kImageGameObject.GetComponent<RectTransform>(), 1.2f);

            //лого картинки группируются в центре
            MoveTo(_first8ImageGameObject.GetComponent<RectTransform>(), new Vector3(-30, 30), 0);
            // Same start times as the zooms. Each offset is added to the part's current position,
            // for example the first image moves by (-30, 30) over 0.3 s.
            MoveTo(_second8ImageGameObject.GetComponent<RectTransform>(), new Vector3(-30, -30), 0.4f);
            MoveTo(_third8ImageGameObject.GetComponent<RectTransform>(), new Vector3(30, -30), 0.8f);
            MoveTo(_2kImageGameObject.GetComponent<RectTransform>(), new Vector3(30, 30), 1.2f);

            //Появляется полоска
            DOVirtual.DelayedCall(1.5f, () =>
            {
                // At 1.5 s the X scale snaps to 1 through a zero-length tween, and Y grows from 0
                // to 2 over 0.5 s.
                _firstLineImageGameObject.GetComponent<RectTransform>().DOScaleX(1f, 0);
                _firstLineImageGameObject.GetComponent<RectTransform>().DOScaleY(2f, 0.5f);
            });

            //Появляется перемычка
            DOVirtual.DelayedCall(2f, () =>
            {
                // At 2 s, X grows from 0 to 2.1 over 0.5 s and Y snaps to 1.
                _secondLineImageGameObject.GetComponent<RectTransform>().DOScaleX(2.1f, 0.5f);
                _secondLineImageGameObject.GetComponent<RectTransform>().DOScaleY(1f, 0);
            });

            // Moves the rounds part by (-80, 0) from its reset position over 1 s, starting at 2.5
            // s.
            MoveTo(_roundsGameObject.GetComponent<RectTransform>(), new Vector3(-80, 0), 1f, 2.5f);

            // Set absolutely, replacing the captured start position. It stays hidden at scale 0
            // until 3 s, then grows to 1 over 0.5 s.
            _logoTextGameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(-30, -4);


            DOVirtual.DelayedCall(3f, () =>
            {
                _logoTextGameObject.GetComponent<RectTransform>().DOScaleX(1f, 0.5f);
                _logoTextGameObject.GetComponent<RectTransform>().DOScaleY(1f, 0.5f);
            });



            //Hide
            DOVirtual.DelayedCall(_logoDelay, () =>
            {
                // _logoDelay counts from StartAnimation, 0.3 s after enabling. A value under 3.5 s
                // collapses the panel before the text finishes growing.
                transform.DOScaleY(0, 0.3f);
            });
        }

        private void ZoomPlusZoom(RectTransform rectTransform)
        {
            Sequence mySequence1 = DOTween.Sequence();
            mySequence1.Append(rectTransform.DOScale(1.1f, 0.3f)).Append(rectTransform.DOScale(1f, 0.3f));
        }

        private void ZoomPlusZoom(RectTransform rectTransform, float delay)
        {
            DOVirtual.DelayedCall(delay, () =>
            {
                Sequence mySequence1 = DOTween.Sequence();
                mySequence1.Append(rectTransform.DOScale(1.1f, 0.3f)).Append(rectTransform.DOScale(1f, 0.3f));
            });
        }

        private void MoveTo(RectTransform rectTransform, Vector2 position, float delay)
        {
            MoveTo(rectTransform, position, 0.3f, delay);
        }

        /// <summary>
        /// speed is the tween duration in seconds. The target is computed when the delay fires,
        /// from the position at that moment plus the offset.
        /// </summary>
        private void MoveTo(RectTransform rectTransform, Vector2 position, float speed, float delay)
        {
            DOVirtual.DelayedCall(delay, () =>
            {
                rectTransform.DOAnchorPos(rectTransform.anchoredPosition + position, speed);
            });
        }
    }
}
