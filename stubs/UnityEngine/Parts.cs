// A plain stand-in for the Unity engine and its UI, audio, TextMeshPro and post-processing parts,
// written from the game's calls (see README): plain 2D physics and components that keep their
// state. Nothing is drawn or heard. Not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        internal HashSet<Collider2D> triggers = new HashSet<Collider2D>();
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>How far this box and another overlap on x and y; negative is the gap between them.</summary>
        internal (float x, float y) Overlap(BoxCollider2D other)
        {
            Vector3 p = transform.position, q = other.transform.position, s = transform.localScale, t = other.transform.localScale;
            return ((size.x * Math.Abs(s.x) + other.size.x * Math.Abs(t.x)) / 2 - Math.Abs(p.x - q.x),
                (size.y * Math.Abs(s.y) + other.size.y * Math.Abs(t.y)) / 2 - Math.Abs(p.y - q.y));
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        /// <summary>True when the collider's box overlaps or touches an enabled collider on a layer of the mask.</summary>
        public static bool IsTouchingLayers(Collider2D collider, LayerMask layerMask)
        {
            return Engine.Live<BoxCollider2D>().Where(c => c.gameObject != collider.gameObject && (layerMask.value & 1 << c.gameObject.layer) != 0)
                .Select(((BoxCollider2D)collider).Overlap).Any(o => o.x >= -0.01f && o.y >= -0.01f);
        }

        /// <summary>Moves each body by its velocity after gravity, pushes it out of solid boxes along the axis of least overlap, and reports triggers it starts to overlap.</summary>
        internal static void Step(float dt)
        {
            List<BoxCollider2D> colliders = Engine.Live<BoxCollider2D>();
            foreach (Rigidbody2D body in Engine.Live<Rigidbody2D>())
            {
                body.velocity = new Vector2(body.velocity.x + gravity.x * body.gravityScale * dt, body.velocity.y + gravity.y * body.gravityScale * dt);
                Transform t = body.transform;
                t.position += new Vector3(body.velocity.x * dt, body.velocity.y * dt);
                BoxCollider2D box = body.GetComponent<BoxCollider2D>();
                if (box == null || !box.enabled)
                    continue;
                var entered = new HashSet<Collider2D>();
                foreach (BoxCollider2D other in colliders.Where(c => c.gameObject != body.gameObject))
                {
                    (float x, float y) = box.Overlap(other);
                    if (x <= 0 || y <= 0)
                        continue;
                    if (other.isTrigger)
                        entered.Add(other);
                    else if (x < y)
                    {
                        t.position += new Vector3(t.position.x < other.transform.position.x ? -x : x, 0);
                        body.velocity.x = 0;
                    }
                    else
                    {
                        t.position += new Vector3(0, t.position.y < other.transform.position.y ? -y : y);
                        body.velocity.y = 0;
                    }
                }
                foreach (Collider2D other in entered.Where(c => !body.triggers.Contains(c)))
                {
                    foreach (MonoBehaviour b in body.gameObject.components.OfType<MonoBehaviour>().ToList())
                        b.Send("OnTriggerEnter2D", other);
                    foreach (MonoBehaviour b in other.gameObject.components.OfType<MonoBehaviour>().ToList())
                        b.Send("OnTriggerEnter2D", box);
                }
                body.triggers = entered;
            }
        }
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, bool> flags = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => flags[name] = value;
    }

    /// <summary>Keeps whether it plays; Play adds it to started, which the host reads and clears.</summary>
    public class AudioSource : Behaviour
    {
        public static readonly List<AudioSource> started = new List<AudioSource>();
        public bool playOnAwake;

        public bool isPlaying { get; private set; }
        public bool paused { get; private set; }

        public void Play()
        {
            isPlaying = true;
            paused = false;
            started.Add(this);
        }

        public void Stop() => isPlaying = paused = false;

        public void Pause()
        {
            paused |= isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying |= paused;
            paused = false;
        }

        internal override void Awaken()
        {
            if (playOnAwake)
                Play();
        }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
    }

    public class SpriteRenderer : Behaviour
    {
    }

    public class TrailRenderer : Behaviour
    {
        public bool emitting;
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public readonly Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>
        /// This stub stores any name and always returns true. Unity's AudioMixer returns false when
        /// no exposed parameter has that name.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        /// <summary>
        /// Here this is always one shared instance, even in a scene with no EventSystem. In Unity,
        /// current is null when no EventSystem is active.
        /// </summary>
        public static EventSystem current = new EventSystem();
        /// <summary>Set by the host while the pointer is over UI.</summary>
        public bool pointerOverUI;

        public bool IsPointerOverGameObject() => pointerOverUI;
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeComponent
    {
        public bool active;
    }

    public class VolumeProfile
    {
        public readonly List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class Volume : Behaviour
    {
        public VolumeProfile profile;
    }
}

namespace UnityEngine.Rendering.HighDefinition
{
    public class Vignette : UnityEngine.Rendering.VolumeComponent
    {
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TMP_Dropdown : Behaviour
    {
        public readonly List<string> options = new List<string>();
        public string caption = "";
        int chosen;

        public int value
        {
            get => chosen;
            // Setting value here goes through SetValueWithoutNotify, and the stub has no
            // onValueChanged event, so no listener runs. In TextMeshPro, the value setter also
            // invokes onValueChanged.
            set => SetValueWithoutNotify(value);
        }

        public void SetValueWithoutNotify(int input)
        {
            chosen = input;
            RefreshShownValue();
        }

        public void ClearOptions() => options.Clear();
        public void AddOptions(List<string> newOptions) => options.AddRange(newOptions);
        public void RefreshShownValue() => caption = chosen < options.Count ? options[chosen] : "";
    }
}
