/*
 * BepInEx plugin that, on Awake, loads the container JSON configs, loads seven container prefabs
 * from an embedded asset bundle with display components attached, and applies its Harmony patches.
 * The ZNetScene.Awake and ObjectDB.CopyOtherDB patches link JSON entries to those prefabs by name.
 * They write names, descriptions, crafting stations and resource costs onto the Piece components
 * and add the prefabs to the hammer's build list. Those two patches and the first
 * Game.RequestRespawn after each Game.Awake also swap the prefabs' effects for the game's
 * same-named ones and register missing prefabs in ZNetScene. Where ZNetScene already holds a
 * same-named prefab, EditRecipe applies the JSON values to that copy instead. All shared state is
 * static.
 */
using BepInEx; 
using BepInEx.Configuration; 
using HarmonyLib; 
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System;
using ServerSync; 
using LitJson;

namespace GarneNor
{
  [BepInPlugin(PluginGUID, PluginName, PluginVersion)]

  public class Launch : BaseUnityPlugin
  {
    // BepInEx Settings
    public const string PluginGUID = "brivovel.beldevio.GarneNor";
    public const string PluginName = "GarneNor";
    public const string PluginVersion = "1.0.9";
    /// <summary>
    /// The GUID is also the Harmony ID, so UnpatchAll with it in OnDestroy removes only these patches.
    /// </summary>
    private readonly Harmony harmony = new Harmony(PluginGUID);
    /// <summary>
    /// Filled in Awake from the embedded resource whose name ends in garnenor.
    /// </summary>
    public static AssetBundle assetBundle;

    // Game Objects, Items
    public static List<GameObject> prefabs = new List<GameObject>();
    public static List<Recipe> recipes = new List<Recipe>();
    // Server Sync
    public static ConfigSync configSync = new ConfigSync(PluginGUID)
    {DisplayName = PluginName, CurrentVersion = PluginVersion};
    // prefabs to load from assetBundle
    public static GameObject barrel;
    public static GameObject seedbasket;
    public static GameObject shelf;
    public static GameObject woodshed;
    public static GameObject rockshed;
    public static GameObject trough;
    public static GameObject metalshed;
    public static FxReplacment fxReplacment = new FxReplacment();
    // Json Loader
    public static JsonLoader jsonLoader = new JsonLoader();
    // Auxillary Methods
    private ConfigEntry<T> config<T>(string group, string name, T value, ConfigDescription description, bool synchronizedSetting = true)
    {
      ConfigDescription extendedDescription = new ConfigDescription(
          description.Description + (synchronizedSetting ? " [Synced with Server]" : " [Not Synced with Server]"),
          description.AcceptableValues, description.Tags);
      ConfigEntry<T> configEntry = Config.Bind(group, name, value, extendedDescription);

      SyncedConfigEntry<T> syncedConfigEntry = configSync.AddConfigEntry(configEntry);
      syncedConfigEntry.SynchronizedConfig = synchronizedSetting;

      return configEntry;
    }

    private ConfigEntry<T> config<T>(string group, string name, T value, string description, bool synchronizedSetting = true)
    {
      return config(group, name, value, new ConfigDescription(description), synchronizedSetting);
    }
    
    /// <summary>
    /// JSON and prefabs are loaded before PatchAll, so containerJson and prefabs are both filled
    /// before any patched game method can run.
    /// </summary>
    private void Awake()
    {
      jsonLoader.loadJson();
      assetBundle = GetAssetBundleFromResources("garnenor");
      loadAssets();
      harmony.PatchAll();
    }
    private void loadAssets()
    {
      // Each prefab is loaded by bundle path, gets a display component and is appended to prefabs;
      // LoadAsset returns null for an unknown path, and the following AddComponent then throws.
      string prefabFolder = "Assets/Custom/Containers/Prefabs/";
      barrel = assetBundle.LoadAsset<GameObject>(prefabFolder + "piece_chest_barrel_bal.prefab");
      barrel.AddComponent<TopFood>();
      prefabs.Add(barrel);
      seedbasket =  assetBundle.LoadAsset<GameObject>(prefabFolder + "piece_chest_seedbasket_bal.prefab");
      seedbasket.AddComponent<TopFood>();
      prefabs.Add(seedbasket);
      shelf = assetBundle.LoadAsset<GameObject>(prefabFolder + "piece_chest_shelf_bal.prefab");
      shelf.AddComponent<TopPotion>();
      prefabs.Add(shelf);
      woodshed = assetBundle.LoadAsset<GameObject>(prefabFolder + "piece_chest_woodshed_bal.prefab");
      TopContainer woodshedTop = woodshed.AddComponent<TopContainer>();
      // TopContainer.setSlot indexes the prefab's slot children up to slotAmount - 1, so each
      // count set here must not exceed the number of children named slot in that prefab.
      woodshedTop.slotAmount = 28;
      prefabs.Add(woodshed);
      rockshed = assetBundle.LoadAsset<GameObject>(prefabFolder + "piece_chest_rockshed_bal.prefab");
      TopContainer rockshedTop = rockshed.AddComponent<TopContainer>();
      rockshedTop.slotAmount = 24;
      prefabs.Add(rockshed);
      trough = assetBundle.LoadAsset<GameObject>(prefabFolder + "piece_chest_trough_bal.prefab");
      TopContainer troughTop = trough.AddComponent<TopContainer>();
      troughTop.slotAmount = 3;
      prefabs.Add(trough);
      metalshed = assetBundle.LoadAsset<GameObject>(prefabFolder + "piece_chest_metalshed_bal.prefab");
      TopContainer metalshedTop = metalshed.AddComponent<TopContainer>();
      metalshedTop.slotAmount = 24;
      prefabs.Add(metalshed);
    }
    
    private void OnDestroy()
    {
      harmony.UnpatchAll(harmony.Id);
    }
    /// <summary>
    /// Passes only once ObjectDB has items and recipes and resolves the Amber item; the CopyOtherDB
    /// postfix does nothing until this passes.
    /// </summary>
    private static bool IsObjectDBValid()
    {
      return ObjectDB.instance != null && ObjectDB.instance.m_items.Count != 0 && ObjectDB.instance.m_recipes.Count != 0 && ObjectDB.instance.GetItemPrefab("Amber") != null;
    }
        public static AssetBundle GetAssetBundleFromResources(string filename)
        {
            // Single requires exactly one resource name ending in filename and throws on none or
            // several; the using declaration disposes the stream once LoadFromStream returns.
            var execAssembly = Assembly.GetExecutingAssembly();

            var resourceName = execAssembly.GetManifestResourceNames()
                .Single(str => str.EndsWith(filename));

            using var stream = execAssembly.GetManifestResourceStream(resourceName);
            return AssetBundle.LoadFromStream(stream);
        }
    /// <summary>
    /// Returns the first exact-name match, or logs a warning and returns null.
    /// </summary>
    private static GameObject FindItem(List<GameObject> list, string name)
    {
      GameObject item = list.Find((x)=>x.name == name);
      if (item != null)
        return item;
      Debug.LogWarning("GARNENOR: Item Not Found");
      return null;
    }
    /// <summary>
    /// Returns null when no prefab has that name or when the prefab has no CraftingStation
    /// component.
    /// </summary>
    public static CraftingStation FindStation(List<GameObject> list, string name)
    {
      GameObject stationPrefab = FindItem(list, name);
      if (stationPrefab != null)
      {
        return stationPrefab.GetComponent<CraftingStation>();
      }
      return null;
    }
    /// <summary>
    /// Needs furnitureData.prefab and recipe to be set. minStationLevel is a string parsed with
    /// int.Parse, so "2" gives 2 and non-numeric text throws FormatException. The recipe, with
    /// m_amount fixed at 1, is appended to Launch.recipes.
    /// </summary>
    public static void createItemRecipe(ContainerData furnitureData, List<GameObject> buildPieces)
    {
      Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
      recipe.name = "Recipe_" + furnitureData.prefabName;
      recipe.m_craftingStation = FindStation(buildPieces, furnitureData.recipe.craftingStation);
      recipe.m_item = furnitureData.prefab.GetComponent<ItemDrop>();
      recipe.m_minStationLevel = int.Parse(furnitureData.recipe.minStationLevel);
      recipe.m_amount = 1;
      recipe.m_repairStation = FindStation(buildPieces, furnitureData.recipe.repairStation);
      recipe.m_resources = Requirements(furnitureData.recipe);
      recipe.m_enabled = furnitureData.recipe.enabled;
      Launch.recipes.Add(recipe);
    }
    /// <summary>
    /// items must contain a prefab named Hammer that has an ItemDrop. Its shared build-piece list
    /// serves both as the station lookup and as the list the containers are added to, and that list
    /// is edited in place.
    /// </summary>
    public static void createFurnitureRecipes(List<GameObject> items)
    {
      
      GameObject hammerPrefab = items.Find((x)=>x.name == "Hammer");
      List<GameObject> buildPieces = hammerPrefab.GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces;
      foreach (var furnitureData in jsonLoader.containerJson)
      {
        // Links the first bundle prefab whose name equals prefabName; an entry with no match keeps
        // a null prefab and is skipped. A link made on an earlier call stays set.
        foreach (GameObject newPrefab in prefabs)
            {
              if (newPrefab.name == furnitureData.prefabName)
              {
                furnitureData.prefab = newPrefab;
                break;
              }
            }
        if(furnitureData.prefab != null){
          
            string stationName = furnitureData.recipe.craftingStation;
            // The station is looked up among the hammer's build pieces, not in items.
            CraftingStation station = FindStation(buildPieces, stationName);
            CreateRecipe(furnitureData, station);
            // The name check keeps repeated patch calls from adding the same piece twice.
            GameObject preExist = buildPieces.Find(x => x.name == furnitureData.prefab.name);
            if (preExist == null)
            {buildPieces.Add(furnitureData.prefab);}
            
        }
        
      }
      
    }
    /// <summary>
    /// Applies the same edits as CreateRecipe to the copy already registered in ZNetScene, but
    /// looks the station up among ZNetScene prefabs. A prefab with no JSON entry (getFurnitureData
    /// returns null) is left as it is, like one with no recipe.
    /// </summary>
    public static void EditRecipe(GameObject prefab,ContainerData furnitureData)
    {
        if (furnitureData?.recipe == null)
      {
        Debug.LogWarning("GARNENOR: No Recipe Data for: " + (furnitureData?.inGameName ?? prefab.name));
        return;
      }

      // The prefab must carry a Piece component.
      Piece piece = prefab.GetComponent<Piece>();
      // A null or empty name or description leaves the prefab's existing text; the name is also
      // copied to the Container when there is one.
      if (furnitureData.inGameName != null && furnitureData.inGameName != "")
      {
        piece.m_name = furnitureData.inGameName;
       Container container  = piece.GetComponent<Container>();
        if (container != null)
        {
            container.m_name = furnitureData.inGameName;
        }
      }

      if (furnitureData.description != null && furnitureData.description != "")
      {
        piece.m_description = furnitureData.description;
      }
       
        // An unknown station name sets the station to null, replacing any station the prefab had.
        piece.m_craftingStation = FindStation(ZNetScene.instance.m_prefabs, furnitureData.recipe.craftingStation);
        piece.m_resources = Requirements(furnitureData.recipe); 
    }
    /// <summary>
    /// Returns the first entry whose prefabName equals name exactly, or null.
    /// </summary>
    public static ContainerData getFurnitureData(string name)
    {
    return jsonLoader.containerJson.Find(x => x.prefabName == name);
    }
        /// <summary>
        /// Makes the same edits as EditRecipe, but on the bundle prefab and with the station
        /// resolved by the caller; a null recipe also skips the name and description edits.
        /// </summary>
        public static void CreateRecipe(ContainerData furnitureData, CraftingStation station)
    {
      if (furnitureData.recipe == null)
      {
        Debug.LogWarning("GARNENOR: No Recipe Data for: " + furnitureData.inGameName);
        return;
      }

      Piece piece = furnitureData.prefab.GetComponent<Piece>();
      if (furnitureData.inGameName != null && furnitureData.inGameName != "")
      {
        piece.m_name = furnitureData.inGameName;
        Container container = piece.GetComponent<Container>();
        if (container != null)
        {
            container.m_name = furnitureData.inGameName;
        }
      }

      if (furnitureData.description != null && furnitureData.description != "")
      {
        piece.m_description = furnitureData.description;
      }

      piece.m_craftingStation = station;
      piece.m_resources = Requirements(furnitureData.recipe);
    }
    [HarmonyPatch(typeof (ZNetScene), "Awake")]
    public static class ZNetScene_Awake_Patch
    {
      /// <summary>
      /// As a prefix it runs before ZNetScene.Awake's own body, so prefabs added to m_prefabs here
      /// are already in the list when that body runs. ZNetScene's prefab list supplies both the
      /// Hammer and the effect replacements.
      /// </summary>
      public static void Prefix(ZNetScene __instance)
      {
        if (__instance==null)
          {
            UnityEngine.Debug.LogWarning("GARNENOR: No ZnetScene found");
            return;
          }
        UnityEngine.Debug.LogWarning("GARNENOR: ZnetSceneLaunched");
        createFurnitureRecipes(__instance.m_prefabs);
        
        fxReplacment.setInstance(__instance.m_prefabs);
        foreach (GameObject item in prefabs)
        {
            
            // Effects are swapped before the prefab is registered, matched against the prefabs
            // ZNetScene already holds.
            fxReplacment.ReplaceFxOnPiece(item);
            GameObject preExist = __instance.m_prefabs.Find(x => x.name == item.name);
              if (preExist == null)
            {
            __instance.m_prefabs.Add(item);
            }
            // A same-named prefab that is already present is edited through EditRecipe instead of
            // being added again.
            if (preExist != null)
            {Debug.LogWarning("I edit the recipes:" + preExist.name);
                EditRecipe(preExist, getFurnitureData(preExist.name));}
            
         }
        
        }
      }
    
     public static Piece.Requirement[] Requirements(RecipeRebalance recipeRebalance)
     {
        // convertResToList runs before resources is read. Each resource's item is resolved by name
        // in ObjectDB.instance.m_items, so ObjectDB.instance must exist. An unmatched name passes
        // null to setItemDrop after FindItem's warning. The requirements keep the order of
        // resources.
        recipeRebalance.convertResToList();
        var requirements = new List<Piece.Requirement>();
        foreach (Resource resource in recipeRebalance.resources)
        {
            resource.setItemDrop(FindItem(ObjectDB.instance.m_items, resource.item));
            requirements.Add(resource.getPieceConfig());

        }
        
        return requirements.ToArray();
     }
    [HarmonyPatch(typeof (ObjectDB), "CopyOtherDB")]
    public static class ObjectDB_CopyOtherDB_Patch
    {
      /// <summary>
      /// Runs after each CopyOtherDB but does nothing until IsObjectDBValid passes. It then repeats
      /// the ZNetScene.Awake work with ObjectDB items supplying the Hammer, and touches ZNetScene
      /// only if an instance exists.
      /// </summary>
      public static void Postfix()
        {
            if (!Launch.IsObjectDBValid())
            {return;}
            createFurnitureRecipes(ObjectDB.instance.m_items);
            if(ZNetScene.instance != null)
            {
               
                fxReplacment.setInstance(ZNetScene.instance.m_prefabs);
                foreach (GameObject item in prefabs)
                {
                    fxReplacment.ReplaceFxOnPiece(item);
                    GameObject preExist = ZNetScene.instance.m_prefabs.Find(x => x.name == item.name);
                    if (preExist == null)
                    {
                        ZNetScene.instance.m_prefabs.Add(item);
                    }
                    if (preExist != null)
                    {
                        EditRecipe(preExist, getFurnitureData(preExist.name));
                    }
                    
                }
                 
                }
            
        }
    }
      
    
    [HarmonyPatch(typeof (Game), "Awake")]
    public static class Game_Awake_Patch
    {
      public static void Prefix()
      {
        // Clearing the flag lets the first RequestRespawn of each new Game run the postfix again.
        Launch.Game_RequestRespawn_Patch.hasSpawned = false;
      }
    }
    [HarmonyPatch(typeof (Game), "RequestRespawn")]
    public static class Game_RequestRespawn_Patch
    {
      /// <summary>
      /// Set by the first postfix call, so later respawns in the same Game skip the work.
      /// </summary>
      public static bool hasSpawned;
      public static void Postfix()
      {
        if (hasSpawned)
          return;
        hasSpawned = true;
        // Needs ZNetScene.instance to exist. It does not rebuild recipes; it only swaps effects,
        // registers missing prefabs and re-applies EditRecipe.
        fxReplacment.setInstance(ZNetScene.instance.m_prefabs);
        foreach (GameObject item in prefabs)
        {
            fxReplacment.ReplaceFxOnPiece(item);
            GameObject preExist = ZNetScene.instance.m_prefabs.Find(x => x.name == item.name);
              if (preExist == null)
            {
            ZNetScene.instance.m_prefabs.Add(item);
            }
             if (preExist != null)
            {
                EditRecipe(preExist, getFurnitureData(preExist.name));
            }
         }
        
       
      }
    }
}
}
