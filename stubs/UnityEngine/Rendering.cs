// Stand-in for Unity's rendering, animation and audio: cameras, sprites, textures, materials,
// particles, animators and audio sources hold their values and draw or play nothing.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text;

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    public class Texture : Object
    {
        public int width = 1;
        public int height = 1;
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32,
        Default
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        /// <summary>
        /// Both ReadPixels and Apply do nothing here, so the texture never receives pixels, unlike
        /// Unity, which copies from the active render target and uploads on Apply.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Each call here makes a new texture and ReleaseTemporary ignores it, unlike Unity, which
        /// reuses textures from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depth = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            return new RenderTexture(width, height, depth);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture?.name };
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public float orthographicSize = 6.4f;
        public int RenderCount;

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }

        /// <summary>
        /// Unlike Unity, which draws the camera's view, this only counts the calls in RenderCount.
        /// </summary>
        public void Render()
        {
            RenderCount++;
        }

        float UnitsPerPixel
        {
            get { return orthographicSize * 2f / Screen.height; }
        }

        /// <summary>
        /// Assumes an unrotated orthographic camera, unlike Unity's full projection: with size 6.4
        /// and a height of 1280, one unit is 100 pixels, so a point 1 unit right of the camera
        /// gives x 460.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            return new Vector3(Screen.width / 2f + d.x / UnitsPerPixel, Screen.height / 2f + d.y / UnitsPerPixel, d.z);
        }
    }

    /// <summary>What ParticleSystem and AudioSource share here (not a Unity class): they only remember whether they play.</summary>
    public abstract class PlaybackBehaviour : Behaviour
    {
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class ParticleSystem : PlaybackBehaviour
    {
        public bool enableEmission = true;
        public int EmittedCount;
        MainModule mainModule = new MainModule();
        EmissionModule emissionModule = new EmissionModule();

        public MainModule main
        {
            get { return mainModule; }
        }

        public EmissionModule emission
        {
            get { return emissionModule; }
        }

        public void Emit(int count)
        {
            EmittedCount += count;
        }

        public void Emit(EmitParams emitParams, int count)
        {
            EmittedCount += count;
        }

        public class MainModule
        {
            public MinMaxGradient startColor = new MinMaxGradient(Color.white);
            public MinMaxCurve startRotation = new MinMaxCurve(0f);
        }

        public class EmissionModule
        {
            public bool enabled = true;
        }

        public struct MinMaxGradient
        {
            public Color colorMin;
            public Color colorMax;

            public MinMaxGradient(Color color)
            {
                colorMin = colorMax = color;
            }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct EmitParams
        {
        }
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;

        public void Play(string stateName, int layer, float normalizedTime = 0f)
        {
        }

        /// <summary>
        /// Always reports a length of 1, unlike Unity, which gives the current state's real length.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo { length = 1f };
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : PlaybackBehaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
    }
}
