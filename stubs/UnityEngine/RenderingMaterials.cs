// Stand-in for UnityEngine's Shader, Material and renderers (the Unity engine is not here): plain
// holders of their data. A Material keeps its properties by name in dictionaries, a Renderer its
// materials (getting `material` makes a per-renderer copy, as Unity does); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        private Shader(string name)
        {
            this.name = name;
        }

        /// <summary>A stable id per property name, the same key Material uses for that name.</summary>
        public static int PropertyToID(string name)
        {
            lock (propertyIds)
            {
                if (!propertyIds.TryGetValue(name, out int id))
                {
                    // Ids are handed out in order of first request, starting at 1, so a name's id
                    // depends on call order. Unity's ids are different numbers, though in both an
                    // id stays the same for the rest of the run.
                    id = propertyIds.Count + 1;
                    propertyIds[name] = id;
                }
                return id;
            }
        }

        /// <summary>The shader of that name (made on first use: the stand-in has no shader files), for hosts.</summary>
        public static Shader Find(string name)
        {
            lock (shaders)
            {
                // An unknown name gets a new shader rather than null, which is what Unity's Find
                // returns for a shader it does not have.
                if (!shaders.TryGetValue(name, out Shader shader))
                {
                    shader = new Shader(name);
                    shaders[name] = shader;
                }
                return shader;
            }
        }
    }

    public class Material : Object
    {
        private Shader materialShader;
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        private readonly Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();
        private readonly Dictionary<int, Vector2> scales = new Dictionary<int, Vector2>();
        private readonly Dictionary<int, Matrix4x4> matrices = new Dictionary<int, Matrix4x4>();
        private readonly Dictionary<int, float[]> floatArrays = new Dictionary<int, float[]>();
        private readonly Dictionary<int, Vector4[]> vectorArrays = new Dictionary<int, Vector4[]>();

        public Material(Shader shader)
        {
            materialShader = shader;
        }

        /// <summary>
        /// Internal here, unlike Unity, where a material can be built from another with a public
        /// constructor.
        /// </summary>
        internal Material(Material source)
        {
            materialShader = source.materialShader;
            name = source.name;
            Copy(source.floats, floats, v => v);
            Copy(source.vectors, vectors, v => v);
            Copy(source.textures, textures, v => v);
            Copy(source.offsets, offsets, v => v);
            Copy(source.scales, scales, v => v);
            Copy(source.matrices, matrices, v => v);
            Copy(source.floatArrays, floatArrays, v => (float[])v.Clone());
            Copy(source.vectorArrays, vectorArrays, v => (Vector4[])v.Clone());
        }

        private static void Copy<T>(Dictionary<int, T> from, Dictionary<int, T> to, Func<T, T> copy)
        {
            foreach (KeyValuePair<int, T> pair in from)
            {
                to[pair.Key] = copy(pair.Value);
            }
        }

        private static int Id(string name)
        {
            return Shader.PropertyToID(name);
        }

        /// <summary>
        /// A name that was never set gives the fallback passed in, since no shader declares
        /// defaults here; Unity returns the shader's own default for that property.
        /// </summary>
        private static T Get<T>(Dictionary<int, T> store, string name, T fallback)
        {
            return store.TryGetValue(Id(name), out T value) ? value : fallback;
        }

        public Shader shader
        {
            get { return materialShader; }
            set { materialShader = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public void SetFloat(string name, float value)
        {
            floats[Id(name)] = value;
        }

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public float GetFloat(string name)
        {
            return Get(floats, name, 0f);
        }

        public void SetColor(string name, Color value)
        {
            vectors[Id(name)] = new Vector4(value.r, value.g, value.b, value.a);
        }

        public Color GetColor(string name)
        {
            Vector4 v = Get(vectors, name, Vector4.zero);
            return new Color(v.x, v.y, v.z, v.w);
        }

        public void SetVector(string name, Vector4 value)
        {
            vectors[Id(name)] = value;
        }

        public Vector4 GetVector(string name)
        {
            return Get(vectors, name, Vector4.zero);
        }

        public void SetTexture(string name, Texture value)
        {
            textures[Id(name)] = value;
        }

        public Texture GetTexture(string name)
        {
            return Get(textures, name, null);
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            offsets[Id(name)] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            return Get(offsets, name, Vector2.zero);
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            scales[Id(name)] = value;
        }

        public Vector2 GetTextureScale(string name)
        {
            return Get(scales, name, Vector2.one);
        }

        public void SetMatrix(string name, Matrix4x4 value)
        {
            matrices[Id(name)] = value;
        }

        public Matrix4x4 GetMatrix(string name)
        {
            return Get(matrices, name, Matrix4x4.identity);
        }

        public void SetFloatArray(string name, float[] values)
        {
            floatArrays[Id(name)] = (float[])values.Clone();
        }

        public void SetVectorArray(string name, Vector4[] values)
        {
            vectorArrays[Id(name)] = (Vector4[])values.Clone();
        }

        public Vector4[] GetVectorArray(string name)
        {
            Vector4[] values = Get(vectorArrays, name, null);
            return values != null ? (Vector4[])values.Clone() : null;
        }

        /// <summary>True once a value of any kind has been set under that name (the stand-in has no shader source to ask).</summary>
        public bool HasProperty(string name)
        {
            int id = Id(name);
            return floats.ContainsKey(id) || vectors.ContainsKey(id) || textures.ContainsKey(id) || offsets.ContainsKey(id)
                || scales.ContainsKey(id) || matrices.ContainsKey(id) || floatArrays.ContainsKey(id) || vectorArrays.ContainsKey(id);
        }
    }

    public class Renderer : Component
    {
        private bool isEnabled = true;
        private Material[] slots = new Material[0];
        [NonSerialized] private bool[] instanced;

        public bool enabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public Material sharedMaterial
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set { SetFirst(value, false); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])slots.Clone(); }
            set
            {
                slots = value != null ? (Material[])value.Clone() : new Material[0];
                instanced = new bool[slots.Length];
            }
        }

        /// <summary>This renderer's own material: the shared one is copied on first access, as Unity does.</summary>
        public Material material
        {
            get { return slots.Length > 0 ? Instance(0) : null; }
            set { SetFirst(value, true); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])slots.Clone();
            }
            set
            {
                slots = value != null ? (Material[])value.Clone() : new Material[0];
                instanced = new bool[slots.Length];
                for (int i = 0; i < instanced.Length; i++)
                {
                    instanced[i] = true;
                }
            }
        }

        private bool[] Instanced()
        {
            if (instanced == null || instanced.Length != slots.Length)
            {
                Array.Resize(ref instanced, slots.Length);
            }
            return instanced;
        }

        private Material Instance(int index)
        {
            bool[] flags = Instanced();
            if (!flags[index] && slots[index] != null)
            {
                slots[index] = new Material(slots[index]) { name = slots[index].name + " (Instance)" };
                flags[index] = true;
            }
            return slots[index];
        }

        private void SetFirst(Material value, bool own)
        {
            if (slots.Length == 0)
            {
                slots = new Material[1];
            }
            slots[0] = value;
            Instanced()[0] = own;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Color spriteColor = Color.white;
        private Sprite spriteValue;

        public Color color
        {
            get { return spriteColor; }
            set { spriteColor = value; }
        }

        public Sprite sprite
        {
            get { return spriteValue; }
            set { spriteValue = value; }
        }
    }
}
