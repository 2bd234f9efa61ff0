// Stand-in for the Unity engine: the members GarneNor and its example call. The engine's messages
// (Awake, Start, FixedUpdate, InvokeRepeating, OnDestroy) are called by name, and Time.Pass plays
// the frames; AssetBundle reads the text placeholder described in the README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
  public class Object
  {
    public virtual string name { get; set; }

    public static void Destroy(Object obj)
    {
      if (obj is GameObject gameObject)
        foreach (Component component in gameObject.components)
        {
          MonoBehaviour.live.Remove(component as MonoBehaviour);
          Send(component, "OnDestroy");
        }
    }

    internal static void Send(object target, string message)
    {
      target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
    }
  }

  public class GameObject : Object
  {
    internal readonly List<Component> components = new();
    public Transform transform;
    public bool activeSelf { get; private set; } = true;

    public GameObject(string name = "GameObject")
    {
      this.name = name;
      transform = AddComponent<Transform>();
    }

    public Component AddComponent(Type type)
    {
      Component component = (Component)Activator.CreateInstance(type);
      component.gameObject = this;
      components.Add(component);
      if (component is MonoBehaviour behaviour)
        MonoBehaviour.live.Add(behaviour);
      if (activeSelf)
        component.Wake();
      return component;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// Activating wakes the components that have not had their Awake yet.
    /// </summary>
    public void SetActive(bool value)
    {
      activeSelf = value;
      if (value)
        components.ForEach(component => component.Wake());
    }
  }

  public class Component : Object
  {
    public GameObject gameObject;
    private bool awake;

    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal void Wake()
    {
      if (awake)
        return;
      awake = true;
      Send(this, "Awake");
    }
  }

  public class Transform : Component, IEnumerable
  {
    internal readonly List<Transform> children = new();

    /// <summary>
    /// A direct child by name, or null.
    /// </summary>
    public Transform Find(string n) => children.Find(child => child.name == n);

    public IEnumerator GetEnumerator() => children.GetEnumerator();
  }

  public class MonoBehaviour : Component
  {
    internal static readonly List<MonoBehaviour> live = new();
    private bool started;
    private readonly List<Repeat> repeats = new();

    private class Repeat
    {
      public string method;
      public float due;
      public float rate;
    }

    public void InvokeRepeating(string methodName, float time, float repeatRate)
    {
      repeats.Add(new Repeat { method = methodName, due = Time.time + time, rate = repeatRate });
    }

    internal void Frame()
    {
      if (!started)
      {
        started = true;
        Send(this, "Start");
      }
      Send(this, "FixedUpdate");
      foreach (Repeat repeat in repeats.Where(repeat => repeat.due <= Time.time).ToList())
      {
        repeat.due += repeat.rate;
        Send(this, repeat.method);
      }
    }
  }

  public static class Time
  {
    public static float time;
    public const float fixedDeltaTime = 0.02f;

    /// <summary>
    /// Lets seconds pass, one fixed frame at a time, for the behaviours on active GameObjects.
    /// </summary>
    public static void Pass(float seconds)
    {
      for (float end = time + seconds; time < end; time += fixedDeltaTime)
        foreach (MonoBehaviour behaviour in MonoBehaviour.live.ToList())
          if (behaviour.gameObject.activeSelf)
            behaviour.Frame();
    }
  }

  public class ScriptableObject : Object
  {
    public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
  }

  /// <summary>
  /// Reads the placeholder: a line at the left margin is a prefab's path; the indented lines under
  /// it are "components" and its component types, Component.field and the effect prefabs of that
  /// EffectList, or "child [xN]: hidden children" for a child, N times.
  /// </summary>
  public class AssetBundle
  {
    private readonly Dictionary<string, GameObject> assets = new();

    public static AssetBundle LoadFromStream(Stream stream)
    {
      AssetBundle bundle = new AssetBundle();
      GameObject prefab = null;
      foreach (string line in new StreamReader(stream).ReadToEnd().Split('\n'))
      {
        string[] words = line.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
          continue;
        if (!line.StartsWith(" "))
          bundle.assets[words[0]] = prefab = new GameObject(Path.GetFileNameWithoutExtension(words[0]));
        else if (words[0] == "components")
          foreach (string type in words.Skip(1))
            prefab.AddComponent(typeof(AssetBundle).Assembly.GetType(type));
        else if (words[0].Contains('.'))
        {
          string[] field = words[0].Split('.');
          Component component = prefab.components.First(c => c.GetType().Name == field[0]);
          component.GetType().GetField(field[1]).SetValue(component, new EffectList
          {
            m_effectPrefabs = words.Skip(1).Select(n => new EffectList.EffectData { m_prefab = new GameObject(n) }).ToArray()
          });
        }
        else
        {
          string[] sides = line.Split(':');
          string[] slot = sides[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
          for (int i = slot.Length > 1 ? int.Parse(slot[1].TrimStart('x')) : 1; i > 0; i--)
          {
            GameObject child = Child(prefab, slot[0]);
            foreach (string mesh in sides[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
              Child(child, mesh).SetActive(false);
          }
        }
      }
      return bundle;
    }

    private static GameObject Child(GameObject parent, string name)
    {
      GameObject child = new GameObject(name);
      parent.transform.children.Add(child.transform);
      return child;
    }

    public T LoadAsset<T>(string name) where T : Object => assets.GetValueOrDefault(name) as T;
  }

  public static class Debug
  {
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
  }

  /// <summary>
  /// FxReplacment's using alias names it; nothing calls it.
  /// </summary>
  public static class Random
  {
  }
}
