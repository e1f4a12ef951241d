using System;

namespace Assets.Base
{
    /// <summary>
    /// A pair of integer coordinates: a cell of the board or the size of the board.
    /// </summary>
    [Serializable]
    public struct IntVector2
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
