// Stand-in for Unity's engine: rendering parts, held and not drawn (Renderer, SpriteRenderer,
// LineRenderer, Material, Shader, Sprite, Texture2D with a real PNG encoder, Camera, ParticleSystem,
// TextMesh, CanvasGroup, Font, TextGenerator).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material _material;

        public bool enabled { get; set; } = true;

        /// <summary>Never null: a default material is made on first use.</summary>
        public Material material
        {
            // The getter hands back the same Material each time, and CopyEngineState lets a clone
            // share its source's Material, unlike Unity, where material gives each renderer its
            // own copy of the shared material.
            get { return _material ?? (_material = new Material(Shader.Find("Sprites/Default"))); }
            set { _material = value; }
        }

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            var r = (Renderer)src;
            enabled = r.enabled;
            _material = r._material;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            base.CopyEngineState(src, remap);
            var s = (SpriteRenderer)src;
            color = s.color;
            sprite = s.sprite;
        }
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> _positions = new List<Vector3>();

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return _positions.Count; }
            set
            {
                while (_positions.Count > Math.Max(0, value)) _positions.RemoveAt(_positions.Count - 1);
                while (_positions.Count < value) _positions.Add(Vector3.zero);
            }
        }

        public void SetVertexCount(int count) { positionCount = count; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= _positions.Count) Debug.LogError("LineRenderer.SetPosition index out of bounds!");
            else _positions[index] = position;
        }

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            base.CopyEngineState(src, remap);
            var l = (LineRenderer)src;
            _positions.Clear();
            _positions.AddRange(l._positions);
            startColor = l.startColor;
            endColor = l.endColor;
        }
    }

    public class Shader : Object
    {
        Shader(string name) { _name = name; }

        /// <summary>
        /// Any name gives a new Shader with that name in this stub, unlike Unity, which returns
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader(name); }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            _name = shader == null ? "Material" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            _name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Texture : Object
    {
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5,
    }

    public class Texture2D : Texture
    {
        readonly int _width, _height;
        readonly Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        /// <summary>
        /// mipChain is ignored here and no mip levels are kept, unlike Unity, which builds a mip
        /// chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _width = width;
            _height = height;
            format = textureFormat;
            _pixels = new Color32[Math.Max(0, width) * Math.Max(0, height)];
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = new Color32(0, 0, 0, 255);
        }

        public override int width { get { return _width; } }
        public override int height { get { return _height; } }
        public TextureFormat format { get; }

        /// <summary>Copies the screen (nothing is drawn: black) into the texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx >= 0 && ty >= 0 && tx < _width && ty < _height) _pixels[ty * _width + tx] = new Color32(0, 0, 0, 255);
                }
        }

        /// <summary>
        /// Empty in this stub: pixels live only in _pixels, while Unity uploads the pixel changes
        /// to the graphics card here.
        /// </summary>
        public void Apply() { }

        /// <summary>A valid PNG of the pixels (RGB for RGB24, RGBA otherwise); row 0 is the bottom row, as in Unity.</summary>
        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            int bpp = alpha ? 4 : 3;
            var compressed = new MemoryStream();
            using (var z = new ZLibStream(compressed, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + _width * bpp];
                for (int y = _height - 1; y >= 0; y--)
                {
                    int k = 1;
                    for (int x = 0; x < _width; x++)
                    {
                        var p = _pixels[y * _width + x];
                        row[k++] = p.r;
                        row[k++] = p.g;
                        row[k++] = p.b;
                        if (alpha) row[k++] = p.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, (uint)_width);
            BigEndian(header, 4, (uint)_height);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", compressed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static uint[] _crcTable;

        static void Chunk(Stream s, string type, byte[] data)
        {
            if (_crcTable == null)
            {
                _crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    _crcTable[n] = c;
                }
            }
            var buf = new byte[4];
            BigEndian(buf, 0, (uint)data.Length);
            s.Write(buf, 0, 4);
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Buffer.BlockCopy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFFu;
            foreach (var b in body) crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            BigEndian(buf, 0, crc ^ 0xFFFFFFFFu);
            s.Write(buf, 0, 4);
        }
    }

    public class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, _name = texture == null ? "" : texture.name };
        }
    }

    /// <summary>Orthographic camera; main is the first Camera on an active scene object.</summary>
    public class Camera : Behaviour
    {
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get
            {
                // Tags are not checked in this stub, unlike Unity, where main is the first enabled
                // camera tagged MainCamera.
                foreach (var o in StandIn.World.Find(typeof(Camera), false)) return (Camera)o;
                return null;
            }
        }

        /// <summary>Screen pixels (1080 x 1920, origin bottom left) to world units; z is added to the camera's z.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The camera's rotation is ignored in this stub, while Unity maps the point through
            // the camera's full transform.
            float half = Screen.height / 2f;
            var c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) / half * orthographicSize,
                               c.y + (position.y - half) / half * orthographicSize,
                               c.z + position.z);
        }

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            base.CopyEngineState(src, remap);
            var c = (Camera)src;
            backgroundColor = c.backgroundColor;
            orthographicSize = c.orthographicSize;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public Color startColor { get; set; } = Color.white;

        /// <summary>
        /// Only the flag is set in this stub: nothing is emitted, and child systems are not started
        /// as they are in Unity.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            startColor = ((ParticleSystem)src).startColor;
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            var t = (TextMesh)src;
            text = t.text;
            color = t.color;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;

        internal override bool NeedsRectTransform { get { return true; } }

        internal override void CopyEngineState(Component src, Func<Object, Object> remap)
        {
            base.CopyEngineState(src, remap);
            var g = (CanvasGroup)src;
            alpha = g.alpha;
            interactable = g.interactable;
            blocksRaycasts = g.blocksRaycasts;
        }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { _name = name ?? ""; }
    }

    public struct UIVertex
    {
        public Vector3 position;
    }

    /// <summary>Lays text out on one line: character i spans x from i*w to (i+1)*w, y from 0 to the font size.</summary>
    public class TextGenerator
    {
        readonly Func<string> _text;
        readonly Func<float> _size;

        internal TextGenerator(Func<string> text, Func<float> size)
        {
            _text = text;
            _size = size;
        }

        /// <summary>Characters laid out: the text's length plus one (the end of the text).</summary>
        public int characterCount { get { return (_text() ?? "").Length + 1; } }

        /// <summary>Four vertices a character (top left, top right, bottom right, bottom left).</summary>
        public IList<UIVertex> verts
        {
            get
            {
                float h = _size(), w = h / 2f;
                var list = new List<UIVertex>();
                for (int i = 0; i < characterCount; i++)
                {
                    list.Add(new UIVertex { position = new Vector3(i * w, h) });
                    list.Add(new UIVertex { position = new Vector3((i + 1) * w, h) });
                    list.Add(new UIVertex { position = new Vector3((i + 1) * w, 0f) });
                    list.Add(new UIVertex { position = new Vector3(i * w, 0f) });
                }
                return list;
            }
        }
    }
}
