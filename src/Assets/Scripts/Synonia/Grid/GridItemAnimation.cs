/*
 * Drives a display-only grid cell: setting Number shows or hides the round and number objects and
 * writes an abbreviated value into a TextMesh, scaling the text down for longer strings, while
 * Star toggles the star object.
 */
using UnityEngine;

namespace Assets.Scripts.Synonia.Grid
{
    public class GridItemAnimation: MonoBehaviour
    {
        [SerializeField] private GameObject _roundGameObject;
        [SerializeField] private GameObject _numberGameObject;
        [SerializeField] private GameObject _starGameObject;
        private bool _star;
        [SerializeField] private int _number;
        public GameObject RoundGameObject
        {
            get { return _roundGameObject; }
        }
        public GameObject StarGameObject
        {
            get { return _starGameObject; }
        }
        public GameObject NumberGameObject
        {
            get { return _numberGameObject; }
        }
        public bool Star
        {
            get { return _star; }
            set
            {
                _star = value;
                if (_star)
                    _starGameObject.SetActive(true);
                else
                    _starGameObject.SetActive(false);
            }
        }
        public int Number
        {
            get { return _number; }
            set
            {
                _number = value;
                if (Number == 0)
                {
                    _numberGameObject.SetActive(false);
                    _roundGameObject.SetActive(false);
                }
                else
                {
                    _numberGameObject.SetActive(true);
                    _roundGameObject.SetActive(true);
                    _numberGameObject.GetComponent<TextMesh>().text = ConvertNumberToSystem(_number);
                    // Text length picks the scale: 3 characters give 0.7, 4 characters give 0.5 (z
                    // also 0.5), anything else 1. For example, 512 and 25K get 0.7, and 250K gets
                    // 0.5.
                    if (_numberGameObject.GetComponent<TextMesh>().text.Length == 3)
                        _numberGameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                    else if (_numberGameObject.GetComponent<TextMesh>().text.Length == 4)
                        _numberGameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    else
                        _numberGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                }
            }
        }

        /// <summary>
        /// Keeps up to three leading digits and appends a magnitude suffix, truncating rather than
        /// rounding: 999 gives 999, 2500 gives 2K, 25000 gives 25K, 250000 gives 250K, and 2500000
        /// gives 2 with the millions suffix. Negative values and values of 1,000,000,000 or more
        /// are returned as plain digits.
        /// </summary>
        private string ConvertNumberToSystem(int number)
        {
            if (number < 1000)
                return number.ToString();
            if (number < 10000)
                return number.ToString()[0] + "K";
            if (number < 100000)
                return number.ToString()[0] + string.Empty + number.ToString()[1] + "K";
            if (number < 1000000)
                return number.ToString()[0] + string.Empty + number.ToString()[1] + string.Empty + number.ToString()[2] + "K";
            if (number < 10000000)
                return number.ToString()[0] + "М";
            if (number < 100000000)
                return number.ToString()[0] + string.Empty + number.ToString()[1] + "М";
            if (number < 1000000000)
                return number.ToString()[0] + string.Empty + number.ToString()[1] + string.Empty + number.ToString()[2] + "М";
            
            return number.ToString();

        }
    }
}
