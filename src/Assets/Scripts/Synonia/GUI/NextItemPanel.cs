/*
 * Shows double the held grid item's number in a "next" slot while the player holds an item, plus a
 * current slot, a count text and a progress bar. GridInput events drive it. startTakeItem sets the
 * shared _itemTaken flag and recolors both slots. ChangeNextItemEvent fills in the labels and,
 * after a 0.3 s delayed call, grows the bar. endTakeItem fades and moves everything back. Start
 * must capture the default positions before its first EndItemTaken call, because that call
 * animates back to them.
 */
using System.Collections;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.Grid;
using DG.Tweening;
using net.priririx.lines2k;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Synonia.GUI
{
    public class NextItemPanel : MonoBehaviour
    {
        [SerializeField] private GameObject _gridGameObject = null;
        [SerializeField] private GameObject _gameSkinsGameObject = null;

        [SerializeField] private GameObject _gridNextItemGameObject = null;
        [SerializeField] private GameObject _gridCurrentItemGameObject = null;

        [SerializeField] private GameObject _gridNextItemLineGameObject = null;
        [SerializeField] private GameObject _gridCurrentItemLineGameObject = null;

        [SerializeField] private GameObject _nextItemTextGameObject = null;
        [SerializeField] private GameObject _currentItemTextGameObject = null;
        [SerializeField] private GameObject _lineTextGameObject = null;

        /// <summary>
        /// Color both round slots fade back to when no item is held.
        /// </summary>
        [SerializeField] private Color _defaultGridNextItemGameObjectRoundColor;
        [SerializeField] private Color _defaultLineTextColor;

        /// <summary>
        /// Horizontal shift applied to the next slot while an item is shown; Start overwrites any
        /// Inspector value with the current bar's width divided by 1.6, e.g. a width of 160 gives
        /// 100.
        /// </summary>
        [SerializeField] private float _xPadding;

        private Text _nextItemText;
        private RectTransform _nextItemTextRectTransform;

        private Text _currentItemText;
        private RectTransform _currentItemTextRectTransform;

        private Text _lineText;

        private Vector3 _defaultItemPositionVector3;
        private Vector3 _defaultLineTextPositionVector3;

        private float _nextItemPanelStartY;

        /// <summary>
        /// True between startTakeItem and endTakeItem; the delayed bar tween and its completion
        /// callback read it to detect a release in the meantime.
        /// </summary>
        private bool _itemTaken = false;
        private int _lastCurrentNumber = 0;

        /// <summary>
        /// Handles kept so EndItemTaken can cancel a bar animation scheduled or running from an
        /// earlier ChangeNextItemEvent.
        /// </summary>
        private Tween _delayDrawCurrentProcentLineTween;
        private Tween _drawCurrentProcentLineToProcentTween;

        void Start()
        {
            _nextItemText = _nextItemTextGameObject.GetComponent<Text>();
            _nextItemTextRectTransform = _nextItemTextGameObject.GetComponent<RectTransform>();

            _currentItemText = _currentItemTextGameObject.GetComponent<Text>();
            _currentItemTextRectTransform = _currentItemTextGameObject.GetComponent<RectTransform>();

            _lineText = _lineTextGameObject.GetComponent<Text>();

            _xPadding = _gridCurrentItemLineGameObject.GetComponent<RectTransform>().sizeDelta.x / 1.6f;

            _gridGameObject.GetComponent<GridInput>().ChangeNextItemEvent += ChangeNextItemEvent;
            _gridGameObject.GetComponent<GridInput>().startTakeItem += StartItemTaken;
            _gridGameObject.GetComponent<GridInput>().endTakeItem += EndItemTaken;

            _nextItemPanelStartY = GetComponent<RectTransform>().anchoredPosition.y;

            // Defaults are read from the layout before anything moves them; later calls offset
            // from or restore to these values.
            _defaultItemPositionVector3 = _gridNextItemGameObject.GetComponent<RectTransform>().anchoredPosition;
            _defaultLineTextPositionVector3 = _lineTextGameObject.GetComponent<RectTransform>().anchoredPosition;

            // Both bars start collapsed to zero width while keeping full height.
            _gridNextItemLineGameObject.GetComponent<RectTransform>().localScale = new Vector3(0f, 1f);
            _gridCurrentItemLineGameObject.GetComponent<RectTransform>().localScale = new Vector3(0f, 1f);

            // Puts the panel into its idle state at startup; EndItemTaken never reads its
            // argument, so null is accepted.
            EndItemTaken(null);
        }

        /// <summary>
        /// On pickup, shows double the held number, e.g. a held 8 shows 16, and tints the next slot
        /// with the skin template color for that doubled value.
        /// </summary>
        private void StartItemTaken(GridItem gridItem)
        {
            _itemTaken = true;

            _nextItemText.text = (gridItem.Number * 2).ToString();

            _gridNextItemGameObject.GetComponent<Image>().DOColor(_gameSkinsGameObject.GetComponent<GameSkins>().CurrentSkin.GetTemplateItem(gridItem.Number*2).MainColor, 0.3f);

            // The current slot and its bar take the held item's own rendered color rather than a
            // skin lookup.
            _gridCurrentItemGameObject.GetComponent<Image>().DOColor(gridItem.MainRenderer.color, 0.3f);
            _gridCurrentItemLineGameObject.GetComponent<Image>().DOColor(gridItem.MainRenderer.color, 0.3f);

            _nextItemTextRectTransform.DOScale(1f, 0.3f);

            // Bumps the next slot to 0.9, then settles it at 0.8.
            ZoomPlusAnimation(_gridNextItemGameObject.GetComponent<RectTransform>(), 0.9f);

            _lastCurrentNumber = gridItem.Number;
        }

        /// <summary>
        /// Cancels any bar animation, then fades and moves every element back over 0.3 s; the
        /// current slot's color and text start fading 0.2 s later than the rest.
        /// </summary>
        private void EndItemTaken(GridItem gridItem)
        {
            // Cleared first, so a completion callback fired by Complete below already sees the
            // item as released and collapses the bar.
            _itemTaken = false;

            // A pending delayed call would otherwise start the bar after release.
            if(_delayDrawCurrentProcentLineTween != null)
            {
                _delayDrawCurrentProcentLineTween.Kill();
            }

            if (_drawCurrentProcentLineToProcentTween != null)
            {
                _drawCurrentProcentLineToProcentTween.Complete();
                _delayDrawCurrentProcentLineTween.Kill();
            }

            _gridNextItemGameObject.GetComponent<Image>().DOColor(_defaultGridNextItemGameObjectRoundColor, 0.3f);
            _gridCurrentItemGameObject.GetComponent<Image>().DOColor(_defaultGridNextItemGameObjectRoundColor, 0.3f).SetDelay(0.2f);

            _nextItemTextRectTransform.DOScale(0f, 0.3f);

            _gridNextItemGameObject.GetComponent<RectTransform>().DOAnchorPosX(_defaultItemPositionVector3.x, 0.3f);

            _gridNextItemLineGameObject.GetComponent<RectTransform>().DOScaleX(0f, 0.3f);
            // A zero duration snaps the current bar shut instead of animating it.
            _gridCurrentItemLineGameObject.GetComponent<RectTransform>().DOScaleX(0f, 0f);

            _lineTextGameObject.GetComponent<RectTransform>().DOAnchorPosY(_defaultLineTextPositionVector3.y, 0.3f);

            // Only alpha changes and each text keeps its RGB, so the later fade-in restores the
            // same color.
            _lineText.DOColor(new Color(_lineText.color.r, _lineText.color.g, _lineText.color.b, 0f), 0.3f);
            _nextItemText.DOColor(new Color(_nextItemText.color.r, _nextItemText.color.g, _nextItemText.color.b, 0f), 0.3f);
            _currentItemText.DOColor(new Color(_currentItemText.color.r, _currentItemText.color.g, _currentItemText.color.b, 0f), 0.3f).SetDelay(0.2f);

            _gridCurrentItemLineGameObject.GetComponent<RectTransform>().DOScaleX(0f, 0f);
        }

        /// <summary>
        /// Recolors both slots from the skin templates and sets the labels and the count text. It
        /// slides the next slot right by _xPadding and schedules the bar to grow to
        /// currentNumberCount out of maxtCurrentNumber.
        /// </summary>
        private void ChangeNextItemEvent(int currentNumber, int currentNumberCount, int maxtCurrentNumber, int nextitemNumber, char letter)
        {
            _gridNextItemGameObject.GetComponent<Image>().DOColor(_gameSkinsGameObject.GetComponent<GameSkins>().CurrentSkin.GetTemplateItem(nextitemNumber).MainColor, 0.3f);

            _gridCurrentItemGameObject.GetComponent<Image>().DOColor(_gameSkinsGameObject.GetComponent<GameSkins>().CurrentSkin.GetTemplateItem(currentNumber).MainColor, 0.3f);
            _gridCurrentItemLineGameObject.GetComponent<Image>().DOColor(_gameSkinsGameObject.GetComponent<GameSkins>().CurrentSkin.GetTemplateItem(currentNumber).MainColor, 0.3f);

            _gridNextItemGameObject.GetComponent<RectTransform>().DOScale(0.7f, 0.3f);


            // '-' shows the formatted number; for any other letter, a count of exactly 1 shows the
            // letter and other counts show the formatted number.
            if (letter.Equals('-'))
            {
                _currentItemTextGameObject.GetComponent<Text>().text = currentNumber.FormatGameNumber();
            }
            else if (currentNumberCount == 1)
            {
                _currentItemTextGameObject.GetComponent<Text>().text = letter.ToString();
            }
            else
            {
                  _currentItemTextGameObject.GetComponent<Text>().text = currentNumber.FormatGameNumber();
            }

            _nextItemText.text = nextitemNumber.ToString();

            // Bar scale is count over max, e.g. max 4 and count 3 gives 100 / 4 = 25, times 3 =
            // 75, then 0.75.
            var procent = (100f / maxtCurrentNumber);
            procent = procent * currentNumberCount;
            var scaleProcent = procent / 100f;

            _gridNextItemGameObject.GetComponent<RectTransform>().DOAnchorPosX(_defaultItemPositionVector3.x + _xPadding, 0.3f);

            // The bar starts only after the 0.3 s slide; the handle lets EndItemTaken cancel it.
            _delayDrawCurrentProcentLineTween = DOVirtual.DelayedCall(0.3f, () => StartDrawCurrentProcentLine(scaleProcent));
            _lineText.text = currentNumberCount + " / " + maxtCurrentNumber;

            // Lifts the count text 15 units above its default while shown.
            _lineTextGameObject.GetComponent<RectTransform>().DOAnchorPosY(_defaultLineTextPositionVector3.y + 15f, 0.3f);

            _lineText.DOColor(new Color(_lineText.color.r, _lineText.color.g, _lineText.color.b, 1f), 0.3f);
            _nextItemText.DOColor(new Color(_nextItemText.color.r, _nextItemText.color.g, _nextItemText.color.b, 1f), 0.3f);
            _currentItemText.DOColor(new Color(_currentItemText.color.r, _currentItemText.color.g, _currentItemText.color.b, 1f), 0.3f);

            _lastCurrentNumber = currentNumber;
        }

        /// <summary>
        /// Grows the bar only if the item is still held when the delay ends; if it is released
        /// during the 0.3 s grow, the completion callback snaps the bar shut.
        /// </summary>
        private void StartDrawCurrentProcentLine(float scaleProcent)
        {
            if(_itemTaken)
            {
                _drawCurrentProcentLineToProcentTween = _gridCurrentItemLineGameObject.GetComponent<RectTransform>().DOScaleX(scaleProcent, 0.3f).OnComplete(() =>
                {
                    if (!_itemTaken)
                    {
                        _gridCurrentItemLineGameObject.GetComponent<RectTransform>().DOScaleX(0f, 0f);
                    }
                });
            }

        }

        /// <summary>
        /// Two 0.3 s steps: scale to the given value, then settle at 0.8.
        /// </summary>
        private void ZoomPlusAnimation(RectTransform rectTransform, float scale)
        {
            var sequence = DOTween.Sequence();
            sequence.Append(rectTransform.DOScale(scale, 0.3f));
            sequence.Append(rectTransform.DOScale(0.8f, 0.3f));
        }


        /// <summary>
        /// When run as a coroutine, destroys the given object after waiting the given number of
        /// seconds.
        /// </summary>
        private IEnumerator RemoveAfterDelay(GameObject removedGameObject, float delay)
        {
            yield return new WaitForSeconds(delay);

            Destroy(removedGameObject);
        }

        void Update()
        {
        }
    }
}
