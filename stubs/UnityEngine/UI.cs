// Stand-in for Unity's engine: UnityEngine.UI (Graphic, Image, Text, Selectable, Button), held and
// not drawn. UI components live on a RectTransform.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        Material _material;

        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Material material
        {
            get { return _material ?? (_material = new Material(Shader.Find("UI/Default"))); }
            set { _material = value; }
        }

        internal override bool NeedsRectTransform { get { return true; } }

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            base.CopyEngineState(src, remap);
            var g = (Graphic)src;
            color = g.color;
            _material = g._material;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            base.CopyEngineState(src, remap);
            var i = (Image)src;
            sprite = i.sprite;
            fillAmount = i.fillAmount;
        }
    }

    public class Text : Graphic
    {
        string _text = "";
        TextGenerator _generator;

        public string text { get { return _text; } set { _text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        /// <summary>
        /// Fixed at 1 in this stub, whereas Unity derives it from the canvas scale factor.
        /// </summary>
        public float pixelsPerUnit { get { return 1f; } }

        /// <summary>The current text laid out on one line (see TextGenerator).</summary>
        public TextGenerator cachedTextGenerator
        {
            get { return _generator ?? (_generator = new TextGenerator(() => _text, () => fontSize)); }
        }

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            base.CopyEngineState(src, remap);
            var t = (Text)src;
            _text = t._text;
            font = t.font;
            fontSize = t.fontSize;
        }
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
    }

    public class Selectable : MonoBehaviour
    {
        Graphic _targetGraphic;

        public bool interactable { get; set; } = true;

        public ColorBlock colors { get; set; } = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
        };

        /// <summary>When not set, the Graphic on the same object (as the editor sets it when the button is added).</summary>
        public Graphic targetGraphic
        {
            get
            {
                if (_targetGraphic == null && !ReferenceEquals(gameObject, null)) return GetComponent<Graphic>();
                return _targetGraphic;
            }
            set { _targetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        internal override bool NeedsRectTransform { get { return true; } }

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            base.CopyEngineState(src, remap);
            var s = (Selectable)src;
            interactable = s.interactable;
            colors = s.colors;
            _targetGraphic = (Graphic)remap(s._targetGraphic);
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            base.CopyEngineState(src, remap);
            onClick = new ButtonClickedEvent();
            // A listener bound to a component of the copied hierarchy (as a scene's persistent
            // listener is) calls the copy's component.
            foreach (var call in ((Button)src).onClick._listeners)
            {
                var target = call.Target as Object;
                onClick._listeners.Add(ReferenceEquals(target, null) ? call
                    : (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), remap(target), call.Method));
            }
        }
    }
}
