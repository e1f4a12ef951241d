// Stand-in for TextMeshPro (part of Unity's engine packages): TMP_Text, TextMeshProUGUI, TextMeshPro.
// Held, not drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        string _text = "";

        public string text { get { return _text; } set { _text = value ?? ""; } }

        internal override void CopyEngineState(Component src, Func<UnityEngine.Object, UnityEngine.Object> remap)
        {
            base.CopyEngineState(src, remap);
            _text = ((TMP_Text)src)._text;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
