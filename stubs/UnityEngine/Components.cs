// Stand-in for the Unity engine (not Unity itself): components and assets that hold plain state.
// Nothing is drawn and no sound or video is played.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum TextAlignment { Left, Center, Right }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Camera : Behaviour
    {
        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
    }

    public class AudioClip : Object { }
    public class Font : Object { }
    public class Sprite : Object { }

    public class Shader : Object
    {
        /// <summary>
        /// Returns a new shader with the given name for any name, unlike Unity, which gives null
        /// for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Color color = Color.white;
        /// <summary>
        /// The shader is ignored here, while Unity builds the material from it. HasProperty below
        /// knows only "_Color", where Unity asks the shader.
        /// </summary>
        public Material(Shader shader) { }
        public bool HasProperty(string propertyName) => propertyName == "_Color";
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        bool playing;

        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        /// <summary>
        /// Plays nothing in this stub, whereas Unity plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Renderer : Component
    {
        Material instance;
        public int sortingOrder;
        public Material material { get => instance ??= new Material(null); set => instance = value; }
        /// <summary>
        /// Returns the same object as material and creates it on first read. In Unity, reading
        /// material gives the renderer its own copy, separate from sharedMaterial.
        /// </summary>
        public Material sharedMaterial { get => material; set => instance = value; }
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text;
        public Font font;
        public int fontSize;
        public float characterSize = 1f;
        public TextAlignment alignment;
        public TextAnchor anchor;
        public Color color = Color.white;
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var call in listeners.ToList()) call(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        // Listeners are not serialized: a copy of a button starts with none.
        [System.NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public float matchWidthOrHeight;
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }

    public class VideoClip : Object
    {
        public double length;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public VideoSource source;
        public VideoAudioOutputMode audioOutputMode;
        public VideoRenderMode renderMode;
        public Camera targetCamera;
        public VideoAspectRatio aspectRatio;
        public VideoClip clip;
        bool playing;
        double time;

        /// <summary>Raised once the clip's length has played.</summary>
        public event EventHandler loopPointReached;

        public void Play() => playing = true;
        public void Stop() { playing = false; time = 0; }

        void Update()
        {
            if (!playing || clip == null) return;
            time += Time.unscaledDeltaTime;
            if (time < clip.length) return;
            Stop();
            loopPointReached?.Invoke(this);
        }
    }
}
