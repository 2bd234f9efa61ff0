// Stand-in for BepInEx, the mod loader: the plug-in attribute, the base class with its config file,
// and the config folder, BepInEx/config beside the running program.
using System;
using System.IO;
using UnityEngine;

namespace BepInEx
{
  public class BepInPlugin : Attribute
  {
    public BepInPlugin(string GUID, string Name, string Version)
    {
    }
  }

  public class BaseUnityPlugin : MonoBehaviour
  {
    public Configuration.ConfigFile Config { get; } = new();
  }

  public static class Paths
  {
    public static string ConfigPath => Path.Combine(AppContext.BaseDirectory, "BepInEx", "config");
  }
}

namespace BepInEx.Configuration
{
  public class ConfigFile
  {
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
    {
      return new ConfigEntry<T> { Value = defaultValue };
    }
  }

  public class ConfigEntry<T>
  {
    public T Value;
  }

  public class ConfigDescription
  {
    public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
    {
      Description = description;
      AcceptableValues = acceptableValues;
      Tags = tags;
    }

    public string Description { get; }
    public AcceptableValueBase AcceptableValues { get; }
    public object[] Tags { get; }
  }

  public abstract class AcceptableValueBase
  {
  }
}
