// Stand-in for DOTween (DG.Tweening): the enums and the callback type the game uses.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad, InOutQuad, OutCubic, OutQuart, OutSine }

    public enum LoopType { Restart, Yoyo }

    internal static class EaseCurves
    {
        public static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
                case Ease.OutCubic: { float u = 1f - t; return 1f - u * u * u; }
                case Ease.OutQuart: { float u = 1f - t; return 1f - u * u * u * u; }
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2.0);
                default: return t;
            }
        }
    }
}
