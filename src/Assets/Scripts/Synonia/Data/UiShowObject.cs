/*
 * A serializable Inspector entry that pairs a UI object with the side it slides in from.
 * StartPositionVector3 is a property, so Unity does not serialize it; it is filled at runtime with
 * the object's layout position.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Synonia.Data
{
    [Serializable]
    public class UiShowObject
    {
        [SerializeField]
        private GameObject _gameObject;

        public GameObject GameObject
        {
            get
            {
                return _gameObject;
            }
        }

        [SerializeField]
        private From _from;

        public From PositionFrom
        {
            get
            {
                return _from;
            }
        }

        public Vector3 StartPositionVector3 { get; set; }

        public enum From { Left, Right, Top, Bot }
    }
}
