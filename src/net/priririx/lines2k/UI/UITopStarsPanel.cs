/*
 * Keeps a label in sync with ResourceManager.Instance.Stars and makes it pop slightly on every
 * change, listening to OnChangeStars only while enabled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UITopStarsPanel : MonoBehaviour
    {
        [SerializeField] Text starsCountText;

        private void OnEnable()
        {
            ResourceManager.Instance.OnChangeStars += ResourceManager_OnChangeStars;
            // Shows the current count right away on enable, with the same pop.
            ResourceManager_OnChangeStars(ResourceManager.Instance.Stars);
        }
        private void OnDisable()
        {
            if (!ResourceManager.IsNull)
            {
                ResourceManager.Instance.OnChangeStars -= ResourceManager_OnChangeStars;
            }
        }

        /// <summary>
        /// The passed value is not used; AnimCollectStars reads Stars from ResourceManager again.
        /// </summary>
        private void ResourceManager_OnChangeStars(int value)
        {
            AnimCollectStars();
        }

        void AnimCollectStars()
        {
            starsCountText.text = ResourceManager.Instance.Stars.ToString();
            // Scales to 1.1 in 0.3 s, then back to 1 in 0.1 s. Each call starts its own sequence.
            DOTween.Sequence()
                .Append(starsCountText.GetComponent<RectTransform>().DOScale(1.1f, .3f))
                .Append(starsCountText.GetComponent<RectTransform>().DOScale(1f, .1f));
        }
    }
}
