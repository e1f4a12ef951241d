/*
 * Declares two read-only data records filled in through the Unity inspector. CantBe holds a
 * number, a move value and a position, and TutorialEvent holds a cell position, a number and start
 * and end positions. Their properties only expose the serialized fields.
 */
using UnityEngine;

namespace Assets.Scripts.Synonia.Grid
{
    [System.Serializable]
    public class CantBe
    {
        [SerializeField] private int _number;
        [SerializeField] private int _move;
        [SerializeField] private Vector2 _positionVector2;

        public int Number
        {
            get { return _number; }
        }

        public int Move
        {
            get { return _move; }
        }

        public Vector2 Position
        {
            get { return _positionVector2; }
        }
    }

    [System.Serializable]
    public class TutorialEvent
    {
        /// <summary>
        /// Unity stores values under these serialized field names, so renaming them, including the
        /// _startPoistion spellings, drops saved values.
        /// </summary>
        [SerializeField] private int _x;
        [SerializeField] private int _y;
        [SerializeField] private int _number;
        [SerializeField] private int _startPoistionX;
        [SerializeField] private int _startPoistionY;
        [SerializeField] private int _endPoistionX;
        [SerializeField] private int _endPoistionY;

        public Assets.Base.IntVector2 PositionIntVector2
        {
            // Each get builds a new IntVector2 from the stored coordinates.
            get { return new Assets.Base.IntVector2(_x, _y); }
        }

        public int Number
        {
            get { return _number; }
        }

        public Assets.Base.IntVector2 StartPositionIntVector2
        {
            get { return new Assets.Base.IntVector2(_startPoistionX, _startPoistionY); }
        }

        public Assets.Base.IntVector2 EndPositionIntVector2
        {
            get { return new Assets.Base.IntVector2(_endPoistionX, _endPoistionY); }
        }
    }
}
