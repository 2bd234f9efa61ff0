/*
 * Holds one container entry read from a JSON config, plus the bundle prefab that Launch later
 * links to it by prefabName.
 */
using BepInEx.Configuration;
using UnityEngine;
using ServerSync;

namespace GarneNor
{
    public class ContainerData
    {
      public bool enabled;
      public string prefabName;
      public string inGameName;
      public string description;
      public RecipeRebalance recipe;
      public bool wasDone = false;
      public GameObject prefab = null;
      
    }

}
