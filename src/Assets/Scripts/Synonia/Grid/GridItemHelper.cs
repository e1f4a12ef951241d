/*
 * Previews an upcoming value on a round sprite, the first child of this object. A non-zero value
 * tweens the sprite to the skin's main color for that number minus a padding color and grows it to
 * the default scale. Zero fades it back to its starting color and shrinks it to nothing. Only a
 * change of value starts new tweens.
 */
using UnityEngine;
using Assets.Scripts.Synonia.Data;
using DG.Tweening;

namespace Assets.Scripts.Synonia.Grid
{
    public class GridItemHelper : MonoBehaviour
    {
        private GameObject _roundGameObject;
        private GameSkins _gameSkins;
        /// <summary>
        /// Starts at -1, so the first call with any other value animates.
        /// </summary>
        private int _lastNextItem = -1;

        private Color _defaultColor;

        [SerializeField] private float _defaultScale;
        [SerializeField] private Color _paddingColor;

        private void Awake()
        {
            _gameSkins = FindObjectOfType<GameSkins>();
            _roundGameObject = transform.GetChild(0).gameObject;
            // The sprite's original color, restored when the preview is cleared with 0.
            _defaultColor = _roundGameObject.GetComponent<SpriteRenderer>().color;
        }

        public void SetNextItem(int nextItem)
        {
            if(_lastNextItem != nextItem && nextItem != 0)
            {
                _roundGameObject.GetComponent<SpriteRenderer>().DOColor(_gameSkins.CurrentSkin.GetTemplateItem(nextItem).MainColor - _paddingColor, 0.3f);
                _roundGameObject.transform.DOScale(_defaultScale, 0.3f);
            }
            if (_lastNextItem != nextItem && nextItem == 0)
            {
                _roundGameObject.GetComponent<SpriteRenderer>().DOColor(_defaultColor, 0.3f);
                _roundGameObject.transform.DOScale(0, 0.3f);
            }

            _lastNextItem = nextItem;
        }
    }
}
