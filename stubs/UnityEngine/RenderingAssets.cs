// Stand-in for UnityEngine's textures, meshes and small assets (the Unity engine is not here): plain
// holders of their data. Texture2D and RenderTexture keep a Color array (ReadPixels copies between
// them), Mesh its arrays, MeshFilter its mesh (getting `mesh` makes a per-filter copy); nothing is drawn.
using System;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public class Texture : Object
    {
        internal int textureWidth;
        internal int textureHeight;
        private FilterMode filter = FilterMode.Bilinear;
        private TextureWrapMode wrap = TextureWrapMode.Repeat;

        public int width
        {
            get { return textureWidth; }
        }

        public int height
        {
            get { return textureHeight; }
        }

        public FilterMode filterMode
        {
            get { return filter; }
            set { filter = value; }
        }

        public TextureWrapMode wrapMode
        {
            get { return wrap; }
            set { wrap = value; }
        }

        /// <summary>The pixel a coordinate reads under the wrap mode (Unity's GetPixel does the same outside the texture).</summary>
        internal static int Wrap(int value, int size, TextureWrapMode mode)
        {
            switch (mode)
            {
                case TextureWrapMode.Repeat:
                    return (value % size + size) % size;
                case TextureWrapMode.Mirror:
                    int m = (value % (2 * size) + 2 * size) % (2 * size);
                    return m < size ? m : 2 * size - 1 - m;
                case TextureWrapMode.MirrorOnce:
                    return Mathf.Clamp(value < 0 ? -value - 1 : value, 0, size - 1);
                default:
                    return Mathf.Clamp(value, 0, size - 1);
            }
        }
    }

    public sealed class Texture2D : Texture
    {
        [NonSerialized] internal Color[] pixels;

        public Texture2D(int width, int height)
        {
            textureWidth = width;
            textureHeight = height;
            pixels = new Color[width * height];
        }

        /// <summary>Copies the colours in, row by row from the bottom left.</summary>
        public void SetPixels(Color[] colors)
        {
            if (colors.Length < pixels.Length)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            Array.Copy(colors, pixels, pixels.Length);
        }

        public Color GetPixel(int x, int y)
        {
            if (pixels.Length == 0)
            {
                return Color.clear;
            }
            return pixels[Wrap(y, height, wrapMode) * width + Wrap(x, width, wrapMode)];
        }

        /// <summary>Uploads to the graphics card in Unity; here the pixels are already where they are read.</summary>
        public void Apply()
        {
        }

        /// <summary>Copies a rectangle of RenderTexture.active's pixels to (destX, destY); nothing when no render texture with pixels is active (the screen is not drawn).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            if (from == null || from.pixels == null)
            {
                return;
            }
            int x0 = (int)source.x, y0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    int sx = x0 + i, sy = y0 + j, dx = destX + i, dy = destY + j;
                    int sourceIndex = sy * from.width + sx;
                    if (sx >= 0 && sx < from.width && sy >= 0 && sy < from.height && sourceIndex < from.pixels.Length
                        && dx >= 0 && dx < width && dy >= 0 && dy < height)
                    {
                        pixels[dy * width + dx] = from.pixels[sourceIndex];
                    }
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        private static RenderTexture activeTexture;

        /// <summary>What the texture holds, width*height colours row by row from the bottom left (nothing renders into it: a host fills it).</summary>
        [NonSerialized] public Color[] pixels;

        static RenderTexture()
        {
            EngineHost.ResetHooks += () => activeTexture = null;
        }

        public RenderTexture(int width, int height, int depth)
        {
            textureWidth = width;
            textureHeight = height;
            pixels = new Color[width * height];
        }

        public static RenderTexture active
        {
            get { return activeTexture; }
            set { activeTexture = value; }
        }
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private int[] triangleArray = new int[0];
        private Vector2[] uvArray = new Vector2[0];
        private Bounds meshBounds;

        public Mesh()
        {
        }

        /// <summary>A copy of the vertices; assigning copies the array in.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])vertexArray.Clone(); }
            set { vertexArray = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        /// <summary>A copy of the triangle indices; assigning copies them in and recalculates the bounds, as Unity does.</summary>
        public int[] triangles
        {
            get { return (int[])triangleArray.Clone(); }
            set
            {
                triangleArray = value != null ? (int[])value.Clone() : new int[0];
                RecalculateBounds();
            }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])uvArray.Clone(); }
            set { uvArray = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        public Bounds bounds
        {
            get { return meshBounds; }
            set { meshBounds = value; }
        }

        public void Clear()
        {
            vertexArray = new Vector3[0];
            triangleArray = new int[0];
            uvArray = new Vector2[0];
            meshBounds = default(Bounds);
        }

        public void RecalculateBounds()
        {
            Bounds result = new Bounds(vertexArray.Length > 0 ? vertexArray[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 vertex in vertexArray)
            {
                result.Encapsulate(vertex);
            }
            meshBounds = result;
        }

        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name + " Instance",
                vertexArray = (Vector3[])vertexArray.Clone(),
                triangleArray = (int[])triangleArray.Clone(),
                uvArray = (Vector2[])uvArray.Clone(),
                meshBounds = meshBounds
            };
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh filterMesh;
        [NonSerialized] private bool instanced;

        public Mesh sharedMesh
        {
            get { return filterMesh; }
            set
            {
                filterMesh = value;
                instanced = false;
            }
        }

        /// <summary>This filter's own mesh: the shared one is copied on first access (a new one made if there is none), as Unity does.</summary>
        public Mesh mesh
        {
            get
            {
                if (filterMesh == null)
                {
                    filterMesh = new Mesh();
                    instanced = true;
                }
                else if (!instanced)
                {
                    filterMesh = filterMesh.Copy();
                    instanced = true;
                }
                return filterMesh;
            }
            set
            {
                filterMesh = value;
                instanced = true;
            }
        }
    }

    public sealed class TextAsset : Object
    {
        private readonly string content;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            content = text;
        }

        public string text
        {
            get { return content; }
        }
    }

    [Serializable]
    public sealed class Gradient
    {
        public Gradient()
        {
        }
    }
}
