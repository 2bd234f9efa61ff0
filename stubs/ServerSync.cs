// Stand-in for ServerSync, which sends a server's config values to its clients. There is no server
// here: setting Value is what a value arriving from the server does.
using System;
using BepInEx.Configuration;

namespace ServerSync
{
  public class ConfigSync
  {
    public string DisplayName;
    public string CurrentVersion;

    public ConfigSync(string name)
    {
    }

    public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry) => new SyncedConfigEntry<T>();
  }

  public class SyncedConfigEntry<T>
  {
    public bool SynchronizedConfig;
  }

  public class CustomSyncedValue<T>
  {
    private T value;

    public CustomSyncedValue(ConfigSync configSync, string identifier, T value = default)
    {
      this.value = value;
    }

    public event Action ValueChanged;

    public T Value
    {
      get => value;
      set
      {
        this.value = value;
        ValueChanged?.Invoke();
      }
    }

    public void AssignLocalValue(T value) => Value = value;
  }
}
