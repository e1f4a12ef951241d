/*
 * When the "Ads" PlayerPrefs value is 0 or unset, parks the first child off-screen at x = -400.
 * After _timeToShow seconds it activates the child and slides it to x = 0 over 0.3 s.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Synonia.GUI
{
    public class MoreGamesPanel : MonoBehaviour
    {
        [SerializeField]
        private float _timeToShow;

        public void Start()
        {
            if(PlayerPrefs.GetInt("Ads", 0) == 0)
            {
                transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(-400, 90);

                DOVirtual.DelayedCall(_timeToShow, () =>
                {
                    transform.GetChild(0).gameObject.SetActive(true);
                    transform.GetChild(0).GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 90), 0.3f);
                });
            }
        }
    }
}
