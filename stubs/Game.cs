// Stand-in for the game's classes that GarneNor uses: their fields, and real methods where Harmony
// patches them. The engine stand-in calls Awake.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Piece : MonoBehaviour
{
  public string m_name;
  public string m_description;
  public CraftingStation m_craftingStation;
  public Requirement[] m_resources;
  public EffectList m_placeEffect;

  public class Requirement
  {
    public ItemDrop m_resItem;
    public int m_amount;
  }
}

public class WearNTear : MonoBehaviour
{
  public EffectList m_hitEffect;
}

public class EffectList
{
  public EffectData[] m_effectPrefabs;

  public class EffectData
  {
    public GameObject m_prefab;
  }
}

public class Container : MonoBehaviour
{
  public string m_name;
  public Inventory m_inventory = new Inventory();
}

public class Inventory
{
  private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

  public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

  public float GetTotalWeight() => m_inventory.Sum(item => item.m_shared.m_weight);
}

public class ItemDrop : MonoBehaviour
{
  public ItemData m_itemData = new ItemData();

  public class ItemData
  {
    public GameObject m_dropPrefab;
    public SharedData m_shared = new SharedData();
  }

  public class SharedData
  {
    public PieceTable m_buildPieces;
    public float m_weight;
  }
}

public class PieceTable
{
  public List<GameObject> m_pieces = new List<GameObject>();
}

public class ZNetView : MonoBehaviour
{
  /// <summary>
  /// Always true in this stub; the game's IsValid is false for a view that has no network object.
  /// </summary>
  public bool IsValid() => true;
}

public class ZNetScene : MonoBehaviour
{
  public static ZNetScene instance;
  public List<GameObject> m_prefabs = new List<GameObject>();

  private void Awake()
  {
    instance = this;
  }
}

public class ObjectDB : MonoBehaviour
{
  public static ObjectDB instance;
  public List<GameObject> m_items = new List<GameObject>();
  public List<Recipe> m_recipes = new List<Recipe>();

  private void Awake()
  {
    instance = this;
  }

  public GameObject GetItemPrefab(string name) => m_items.Find(item => item.name == name);

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void CopyOtherDB(ObjectDB other)
  {
    m_items = new List<GameObject>(other.m_items);
    m_recipes = new List<Recipe>(other.m_recipes);
  }
}

public class Game : MonoBehaviour
{
  private void Awake()
  {
  }

  /// <summary>
  /// Empty in this stub, so a call only reaches the patches; the game's version schedules the
  /// player's respawn.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void RequestRespawn(float delay)
  {
  }
}

public class Recipe : ScriptableObject
{
  public ItemDrop m_item;
  public int m_amount;
  public bool m_enabled;
  public CraftingStation m_craftingStation;
  public CraftingStation m_repairStation;
  public int m_minStationLevel;
  public Piece.Requirement[] m_resources;
}

public class CraftingStation : MonoBehaviour
{
}
