// A stand-in for the Unity engine, which cannot run here: the frame, time, input, prefs and math,
// only what the game's scripts, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine;

// Not the engine's: the scene and the frame, which the example and the tests run.
public static class Engine
{
    public static List<GameObject> scene = new List<GameObject>();
    public static bool quit;
    internal static HashSet<GameObject> destroyed = new HashSet<GameObject>();
    static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

    public static IEnumerable<GameObject> active()
    {
        return scene.Where(g => g.activeInHierarchy).ToList();
    }

    static List<T> live<T>() where T : Component
    {
        return active().Where(g => !destroyed.Contains(g)).SelectMany(g => g.components.OfType<T>()).ToList();
    }

    public static void Frame(float seconds)
    {
        Time.deltaTime = seconds * Time.timeScale;
        Time.unscaledTime += seconds;
        List<MonoBehaviour> behaviours = live<MonoBehaviour>();
        foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
        {
            behaviour.started = true;
            behaviour.call("Start");
        }
        foreach (MonoBehaviour behaviour in behaviours)
        {
            behaviour.call("Update");
        }

        List<Collider2D> colliders = live<Collider2D>();
        foreach (Collider2D trigger in colliders.Where(c => c.isTrigger))
        {
            foreach (Collider2D other in colliders.Where(c => c.gameObject != trigger.gameObject))
            {
                Vector3 a = trigger.transform.position, b = other.transform.position;
                bool overlap = Math.Abs(a.x - b.x) * 2 < trigger.size.x + other.size.x && Math.Abs(a.y - b.y) * 2 < trigger.size.y + other.size.y;
                if (overlap && touching.Add((trigger, other)))
                {
                    // Only the trigger's own components are told, with the other collider as
                    // argument. Unity also calls OnTriggerEnter2D on the other object's scripts.
                    trigger.gameObject.components.ForEach(c => c.call("OnTriggerEnter2D", other));
                }
                else if (!overlap)
                {
                    touching.Remove((trigger, other));
                }
            }
        }

        List<Camera> cameras = live<Camera>();
        foreach (SpriteRenderer sprite in live<SpriteRenderer>())
        {
            Vector3 p = sprite.transform.position;
            bool seen = cameras.Any(c => Math.Abs(p.x - c.transform.position.x) <= c.orthographicSize * c.aspect && Math.Abs(p.y - c.transform.position.y) <= c.orthographicSize);
            if (sprite.visible && !seen)
            {
                sprite.gameObject.components.ForEach(c => c.call("OnBecameInvisible"));
            }
            sprite.visible = seen;
        }

        foreach (GameObject g in destroyed)
        {
            List<Transform> gone = g.transform.descendants().Prepend(g.transform).ToList();
            g.transform.SetParent(null);
            scene.RemoveAll(o => gone.Contains(o.transform));
        }
        destroyed.Clear();
        SceneManagement.SceneManager.loadPending();
        Input.down.Clear();
        Input.up.Clear();
    }
}

public static class Time
{
    public static float timeScale = 1;
    public static float deltaTime { get; internal set; }
    public static float unscaledTime { get; internal set; }
}

public enum KeyCode
{
    W,
    E,
    Escape,
    Mouse0
}

public static class Input
{
    internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
    internal static HashSet<KeyCode> up = new HashSet<KeyCode>();

    // Not the engine's, as Release: the player presses the key, or Mouse0 the left button, in the next frame.
    public static void Press(KeyCode key)
    {
        down.Add(key);
    }

    public static void Release(KeyCode key)
    {
        up.Add(key);
    }

    public static bool anyKeyDown
    {
        get { return down.Count > 0; }
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return down.Contains(key);
    }

    public static bool GetMouseButtonDown(int button)
    {
        return down.Contains(KeyCode.Mouse0 + button);
    }

    public static bool GetMouseButtonUp(int button)
    {
        return up.Contains(KeyCode.Mouse0 + button);
    }
}

public static class PlayerPrefs
{
    static readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MorseGame", "prefs.txt");
    static Dictionary<string, float> values = File.Exists(file)
        ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture))
        : new Dictionary<string, float>();

    public static float GetFloat(string key, float defaultValue = 0)
    {
        return values.TryGetValue(key, out float value) ? value : defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        values[key] = value;
        // Every change rewrites the whole file at once. Unity keeps prefs in memory and writes
        // them to disk on quit or on PlayerPrefs.Save.
        save();
    }

    public static void DeleteAll()
    {
        values.Clear();
        save();
    }

    static void save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
        File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
    }
}

public static class Application
{
    public static void Quit()
    {
        // Only sets the flag that ends the loop in Program.Main; the current frame and command
        // still finish.
        Engine.quit = true;
    }
}

public static class Random
{
    static System.Random random = new System.Random();

    public static float Range(float minInclusive, float maxInclusive)
    {
        return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static int Range(int minInclusive, int maxExclusive)
    {
        return random.Next(minInclusive, maxExclusive);
    }
}

public static class Mathf
{
    public static int Min(int a, int b)
    {
        return Math.Min(a, b);
    }

    public static int FloorToInt(float f)
    {
        return (int)Math.Floor(f);
    }
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static readonly Vector3 down = new Vector3(0, -1, 0);
    public static readonly Vector3 right = new Vector3(1, 0, 0);

    public static Vector3 operator +(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3 operator *(Vector3 a, float d)
    {
        return new Vector3(a.x * d, a.y * d, a.z * d);
    }
}

public struct Quaternion
{
}
