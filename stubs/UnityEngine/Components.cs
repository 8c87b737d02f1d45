// A plain stand-in for Unity, written from what the game's scripts call: cameras, physics, rendering, sound, animation and the immediate-mode GUI.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Material : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class AudioClip : Object { }
    public class AnimationClip : Object { }
    public class AnimationState : Object { }

    // An orthographic camera looking along +z, its view orthographicSize high around its position.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => GameObject.scene.Find(o => o.tag == "MainCamera" && o.activeInHierarchy && o.GetComponent<Camera>())?.GetComponent<Camera>();
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// The ray always starts at the camera's z and points along world +z, as for an unrotated
        /// orthographic camera. Unity's ray follows the camera's projection and rotation instead.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Ray(new Vector3(eye.x + (position.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                eye.y + (position.y / Screen.height - 0.5f) * 2 * orthographicSize, eye.z), new Vector3(0, 0, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(((position.x - eye.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((position.y - eye.y) / (2 * orthographicSize) + 0.5f) * Screen.height, position.z - eye.z);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Transform transform;
        public Collider collider;
    }

    // A box of its object's scale around its position.
    public class Collider : Behaviour { }

    public static class Physics
    {
        /// <summary>
        /// Each enabled collider is tested here as an axis-aligned box the size of its object's
        /// lossyScale, whatever its shape or rotation. Unity tests the real collider geometry.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            foreach (GameObject o in GameObject.scene)
            {
                Collider collider = o.GetComponent<Collider>();
                if (!collider || !collider.enabled || !o.activeInHierarchy)
                    continue;
                Vector3 center = o.transform.position, size = o.transform.lossyScale;
                float near = 0, far = nearest;
                for (int axis = 0; axis < 3; axis++)
                {
                    float start = ray.origin[axis], step = ray.direction[axis], low = center[axis] - Math.Abs(size[axis]) / 2, high = center[axis] + Math.Abs(size[axis]) / 2;
                    if (step == 0 && (start < low || start > high))
                        far = -1;
                    else if (step != 0)
                    {
                        near = Math.Max(near, Math.Min((low - start) / step, (high - start) / step));
                        far = Math.Min(far, Math.Max((low - start) / step, (high - start) / step));
                    }
                }
                if (near <= far)
                {
                    nearest = near;
                    hitInfo.collider = collider;
                    hitInfo.transform = o.transform;
                }
            }
            return hitInfo.collider;
        }
    }

    public class Renderer : Behaviour
    {
        public Material sharedMaterial;

        /// <summary>
        /// The getter returns the shared material here, whereas Unity's getter gives the renderer
        /// its own copy.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class LineRenderer : Renderer
    {
        /// <summary>
        /// This stub holds only points 0 and 1, while Unity's LineRenderer keeps positionCount
        /// points.
        /// </summary>
        readonly Vector3[] positions = new Vector3[2];
        public float startWidth, endWidth;

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class ParticleSystem : Component
    {
        bool emitting = true;

        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) => this.system = system;

            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }
    }

    public enum AudioRolloffMode { Logarithmic, Linear }

    public class AudioSource : Behaviour
    {
        public float volume = 1, spatialBlend;
        public bool playOnAwake = true, loop;
        public AudioClip clip;
        public AudioRolloffMode rolloffMode;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play only sets isPlaying, which stays true until Stop, and PlayOneShot does nothing.
        /// Unity plays the clips and clears isPlaying when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip) { }
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name] => states.TryGetValue(name, out AnimationState state) ? state : null;

        /// <summary>
        /// AddClip keeps only the name and Play does nothing here, while Unity stores the clip and
        /// plays it.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName) => states[newName] = new AnimationState { name = newName };

        public void Play(string animation) { }
    }

    public class GUIStyle
    {
        /// <summary>
        /// Every name gives the same blank style here, while Unity looks the name up in the current
        /// GUI skin.
        /// </summary>
        public static implicit operator GUIStyle(string styleName) => new GUIStyle();
    }

    // Keeps what the last OnGUI pass drew, in screen rects with y down from the top, for the host to show.
    public static class GUI
    {
        public static Color color = Color.white;
        public static readonly List<(string what, string text, Rect rect)> drawn = new List<(string, string, Rect)>();
        static Vector2 group;

        internal static void Begin()
        {
            drawn.Clear();
            group = new Vector2(0, 0);
        }

        static Rect Draw(string what, string text, Rect position)
        {
            Rect rect = new Rect(position.x + group.x, position.y + group.y, position.width, position.height);
            drawn.Add((what, text, rect));
            return rect;
        }

        public static void BeginGroup(Rect position, string text, GUIStyle style)
        {
            Rect rect = Draw("group", text, position);
            group = new Vector2(rect.x, rect.y);
        }

        /// <summary>
        /// This returns straight to the screen origin, so nested groups are not unwound one level
        /// at a time as they are in Unity.
        /// </summary>
        public static void EndGroup() => group = new Vector2(0, 0);

        public static void DrawTexture(Rect position, Texture image) => Draw("texture", image.name, position);

        public static void Label(Rect position, string text) => Draw("label", text, position);

        public static bool Button(Rect position, string text)
        {
            Rect rect = Draw("button", text, position);
            float x = Input.mousePosition.x, y = Screen.height - Input.mousePosition.y;
            return Input.GetMouseButtonDown(0) && x >= rect.x && x <= rect.x + rect.width && y >= rect.y && y <= rect.y + rect.height;
        }
    }
}
