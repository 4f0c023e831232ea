// Stand-in for UnityEngine (built-in components and assets): Camera, AudioSource, AudioClip, Animator, Collider2D,
// Canvas, CanvasGroup, Sprite, TextAsset, Font, Material. State only: nothing is drawn or heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first enabled Camera under the scene roots, then under the kept roots, with no
        /// tag check. Unity's Camera.main only considers cameras tagged MainCamera.
        /// </summary>
        public static Camera main => Host.sceneRoots.Concat(Host.keepRoots).ToArray()
            .SelectMany(r => r.GetComponentsInChildren<Camera>()).FirstOrDefault(c => c.enabled);
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;   // screen space = world space here
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool playOnAwake = true;
        bool playing;
        float startedAt;

        public bool isPlaying => playing && clip != null && (loop || Host.Now - startedAt < clip.length);
        public void Play() { playing = true; startedAt = Host.Now; }
        public void Stop() => playing = false;
        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => playing = false;
    }

    public class Animator : Behaviour
    {
        readonly List<string> triggers = new List<string>();
        public IReadOnlyList<string> Triggers => triggers;   // for the host: every trigger set so far
        /// <summary>
        /// Only records the name: there are no states or transitions for a trigger to fire or
        /// reset.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public Material(string name) { this.name = name; }
        public void SetInt(string name, int value) => ints[name] = value;
        public int GetInt(string name) => ints.TryGetValue(name, out var v) ? v : 0;
    }
}
