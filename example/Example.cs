// The start: the hosts' part around the plug-in. BepInEx adds Launch; the game builds its world and
// wakes ObjectDB, ZNetScene and Game; a player fills three containers and looks at them.
using System;
using System.Collections.Generic;
using System.Linq;
using GarneNor;
using UnityEngine;

public static class Example
{
  /// <summary>
  /// Active from the start, so Launch's Awake runs as soon as it is added; destroying it at the end
  /// sends Launch its OnDestroy.
  /// </summary>
  public static GameObject plugin = new GameObject("BepInEx_Manager");
  public static ZNetScene scene;
  public static Game game;

  /// <summary>
  /// Sets the object's activity before adding the component: an inactive object holds off the
  /// component's Awake until SetActive(true), which lets the caller fill its fields first.
  /// </summary>
  public static T Add<T>(string name, bool active = true) where T : Component
  {
    GameObject gameObject = new GameObject(name);
    gameObject.SetActive(active);
    return gameObject.AddComponent<T>();
  }

  /// <summary>
  /// BepInEx starts the plug-in, then the game runs up to the player's first respawn.
  /// </summary>
  public static void Start()
  {
    plugin.AddComponent<Launch>();

    // Index 0 is the Hammer, which the lines below use by index.
    List<GameObject> items = "Hammer Amber Wood Resin FineWood Stone Iron RawMeat Carrot CarrotSeeds Barley MeadHealthMinor MeadStaminaMinor MeadPoisonResist RoundLog Flint Copper"
      .Split(' ').Select(name => Add<ItemDrop>(name).gameObject).ToList();
    items.ForEach(item => item.GetComponent<ItemDrop>().m_itemData.m_dropPrefab = item);
    GameObject workbench = Add<CraftingStation>("piece_workbench").gameObject;
    // The Hammer's table starts with only the workbench; registration brings it to eight.
    items[0].GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = new PieceTable { m_pieces = { workbench } };

    // Inactive, so it never wakes and never becomes ObjectDB.instance; it serves only as the
    // source of the copy.
    ObjectDB objectDB = Add<ObjectDB>("ObjectDB", false);
    objectDB.m_items = items;
    objectDB.m_recipes.Add(ScriptableObject.CreateInstance<Recipe>());
    // _GameMain wakes at once and becomes ObjectDB.instance, and then its CopyOtherDB copies from
    // the database above.
    Add<ObjectDB>("_GameMain").CopyOtherDB(objectDB);

    scene = Add<ZNetScene>("_NetScene", false);
    scene.m_prefabs = new List<GameObject> { items[0], workbench };
    // sfx_metal_blocked, which the bundle names too, is left out.
    scene.m_prefabs.AddRange("vfx_Place_wood sfx_build_hammer_wood vfx_SawDust vfx_HitSparks".Split(' ').Select(name => new GameObject(name)));
    // Waking the scene here, once its prefabs are set, makes it ZNetScene.instance.
    scene.gameObject.SetActive(true);

    game = Add<Game>("_Game");
    // The game's first respawn.
    game.RequestRespawn(0);
  }

  /// <summary>
  /// Gives the inventory's live list, so adding, replacing or clearing changes what the container
  /// holds.
  /// </summary>
  public static List<ItemDrop.ItemData> Items(GameObject container) => container.GetComponent<Container>().m_inventory.GetAllItems();

  /// <summary>
  /// A name not in ObjectDB gives null from GetItemPrefab, and then a NullReferenceException.
  /// </summary>
  public static ItemDrop.ItemData Item(string name) => ObjectDB.instance.GetItemPrefab(name).GetComponent<ItemDrop>().m_itemData;

  /// <summary>
  /// The shown mesh of each child of the piece, in order, "-" where none is shown.
  /// </summary>
  public static string Shows(GameObject piece)
  {
    // For each child slot, the name of its first active child, otherwise "-"; for example, a
    // trough with two stacks reads "Barley Carrot -".
    return string.Join(" ", piece.transform.Cast<Transform>()
      .Select(slot => slot.Cast<Transform>().FirstOrDefault(mesh => mesh.gameObject.activeSelf)?.name ?? "-"));
  }

  public static IEnumerable<GameObject> Effects(GameObject piece)
  {
    // Place effects first, then hit effects.
    return piece.GetComponent<Piece>().m_placeEffect.m_effectPrefabs
      .Concat(piece.GetComponent<WearNTear>().m_hitEffect.m_effectPrefabs).Select(effect => effect.m_prefab);
  }

  private static void Print(params GameObject[] pieces)
  {
    // Five seconds at 0.02 s a frame is 250 frames of the live behaviours before the meshes are
    // read.
    Time.Pass(5);
    foreach (GameObject piece in pieces)
      Console.WriteLine(piece.name + " shows: " + Shows(piece));
  }

  private static void Main()
  {
    Start();
    foreach (GameObject prefab in Launch.prefabs)
    {
      Piece piece = prefab.GetComponent<Piece>();
      Console.WriteLine(prefab.name + ": " + piece.m_name + " (" + piece.m_description + "), at " + piece.m_craftingStation?.name
        + ", costs " + string.Join(", ", piece.m_resources.Select(cost => cost.m_amount + " " + cost.m_resItem?.name)));
      // An effect counts as the game's only when that same object is in the scene's prefabs.
      Console.WriteLine("  effects: " + string.Join(", ", Effects(prefab).Select(effect => effect.name + (scene.m_prefabs.Contains(effect) ? " (game's)" : " (own)"))));
    }
    Console.WriteLine("Hammer builds: " + string.Join(", ", Item("Hammer").m_shared.m_buildPieces.m_pieces.Select(piece => piece.name)));

    Items(Launch.barrel).Add(Item("RawMeat"));
    Items(Launch.shelf).AddRange(new[] { Item("MeadHealthMinor"), Item("MeadStaminaMinor"), Item("MeadPoisonResist") });
    Items(Launch.woodshed).AddRange(new[] { Item("Wood"), Item("FineWood"), Item("RoundLog") });
    Print(Launch.barrel, Launch.shelf, Launch.woodshed);
    // Replaces the only item in place.
    Items(Launch.barrel)[0] = Item("Carrot");
    Print(Launch.barrel);
    Items(Launch.barrel).Clear();
    Print(Launch.barrel);

    UnityEngine.Object.Destroy(plugin);
  }
}
