// Stand-in for the engine's built-in components the game touches: Camera (world maps to screen one to one),
// Canvas, Renderer/SpriteRenderer, Animator (IK calls are no-ops), AudioSource and AudioListener (silent).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }

        // The stand-in's screen is the world, one to one.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public bool pixelPerfect { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }

        /// <summary>
        /// Does nothing here, unlike the engine, where this call applies pending canvas layout and
        /// rebuilds at once.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class Renderer : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Material material { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        // The sprite's area around the object's position (a unit square when there is no sprite).
        public Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.Scale(transform.lossyScale, LocalSize);
                // Rotation is ignored and the box is centred on the position, so the sprite's
                // pivot plays no part; the engine's world bounds enclose the rotated sprite around
                // its pivot.
                return new Bounds(transform.position, size);
            }
        }

        internal virtual Vector3 LocalSize
        {
            get { return Vector3.one; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Vector3 LocalSize
        {
            get
            {
                if (sprite == null || sprite.pixelsPerUnit <= 0f)
                {
                    return base.LocalSize;
                }
                return new Vector3(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit, 0f);
            }
        }
    }

    public enum AvatarIKGoal
    {
        LeftFoot = 0,
        RightFoot = 1,
        LeftHand = 2,
        RightHand = 3,
    }

    public class Animator : Behaviour
    {
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
        {
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value)
        {
        }

        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation)
        {
        }

        public void SetIKRotationWeight(AvatarIKGoal goal, float value)
        {
        }
    }

    // Plays nothing; keeps the playing state the game reads.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop is called, whereas the engine clears it when a
            // non-looping clip finishes.
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }
}
