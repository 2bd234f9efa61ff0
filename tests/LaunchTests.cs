/*
 * Runs the example's start in the static constructor and checks Launch against that one world: the
 * loaded entries and prefabs, the Harmony patches, registration when a scene wakes or an ObjectDB
 * is copied, reapplying on a game's first respawn, the three display behaviours and recipe
 * building. Tests that change shared state (the patches, the synced JSON value, the barrel's
 * entry) put it back in finally blocks, so the tests after them see the same world. Display tests
 * fill a container's live item list, let Time.Pass run frames, and then read the shown meshes.
 */
using System.Collections.Generic;
using System.Linq;
using GarneNor;
using HarmonyLib;
using UnityEngine;
using Xunit;

/// <summary>
/// Launch keeps static lists, as a plug-in loaded once per game does: the example's start runs once
/// for all the tests, which share its world.
/// </summary>
public class LaunchTests
{
  static LaunchTests()
  {
    Example.Start();
  }

  /// <summary>
  /// This is the live list on the Hammer's table, so what registration adds or a test removes shows
  /// up here.
  /// </summary>
  private static List<GameObject> BuildPieces => Example.Item("Hammer").m_shared.m_buildPieces.m_pieces;

  /// <summary>
  /// An unknown item gives a requirement with no item, which prints as ":amount".
  /// </summary>
  private static IEnumerable<string> Costs(Piece.Requirement[] requirements) => requirements.Select(r => r.m_resItem?.name + ":" + r.m_amount);

  [Fact]
  public void StartLoadsEntriesAndPrefabsAndPatchesUntilDestroyed()
  {
    Assert.Equal(7, Launch.jsonLoader.containerJson.Count);
    Assert.Equal(7, Launch.prefabs.Count);
    Assert.NotNull(Launch.barrel.GetComponent<TopFood>());
    Assert.NotNull(Launch.seedbasket.GetComponent<TopFood>());
    Assert.NotNull(Launch.shelf.GetComponent<TopPotion>());
    Assert.Equal(new[] { 28, 24, 3, 24 }, new[] { Launch.woodshed, Launch.rockshed, Launch.trough, Launch.metalshed }.Select(p => p.GetComponent<TopContainer>().slotAmount));
    // Four methods are patched while the plug-in is loaded.
    Assert.Equal(4, Harmony.GetAllPatchedMethods().Count());
    try
    {
      // Destroying the plug-in sends OnDestroy to Launch, which the next line shows removes every
      // patch under its GUID.
      Object.Destroy(Example.plugin);
      Assert.False(Harmony.HasAnyPatches(Launch.PluginGUID));
    }
    finally
    {
      // Patches again even when an assert fails, because the tests after this one depend on the
      // patches.
      new Harmony(Launch.PluginGUID).PatchAll(typeof(Launch).Assembly);
    }
  }

  [Fact]
  public void SyncedValueRebuildsDefinitionsAndSkipsAnEmptyOrMalformedFile()
  {
    Dictionary<string, string> local = Launch.jsonLoader.jsonData.Value;
    try
    {
      // Setting Value fires ValueChanged, which rebuilds the entries: b is empty and c is cut
      // short, so only a gives an entry.
      Launch.jsonLoader.jsonData.Value = new Dictionary<string, string> { ["a.json"] = "{\"prefabName\": \"piece_chest_trough_bal\"}", ["b.json"] = "", ["c.json"] = "{\"prefabName\": " };
      Assert.Equal("piece_chest_trough_bal", Assert.Single(Launch.jsonLoader.containerJson).prefabName);
    }
    finally
    {
      // Puts back the loaded files, which rebuilds the seven entries.
      Launch.jsonLoader.jsonData.Value = local;
    }
  }

  [Fact]
  public void SceneAwakeRegistersEachPieceFromItsEntryAndEditsARegisteredCopy()
  {
    // A second object with the barrel's name, standing in for a piece the game already has.
    GameObject copy = Example.Add<Piece>("piece_chest_barrel_bal").gameObject;
    copy.AddComponent<Container>();
    // Clears the names so the asserts show that registration wrote them again.
    Launch.prefabs.ForEach(prefab => prefab.GetComponent<Piece>().m_name = null);
    // Kept inactive until its prefabs are set, so its patched Awake runs at SetActive and sees
    // them.
    ZNetScene scene = Example.Add<ZNetScene>("_NetScene", false);
    scene.m_prefabs = new List<GameObject> { ObjectDB.instance.GetItemPrefab("Hammer"), copy };
    scene.gameObject.SetActive(true);
    // That Awake made the new scene the instance; this puts the example's scene back for the other
    // tests.
    ZNetScene.instance = Example.scene;

    foreach (GameObject prefab in Launch.prefabs.Append(copy))
    {
      ContainerData data = Launch.getFurnitureData(prefab.name);
      Piece piece = prefab.GetComponent<Piece>();
      Assert.Equal(data.inGameName, piece.m_name);
      Assert.Equal(data.inGameName, prefab.GetComponent<Container>().m_name);
      Assert.Equal(data.description, piece.m_description);
      Assert.Equal("piece_workbench", piece.m_craftingStation.name);
      Assert.Equal(data.recipe.res, Costs(piece.m_resources));
      // The barrel is the only piece not added, because the scene already holds an object with its
      // name; the copy is in the list from the start.
      Assert.Equal(prefab != Launch.barrel, scene.m_prefabs.Contains(prefab));
    }
    // The workbench plus seven pieces: registering again added no duplicates.
    Assert.Equal(8, BuildPieces.Count);
    Assert.Empty(Launch.prefabs.Except(BuildPieces));
  }

  [Fact]
  public void EffectsPointAtTheGamesPrefabOfTheSameNameOrKeepTheirOwn()
  {
    foreach (GameObject effect in Launch.prefabs.SelectMany(Example.Effects))
      Assert.Same(Example.scene.m_prefabs.Find(p => p.name == effect.name) ?? effect, effect);
    // The example leaves this sound out of the scene, so the metal shed keeps its own; it is last
    // because hit effects come after place effects.
    Assert.Equal("sfx_metal_blocked", Example.Effects(Launch.metalshed).Last().name);
  }

  [Fact]
  public void CopyOtherDBRegistersOnlyWhenObjectDBIsValid()
  {
    ObjectDB world = ObjectDB.instance;
    List<GameObject> buildPieces = BuildPieces;
    // Inactive, so it never becomes ObjectDB.instance.
    ObjectDB withoutAmber = Example.Add<ObjectDB>("ObjectDB", false);
    withoutAmber.m_items = world.m_items.Where(item => item.name != "Amber").ToList();
    withoutAmber.m_recipes = world.m_recipes;
    ObjectDB objectDB = Example.Add<ObjectDB>("_GameMain");
    // Leaves only the workbench, so the counts below show what each copy registers.
    buildPieces.RemoveAll(Launch.prefabs.Contains);

    // Copying from a database without Amber registers nothing.
    objectDB.CopyOtherDB(withoutAmber);
    Assert.Single(buildPieces);
    objectDB.CopyOtherDB(world);
    Assert.Equal(8, buildPieces.Count);
  }

  [Fact]
  public void OnlyTheFirstRespawnOfAGameReappliesTheEntriesAndSkipsAPieceWithNone()
  {
    Piece piece = Launch.trough.GetComponent<Piece>();
    piece.m_name = "edited";
    // The same game again is not its first respawn, so the edit stays.
    Example.game.RequestRespawn(0);
    Assert.Equal("edited", piece.m_name);

    ContainerData barrel = Launch.getFurnitureData("piece_chest_barrel_bal");
    Launch.jsonLoader.containerJson.Remove(barrel);
    try
    {
      // A new game's first respawn reapplies the entries; with the barrel's entry removed, it must
      // still go through the other pieces.
      Example.Add<Game>("_Game").RequestRespawn(0);
    }
    finally
    {
      Launch.jsonLoader.containerJson.Add(barrel);
    }
    // The trough's name comes back from its entry.
    Assert.Equal("Trough", piece.m_name);
  }

  [Fact]
  public void TopFoodShowsTheFirstItemSwapsItAndHidesItWhenEmpty()
  {
    List<ItemDrop.ItemData> items = Example.Items(Launch.barrel);
    items.Add(Example.Item("RawMeat"));
    Time.Pass(5);
    Assert.Equal("RawMeat", Example.Shows(Launch.barrel));
    items[0] = Example.Item("Carrot");
    Time.Pass(4);
    Assert.Equal("Carrot", Example.Shows(Launch.barrel));
    items.Clear();
    Time.Pass(4);
    Assert.Equal("-", Example.Shows(Launch.barrel));
  }

  [Fact]
  public void TopContainerShowsStacksInReverseSlotsUnlessThereAreMoreThanSlots()
  {
    List<ItemDrop.ItemData> items = Example.Items(Launch.trough);
    items.AddRange(new[] { Example.Item("Carrot"), Example.Item("Barley") });
    Time.Pass(5);
    // Two stacks fill three slots in reverse: the last item shows in the first slot.
    Assert.Equal("Barley Carrot -", Example.Shows(Launch.trough));
    items.AddRange(new[] { Example.Item("Carrot"), Example.Item("Barley") });
    Time.Pass(4);
    // With four stacks for three slots, the display stays as it was.
    Assert.Equal("Barley Carrot -", Example.Shows(Launch.trough));
  }

  [Fact]
  public void TopPotionShowsPotionsInReverseAndEmptiesTheSlotsPastThem()
  {
    List<ItemDrop.ItemData> items = Example.Items(Launch.shelf);
    items.AddRange(new[] { Example.Item("MeadHealthMinor"), Example.Item("MeadStaminaMinor"), Example.Item("MeadPoisonResist") });
    Time.Pass(5);
    // Nine slots: the three potions in reverse, then the six empty slots.
    Assert.Equal("MeadPoisonResist MeadStaminaMinor MeadHealthMinor - - - - - -", Example.Shows(Launch.shelf));
    items.RemoveAt(0);
    Time.Pass(4);
    // With the first potion gone, the two left move up and the third slot is emptied.
    Assert.Equal("MeadPoisonResist MeadStaminaMinor - - - - - - -", Example.Shows(Launch.shelf));
  }

  [Fact]
  public void CreateItemRecipeBuildsTheRecipeOfAnEntry()
  {
    ContainerData data = Launch.getFurnitureData("piece_chest_shelf_bal");
    // Gives the entry the shelf as its prefab before its recipe is built.
    data.prefab = Launch.shelf;
    Launch.createItemRecipe(data, BuildPieces);

    Recipe recipe = Launch.recipes.Last();
    Assert.Equal("Recipe_piece_chest_shelf_bal", recipe.name);
    Assert.Equal("piece_workbench", recipe.m_craftingStation.name);
    Assert.Equal(2, recipe.m_minStationLevel);
    Assert.Equal(new[] { "FineWood:8", "Resin:4" }, Costs(recipe.m_resources));
  }

  [Fact]
  public void ResourcesAreRebuiltFromResAndAnUnknownItemGivesNoItem()
  {
    RecipeRebalance recipe = new RecipeRebalance { res = new[] { "Wood:10", "Nothing:4" } };
    recipe.convertResToList();
    Assert.Equal(new[] { "Wood:10", ":4" }, Costs(Launch.Requirements(recipe)));
    // Still two, one for each res entry, after Requirements has run.
    Assert.Equal(2, recipe.resources.Count);
  }
}
