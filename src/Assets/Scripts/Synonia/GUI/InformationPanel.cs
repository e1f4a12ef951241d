/*
 * Shows short-lived text notices taken from the TrashMan pool. Show spawns a block, centres it in
 * this panel and zooms it in, with its text child 0.1 s behind. After the given delay the block
 * plays a shrinking bounce and goes back to the pool. Each call spawns its own block, so several
 * notices can overlap at the centre.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Synonia.GUI
{
    public class InformationPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject _infromationBlockGameObject;

        /// <summary>
        /// delay is how long the block stays before hiding starts; its total time on screen is
        /// about delay + 0.5 s.
        /// </summary>
        public void Show(float delay, string text)
        {
            var instance = TrashMan.spawn(_infromationBlockGameObject, new Vector3(), new Quaternion());

            instance.GetComponent<RectTransform>().SetParent(GetComponent<RectTransform>());
            instance.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            // The block's first child must hold a Text component.
            var textGameobject = instance.transform.GetChild(0).gameObject;

            // Block and text are both zeroed after parenting, so both zoom-ins start from nothing:
            // block 0 to 1.1 to 1 over 0.4 s, text the same from 0.1 s.
            instance.GetComponent<RectTransform>().localScale = Vector3.zero;
            textGameobject.GetComponent<RectTransform>().localScale = Vector3.zero;
            
            textGameobject.GetComponent<Text>().text = text;

            ZoomPlusAnimation(instance.GetComponent<RectTransform>());
            StartCoroutine(ZoomPlusAfterDelay(textGameobject.GetComponent<RectTransform>(), 0.1f));

            StartCoroutine(HideAdterDelay(instance, delay));
        }

        IEnumerator ZoomPlusAfterDelay(RectTransform rectTransform, float delay)
        {
            yield return new WaitForSeconds(delay);

            ZoomPlusAnimation(rectTransform);
        }

        private void ZoomPlusAnimation(RectTransform rectTransform)
        {
            Sequence mySequence1 = DOTween.Sequence();
            mySequence1.Append(rectTransform.DOScale(1.1f, 0.3f)).Append(rectTransform.DOScale(1f, 0.1f));
        }

        IEnumerator DisableAfterDelay(GameObject infGameObject, float delay)
        {
            yield return new WaitForSeconds(delay);
        }

        IEnumerator HideAdterDelay(GameObject infGameObject, float delay)
        {
            yield return new WaitForSeconds(delay);

            // The hide bounce lasts 0.1 + 0.1 + 0.3 s. The block is despawned when it ends, 0.5 s
            // after the delay.
            Hide(infGameObject);

            TrashMan.despawnAfterDelay(infGameObject, 0.5f);
        }

        private void Hide(GameObject infGameObject)
        {
            Sequence mySequence1 = DOTween.Sequence();
            mySequence1.Append(infGameObject.GetComponent<RectTransform>().DOScale(1.1f, 0.1f)).Append(infGameObject.GetComponent<RectTransform>().DOScale(1f, 0.1f)).Append(infGameObject.GetComponent<RectTransform>().DOScale(0f, 0.3f));
        }
    }
}
