// Stand-in for Unity's engine: coroutines and yield instructions (run by UnityEngine.StandIn.World).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, OtherCoroutine }

        internal MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        internal Wait _wait;
        internal int _resumeFrame;
        internal double _until;
        internal int _eofTicket;
        internal Coroutine _awaited;

        internal Coroutine() { }
    }
}
