// Stand-in for UnityEngine (engine not available here): renderers, materials, textures, sprites, camera, gizmos and particles; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public bool HasProperty(string property)
        {
            // Only _MainTex, _Color and properties given an offset count here, unlike Unity, which
            // answers from the properties the material's shader declares.
            return property == "_MainTex" || property == "_Color" || offsets.ContainsKey(property);
        }

        public void SetTextureOffset(string property, Vector2 offset)
        {
            offsets[property] = offset;
        }

        public Vector2 GetTextureOffset(string property)
        {
            Vector2 v;
            return offsets.TryGetValue(property, out v) ? v : new Vector2(0f, 0f);
        }
    }

    public class Renderer : Component
    {
        Material mat;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>
        /// With none assigned, this getter makes a new blank Material, unlike Unity, which returns
        /// an instance copied from the renderer's shared material.
        /// </summary>
        public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];

        public int positionCount
        {
            get { return points.Length; }
            set { Array.Resize(ref points, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < points.Length)
            {
                points[index] = position;
            }
            else
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
            }
        }

        public Vector3 GetPosition(int index)
        {
            return points[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
        }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Size read from PNG or JPEG data; anything else gives Unity's 8x8 stand-in image.
        internal static Texture2D FromBytes(byte[] b)
        {
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                return new Texture2D(BigEndian(b, 16, 4), BigEndian(b, 20, 4));
            }
            if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length && b[i] == 0xFF)
                {
                    int m = b[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        return new Texture2D(BigEndian(b, i + 7, 2), BigEndian(b, i + 5, 2));
                    }
                    i += 2 + BigEndian(b, i + 2, 2);
                }
            }
            return new Texture2D(8, 8);
        }

        static int BigEndian(byte[] b, int at, int n)
        {
            int v = 0;
            for (int i = 0; i < n; i++)
            {
                v = (v << 8) | b[at + i];
            }
            return v;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is ignored in this stub, unlike Unity, whose Sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public bool enableEmission { get; set; } = true;
        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
