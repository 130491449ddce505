// A stand-in for the Unity engine, which cannot run here: objects, components and messages, only what
// the game's scripts, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;

    public static void Destroy(Object obj)
    {
        // Accepts only GameObjects. Any other Object fails the cast with InvalidCastException
        // here, where Unity would destroy a component or asset.
        Engine.destroyed.Add((GameObject)obj);
    }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
    {
        Dictionary<object, object> copies = new Dictionary<object, object>();
        GameObject copy = original.copy(copies);
        foreach (object component in copies.Values)
        {
            for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    if (value != null && copies.ContainsKey(value))
                    {
                        field.SetValue(component, copies[value]);
                    }
                }
            }
        }
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        copy.transform.SetParent(parent);
        return copy;
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public bool activeSelf = true;
    public Transform transform;
    internal List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.scene.Add(this);
    }

    public bool activeInHierarchy
    {
        get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value)
    {
        // Only flips the flag: no OnEnable or OnDisable is called, as Unity would call.
        activeSelf = value;
    }

    public T AddComponent<T>() where T : Component, new()
    {
        // No Awake or OnEnable is called here, unlike in Unity; Start comes later, from
        // Engine.Frame.
        T component = new T();
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : Component
    {
        return components.OfType<T>().FirstOrDefault();
    }

    public static GameObject Find(string name)
    {
        return Engine.active().FirstOrDefault(g => g.name == name);
    }

    public static GameObject FindWithTag(string tag)
    {
        return Engine.active().FirstOrDefault(g => g.tag == tag);
    }

    public void SendMessage(string methodName, object value = null)
    {
        deliver(methodName, value, new[] { this });
    }

    public void BroadcastMessage(string methodName, object value = null)
    {
        deliver(methodName, value, transform.descendants().Select(t => t.gameObject).Prepend(this));
    }

    static void deliver(string methodName, object value, IEnumerable<GameObject> objects)
    {
        bool received = false;
        foreach (GameObject g in objects.ToList())
        {
            foreach (Component component in g.components.ToList())
            {
                received |= component.call(methodName, value);
            }
        }
        if (!received)
        {
            Console.WriteLine("SendMessage " + methodName + " has no receiver!");
        }
    }

    internal GameObject copy(Dictionary<object, object> copies)
    {
        GameObject copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
        copies[this] = copy;
        copies[transform] = copy.transform;
        foreach (Component component in components.Skip(1))
        {
            Component clone = component.clone();
            clone.gameObject = copy;
            copy.components.Add(clone);
            copies[component] = clone;
        }
        foreach (Transform child in transform.children)
        {
            child.gameObject.copy(copies).transform.SetParent(copy.transform);
        }
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject;

    public Transform transform
    {
        get { return gameObject.transform; }
    }

    public T GetComponent<T>() where T : Component
    {
        return gameObject.GetComponent<T>();
    }

    public void SendMessage(string methodName, object value = null)
    {
        gameObject.SendMessage(methodName, value);
    }

    public void BroadcastMessage(string methodName, object value = null)
    {
        gameObject.BroadcastMessage(methodName, value);
    }

    internal Component clone()
    {
        return (Component)MemberwiseClone();
    }

    internal bool call(string methodName, object value = null)
    {
        MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
        return method != null;
    }
}

public class MonoBehaviour : Component
{
    internal bool started;

    public static void print(object message)
    {
        Console.WriteLine(message);
    }
}

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation;
    public Transform parent;
    internal List<Transform> children = new List<Transform>();

    public int childCount
    {
        get { return children.Count; }
    }

    public void SetParent(Transform newParent)
    {
        parent?.children.Remove(this);
        parent = newParent;
        parent?.children.Add(this);
    }

    internal IEnumerable<Transform> descendants()
    {
        return children.SelectMany(c => c.descendants().Prepend(c));
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute
{
}
