/*
 * Shows a skin preview card. Show fills the title, three round tiles, their number texts and the
 * background with the skin's sprites, colors and font, then pops each element in. Each element is
 * first shrunk to zero scale. A coroutine per element then waits a staggered delay before
 * ZoomPlusAnimation runs a DOTween sequence that overshoots and settles.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using PririRix.Lang;

namespace Assets.Scripts.Synonia.GUI
{
    public class SimpleSkin : MonoBehaviour
    {
        [SerializeField]
        GameObject _titleGameObject;
        [SerializeField]
        GameObject _backgroundGameObject;
        [SerializeField]
        GameObject _2RoundGameObject;
        [SerializeField]
        GameObject _4RoundGameObject;
        [SerializeField]
        GameObject _8RoundGameObject;
        [SerializeField]
        GameObject _2TextMeshRoundGameObject;
        [SerializeField]
        GameObject _4TextMeshRoundGameObject;
        [SerializeField]
        GameObject _8TextMeshRoundGameObject;
        [SerializeField]
        GameObject _backgroundImageGameObject;

        /// <summary>
        /// Anchored position of the 2 tile, read once in Start.
        /// </summary>
        private Vector3 _2defaultPosition;

        private void Start()
        {
            _2defaultPosition = _2RoundGameObject.GetComponent<RectTransform>().anchoredPosition;
        }

        public void Show(string title, Font font, Color textColor, Color backgroundColor, Color twoBackgroundNumbersColor, Color fourBackgroundNumbersColor, Color eigthBackgroundNumbersColor, Color twoColor, Color fourColor, Color eigthColor, Sprite backgroundSprite, Sprite itemSprite, float animationSpeed, Color32 shopTitleColor)
        {
			// The title text is looked up under "Skin" joined with the given title, so a title of
			// X reads the language entry SkinX.
			_titleGameObject.GetComponent<Text>().text = LangManager.Instance.Get("Skin" + title);
            _2RoundGameObject.GetComponent<Image>().color = twoColor;
            _4RoundGameObject.GetComponent<Image>().color = fourColor;
            _8RoundGameObject.GetComponent<Image>().color = eigthColor;
            _2RoundGameObject.GetComponent<Image>().sprite = itemSprite;
            _4RoundGameObject.GetComponent<Image>().sprite = itemSprite;
            _8RoundGameObject.GetComponent<Image>().sprite = itemSprite;
            _2TextMeshRoundGameObject.GetComponent<Text>().color = twoBackgroundNumbersColor;
            _4TextMeshRoundGameObject.GetComponent<Text>().color = fourBackgroundNumbersColor;
            _8TextMeshRoundGameObject.GetComponent<Text>().color = eigthBackgroundNumbersColor;
            _2TextMeshRoundGameObject.GetComponent<Text>().font = font;
            _4TextMeshRoundGameObject.GetComponent<Text>().font = font;
            _8TextMeshRoundGameObject.GetComponent<Text>().font = font;
            _titleGameObject.GetComponent<Text>().color = shopTitleColor;
            _backgroundImageGameObject.GetComponent<Image>().sprite = backgroundSprite;            
            _backgroundImageGameObject.GetComponent<Image>().color = backgroundColor;

            // Adding 1 to alpha makes any alpha from 0 upward reach at least 1, so the background
            // is drawn opaque even if backgroundColor arrives transparent.
            _backgroundImageGameObject.GetComponent<Image>().color += new Color(0, 0, 0, 1);

            // Shrinking to zero before the coroutine starts keeps the element hidden for the whole
            // delay, so it appears only when its zoom begins.
            _titleGameObject.GetComponent<RectTransform>().localScale = Vector3.zero;
            // Delays are multiples of animationSpeed, so a larger value slows the reveal: with 2
            // the title, 2, 8 and 4 tiles start at 0.2, 0.4, 0.6 and 0.8 s. Note the order is 2,
            // 8, 4.
            StartCoroutine(ZoomPlusAfterDelay(_titleGameObject.GetComponent<RectTransform>(), 0.1f * animationSpeed));

            _2RoundGameObject.GetComponent<RectTransform>().localScale = Vector3.zero;
            StartCoroutine(ZoomPlusAfterDelay(_2RoundGameObject.GetComponent<RectTransform>(), 0.2f * animationSpeed));
            
            _8RoundGameObject.GetComponent<RectTransform>().localScale = Vector3.zero;
            StartCoroutine(ZoomPlusAfterDelay(_8RoundGameObject.GetComponent<RectTransform>(), 0.3f * animationSpeed));

            _4RoundGameObject.GetComponent<RectTransform>().localScale = Vector3.zero;
            StartCoroutine(ZoomPlusAfterDelay(_4RoundGameObject.GetComponent<RectTransform>(), 0.4f * animationSpeed));
        }

        /// <summary>
        /// Runs as a coroutine on this behaviour, so the delay counts scaled game time and the zoom
        /// never starts if the object is disabled first.
        /// </summary>
        private IEnumerator ZoomPlusAfterDelay(RectTransform rectTransform, float delay)
        {
            yield return new WaitForSeconds(delay);
            ZoomPlusAnimation(rectTransform);            
        }

        private void ZoomPlusAnimation(RectTransform rectTransform)
        {
            // Grows to 110% over 0.3 s, then settles back to normal size over 0.1 s, 0.4 s in all.
            DOTween.Sequence()
                .Append(rectTransform.DOScale(1.1f, 0.3f))
                .Append(rectTransform.DOScale(1f, 0.1f));
        }

        /// <summary>
        /// Same two-step pop with a chosen peak scale instead of 1.1, always ending at scale 1.
        /// </summary>
        private void ZoomPlusAnimation(RectTransform rectTransform, float scale)
        {
            DOTween.Sequence()
                .Append(rectTransform.DOScale(scale, 0.3f))
                .Append(rectTransform.DOScale(1f, 0.1f));
        }
    }
}
