/*
 * Stand-in of the game engine: what a player sees and hears. Nothing is drawn or played; the
 * components keep their state for the host's screen, and the audio source prints what it plays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Sprite : Object
    {
        /// <summary>
        /// Every sprite here is one unit square; Unity computes bounds from the texture size and
        /// pixels per unit.
        /// </summary>
        public Bounds bounds = new Bounds { size = new Vector3(1, 1, 0) };
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public Sprite sprite;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool playing;
        bool muted;

        public bool isPlaying { get { return playing; } }

        public bool mute
        {
            get { return muted; }
            set
            {
                muted = value;
                Say(value ? "mute" : "unmute", clip);
            }
        }

        public void Play()
        {
            playing = true;
            Say(loop ? "play loop" : "play", clip);
        }

        public void Stop()
        {
            playing = false;
            Say("stop", clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            Say("play once", clip);
        }

        void Say(string what, AudioClip clip)
        {
            Console.WriteLine("[audio] " + what + " " + (clip != null ? clip.name : "nothing"));
        }
    }

    /// <summary>
    /// An orthographic camera whose view is the 28 by 36 grid, centred on its position.
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        /// <summary>
        /// The view is a fixed 28 by 36 units, where Unity derives it from the orthographic size
        /// and the screen's aspect.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(offset.x / 28 + 0.5f, offset.y / 36 + 0.5f, offset.z);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
        public Color color;
    }

    public class Image : Behaviour
    {
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}
