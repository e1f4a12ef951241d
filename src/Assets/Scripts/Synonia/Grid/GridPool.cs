/*
 * Pre-creates _poolSize grid item objects as children parked at (50, 50), and hands them out and
 * takes them back by reparenting. GetFromPool returns the first child without detaching it, so the
 * caller must reparent it or the same object comes back next time. With no children left, GetChild
 * throws.
 */
using UnityEngine;

namespace Assets.Scripts.Synonia.Grid
{
    public class GridPool : MonoBehaviour
    {
        [SerializeField] private int _poolSize;
        [SerializeField] private GameObject _gridItemGameObject;

        private readonly Vector3 _poolPositionVector3 = new Vector3(50f, 50f);

        private void Awake()
        {
            for (int i = 0; i < _poolSize; i++)
            {
                var gameObject = (GameObject) Instantiate(_gridItemGameObject, _poolPositionVector3, Quaternion.identity);
                gameObject.transform.SetParent(transform);
            }
        }

        public void ToPool(GameObject _poolGameObject)
        {
            _poolGameObject.transform.SetParent(transform);
            // Position is set locally after reparenting, so parked objects sit at (50, 50)
            // relative to the pool.
            _poolGameObject.transform.localPosition = _poolPositionVector3;
        }

        public GameObject GetFromPool()
        {
            return transform.GetChild(0).gameObject;
        }
    }
}
