/*
 * OnClick opens the serialized URL and hides the panel at once, while Close slides it to (-400,
 * 115) over 0.3 s and deactivates it after the same delay, so the slide plays out.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Synonia.GUI
{
    public class SimpleMoreGameObject : MonoBehaviour
    {
        [SerializeField] private string _url;

        public void OnClick()
        {
            Application.OpenURL(_url);
            gameObject.SetActive(false);
        }

        public void Close()
        {
            GetComponent<RectTransform>().DOAnchorPos(new Vector2(-400, 115f), 0.3f);

            DOVirtual.DelayedCall(0.3f, () => gameObject.SetActive(false));
        }
    }
}
