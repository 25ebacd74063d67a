// Stand-in for the engine's assets: Sprite, Texture, Texture2D (real pixels, PNG encoding), RenderTexture,
// Material, Shader, AudioClip, TextAsset, ScriptableObject, plus Graphics.Blit, ImageConversion and ScreenCapture.
// Art is blank: textures start transparent, a screenshot is a blank screen-sized texture.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private Color32[] _pixels;

        private Texture2D() : this(0, 0)
        {
        }

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        private void Resize(int w, int h)
        {
            base.width = w;
            base.height = h;
            _pixels = new Color32[w * h];
        }

        public override int width
        {
            get { return base.width; }
            set { Resize(value, height); }
        }

        public override int height
        {
            get { return base.height; }
            set { Resize(width, value); }
        }

        internal Color32[] Pixels
        {
            get { return _pixels; }
        }

        /// <summary>
        /// Both overloads are empty because the pixels live only in the array above; the engine's
        /// Apply uploads changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])_pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length)
            {
                throw new ArgumentException("SetPixels32: the array size does not match the texture.");
            }
            Array.Copy(colors, _pixels, colors.Length);
        }

        // Copies from the active RenderTexture (blank screen when none) into this texture at destX, destY.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x;
            int sy = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x;
                    int ty = destY + y;
                    if (tx < 0 || ty < 0 || tx >= width || ty >= height)
                    {
                        continue;
                    }
                    Color32 c = new Color32(0, 0, 0, 255);
                    if (rt != null && sx + x < rt.width && sy + y < rt.height && sx + x >= 0 && sy + y >= 0)
                    {
                        c = rt.Pixels[(sy + y) * rt.width + sx + x];
                    }
                    _pixels[ty * width + tx] = c;
                }
            }
        }

        // Reads the size from a PNG or JPEG header; the picture itself stays blank.
        public bool LoadImage(byte[] data)
        {
            int w;
            int h;
            if (!ImageConversion.ReadSize(data, out w, out h))
            {
                return false;
            }
            Resize(w, h);
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        internal readonly Color32[] Pixels;

        public RenderTexture(int width, int height, int depth)
        {
            base.width = width;
            base.height = height;
            Pixels = new Color32[width * height];
        }

        public static RenderTexture active { get; set; }
    }

    public sealed class Graphics
    {
        // Nearest-neighbour scaling of the source into dest.
        public static void Blit(Texture source, RenderTexture dest)
        {
            Texture2D src = source as Texture2D;
            // Only a Texture2D source is copied here, so any other source, such as a
            // RenderTexture, leaves dest unchanged; the engine's Blit accepts any texture and
            // draws it on the GPU.
            if (src == null || dest == null || src.width == 0 || src.height == 0)
            {
                return;
            }
            for (int y = 0; y < dest.height; y++)
            {
                for (int x = 0; x < dest.width; x++)
                {
                    int sx = x * src.width / dest.width;
                    int sy = y * src.height / dest.height;
                    dest.Pixels[y * dest.width + x] = src.Pixels[sy * src.width + sx];
                }
            }
        }
    }

    public class ScreenCapture
    {
        /// <summary>
        /// This returns an opaque black texture of the screen's size, while the engine returns the
        /// rendered frame.
        /// </summary>
        public static Texture2D CaptureScreenshotAsTexture()
        {
            Texture2D tex = new Texture2D(Screen.width, Screen.height);
            Color32[] black = new Color32[tex.width * tex.height];
            for (int i = 0; i < black.Length; i++)
            {
                black[i] = new Color32(0, 0, 0, 255);
            }
            tex.SetPixels32(black);
            return tex;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        internal Texture2D texture { get; private set; }
        internal Rect rect { get; private set; }
        internal Vector2 pivot { get; private set; }
        internal float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = pivot;
            s.pixelsPerUnit = pixelsPerUnit;
            return s;
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        /// <summary>
        /// Any name returns a shader, which is made on first request and then reused for that name;
        /// the engine's Shader.Find returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!_shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                _shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        internal Shader shader { get; private set; }
    }

    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            this.text = text ?? "";
        }

        public string text { get; private set; }
    }

    public class ScriptableObject : Object
    {
    }
}
