// Stand-in for the engine's camera, renderers, materials, textures, sprites, particles, audio
// and animation. They keep state and draw or play nothing; AudioSource remembers what it played.
// Animation and Animator may carry, as prefab data, which message a clip, trigger or bool state
// sends to the object and after how long.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in EngineHost.Live<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        private float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        // A plain orthographic mapping that ignores the camera's rotation.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * UnitsPerPixel, c.y + (position.y - Screen.height / 2f) * UnitsPerPixel, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width / 2f, (position.y - c.y) / UnitsPerPixel + Screen.height / 2f, position.z - c.z);
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, name = texture.name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Color color = Color.white;

        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

    }

    public class Renderer : Behaviour
    {
        [SerializeField] private Material _material;

        public Material material
        {
            get { return _material ?? (_material = new Material { name = name }); }
            set { _material = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    public class AudioClip : Object { }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        /// <summary>Not the engine's API: every clip this source played, in order.</summary>
        public readonly List<AudioClip> Played = new List<AudioClip>();

        /// <summary>
        /// isPlaying stays true after Play or PlayOneShot until Stop is called, since nothing plays
        /// out in this stub; in Unity it turns false on its own once the clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            Played.Add(clip);
            isPlaying = true;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Played.Add(oneShot);
            isPlaying = true;
        }

        public void Stop() { isPlaying = false; }
    }

    /// <summary>Not the engine's API: prefab data for a message sent when a clip, trigger or bool state plays.</summary>
    [Serializable]
    public class AnimationMessage
    {
        public string state;
        public string function;
        public float time;
    }

    public abstract class AnimatedBehaviour : Behaviour, IAnimated
    {
        public AnimationMessage[] messages = new AnimationMessage[0];
        private readonly List<KeyValuePair<AnimationMessage, float>> due = new List<KeyValuePair<AnimationMessage, float>>();

        protected void Schedule(string state)
        {
            foreach (AnimationMessage m in messages)
            {
                if (m.state == state) due.Add(new KeyValuePair<AnimationMessage, float>(m, Time.time + m.time));
            }
        }

        protected void Cancel(string state) { due.RemoveAll(d => d.Key.state == state); }

        protected virtual bool Repeats(string state) { return false; }

        void IAnimated.Tick()
        {
            foreach (KeyValuePair<AnimationMessage, float> entry in due.ToArray())
            {
                if (entry.Value > Time.time || !due.Remove(entry)) continue;
                if (Repeats(entry.Key.state)) due.Add(new KeyValuePair<AnimationMessage, float>(entry.Key, Time.time + Mathf.Max(entry.Key.time, Time.deltaTime)));
                gameObject.SendMessage(entry.Key.function);
            }
        }
    }

    public class Animation : AnimatedBehaviour
    {
        /// <summary>
        /// Returns true for any name, even one that matches no message or clip; Unity's
        /// Animation.Play returns false when it has no clip of that name to play.
        /// </summary>
        public bool Play(string animation)
        {
            foreach (AnimationMessage m in messages)
            {
                if (m.state != animation) Cancel(m.state);
            }
            Schedule(animation);
            return true;
        }
    }

    public class Animator : AnimatedBehaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>Not the engine's API: every trigger set so far, in order.</summary>
        public readonly List<string> Triggers = new List<string>();

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
            Schedule(name);
        }

        public void SetBool(string name, bool value)
        {
            bool old = GetBool(name);
            bools[name] = value;
            if (value && !old) Schedule(name);
            if (!value) Cancel(name);
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        protected override bool Repeats(string state) { return GetBool(state); }
    }
}
