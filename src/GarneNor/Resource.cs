using UnityEngine;

namespace GarneNor
{
  /// <summary>
  /// One cost of a recipe: the item's prefab name and its amount.
  /// </summary>
  public class Resource
  {
    public string item;
    public int amount;
    private ItemDrop itemDrop;

    /// <summary>
    /// A null prefab, an item not found, leaves the requirement with no item.
    /// </summary>
    public void setItemDrop(GameObject prefab)
    {
      itemDrop = prefab == null ? null : prefab.GetComponent<ItemDrop>();
    }

    public Piece.Requirement getPieceConfig()
    {
      return new Piece.Requirement { m_resItem = itemDrop, m_amount = amount };
    }
  }
}
