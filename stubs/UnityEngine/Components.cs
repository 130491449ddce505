// A stand-in for the Unity engine, which cannot run here: sound, light, sprites, physics, camera, scene
// loading, UI and TextMeshPro, only what the game's scripts, the example and the tests call. Art is blank.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        public float volume = 1;
        public AudioClip clip;
        float end;

        public bool isPlaying
        {
            get { return Time.unscaledTime < end; }
        }

        public void Play()
        {
            end = Time.unscaledTime + clip.length;
            PlayOneShot(clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("~ " + clip.name + " plays at volume " + volume);
        }
    }

    public class Light : Component
    {
        public float range;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        internal bool visible;
    }

    public class Rigidbody2D : Component
    {
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
        public Vector3 size = new Vector3(1, 1, 0);
    }

    public class Camera : Component
    {
        public float orthographicSize;
        public float aspect;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        // Not the engine's: what each scene holds, made by a builder for its name.
        public static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active, pending;

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = active };
        }

        internal static void loadPending()
        {
            if (pending != null)
            {
                active = pending;
                pending = null;
                Engine.scene.Clear();
                builders[active]();
            }
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        Action<T0> listeners = delegate { };

        public void AddListener(Action<T0> call)
        {
            listeners += call;
        }

        public void Invoke(T0 arg0)
        {
            listeners(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();
        float m_Value;

        public float value
        {
            get { return m_Value; }
            // This stub keeps any value. Unity's Slider clamps value to minValue..maxValue (0 to 1
            // by default) and rounds it when wholeNumbers is set.
            set
            {
                if (m_Value != value)
                {
                    m_Value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}

namespace UnityEngine.UIElements
{
    // An empty placeholder: the scripts only name this namespace.
    public class VisualElement
    {
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.Events;

    public class TMP_Text : Component
    {
        public string text = "";
    }

    public class TMP_Dropdown : Component
    {
        /// <summary>
        /// Options are plain strings in this stub. TMP_Dropdown's options hold OptionData items, so
        /// Contains and IndexOf by text only work like this here.
        /// </summary>
        public List<string> options = new List<string>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        int m_Value;

        public int value
        {
            get { return m_Value; }
            set
            {
                value = Math.Clamp(value, 0, Math.Max(options.Count - 1, 0));
                if (m_Value != value)
                {
                    m_Value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<string> newOptions)
        {
            options.AddRange(newOptions);
        }
    }
}
