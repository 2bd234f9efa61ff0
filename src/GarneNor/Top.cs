/*
 * MonoBehaviours that show a container's contents on its model by activating child meshes named
 * after the items' drop prefabs. TopContainer gives each item its own child named slot and shows
 * the matching mesh inside it. TopFood shows one mesh, matching the first item, under a child
 * named topfood. Both find their Container in Start. Once the ZNetView is valid and the inventory
 * exists, they schedule setSlot to run after one second and every four seconds after that, and
 * FixedUpdate retries that check until it passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GarneNor
{  
  [System.Serializable]
  public class TopContainer : UnityEngine.MonoBehaviour
  {
    public Container container;
    public int prevAmount = 0;
    public float currentWeight =0;
    public List<GameObject> shelfSlots = new List<GameObject>();
    /// <summary>
    /// Defaults to 3 and is overridden by Launch after AddComponent; it sets the length of
    /// activeSlots and the most items shown.
    /// </summary>
    public int slotAmount = 3;
    public Piece piece;
    public ZNetView znet;
    public bool isSetup = false;
    public bool isLanuched = false;

    public Inventory inventory;
    public List<ItemDrop.ItemData> currentList = new List<ItemDrop.ItemData>();
    /// <summary>
    /// Holds the mesh currently shown in each slot, or null.
    /// </summary>
    public GameObject[] activeSlots;
  
    private void Start()
    {
        piece = GetComponent<Piece>();
        znet = GetComponent<ZNetView>();
        container = GetComponent<Container>();
        // Without a Container nothing is ever scheduled, because isSetup stays false and
        // FixedUpdate checks it too.
        if( container == null)
        {
          Debug.Log("GARNENOR: container  NOT found");
          return;
        }
        prepareContainer();
        inventory = container.m_inventory;
        if (isSetup == true && validate() == true)
        {
            InvokeRepeating("setSlot", 1f, 4f);
            isLanuched = true;
        }

    }
    public void prepareContainer()
    {
        List<GameObject> activeSlotsList = new List<GameObject>();
        for (int z = 0; z < slotAmount ; z++)
        {      
            activeSlotsList.Add(null);

        }
        activeSlots= activeSlotsList.ToArray();
 
        // Enumerating a Transform yields only its direct children, in hierarchy order, and that
        // order decides which item lands in which slot.
        foreach (Transform child  in transform)
        {
           if (child.name == "slot")
           {
               shelfSlots.Add(child.gameObject);
           }
        }
        isSetup = true;
    }

      /// <summary>
      /// Also fetches the inventory lazily, because the value read in Start may be null.
      /// </summary>
      private bool validate()
    {
      if (container == null || znet.IsValid() == false)
      {
        Debug.LogWarning("I did not pass Validation");
        return false;
      }
      if (inventory == null)
      {
        inventory = container.m_inventory;
       
      }
      if (inventory == null)
      {return false;}

      return true;


    }
    /// <summary>
    /// Reports whether the total weight differs from the stored value, and stores the new value
    /// when it does.
    /// </summary>
    private bool compareWeight()
    {
        float newWeight = inventory.GetTotalWeight();
        if (newWeight != currentWeight)
        {
            currentWeight = newWeight;
            return true;
        }
        return false;
    }
    private void FixedUpdate()
    {
      // isLanuched makes InvokeRepeating run only once, whether Start or FixedUpdate gets there
      // first.
      if (isSetup == true && validate() == true && isLanuched == false)
        {
            InvokeRepeating("setSlot", 1f, 4f);
            isLanuched = true;
        }
    }

    public void setSlot()
    {
      if (!validate())
      {
        
        return;
      }
      List<ItemDrop.ItemData> itemDatas = inventory.GetAllItems();
       if(itemDatas == null)
      {
        
        return;
      }
      int amount = itemDatas.Count();
     
      // With more items than slotAmount the display is left as it was.
      if(amount>slotAmount){
        
        return;
        }

      // Every slot is hidden and cleared first, so each call rebuilds the display and an empty
      // inventory shows nothing.
      for (int i = 0; i < activeSlots.Length; i++)
      {
          if (activeSlots[i] != null)
          {
            
            activeSlots[i].SetActive(false);
            activeSlots[i] = null;
          }
      }

      if(amount > 0)
      {
        int index = 1;
        foreach (ItemDrop.ItemData itemData in itemDatas)
        {
          // Items are placed in reverse: with 3 items, list positions 0, 1 and 2 go to slots 2, 1
          // and 0. This needs at least amount slot children.
          int reverseIndex = amount - index;
          checkSlot(shelfSlots[reverseIndex], itemData.m_dropPrefab.name, reverseIndex);
          index++;
        }
      }



    }
    /// <summary>
    /// Shows the child of slot named exactly name; with no such child the slot stays empty,
    /// otherwise the previous mesh is hidden and the new one shown.
    /// </summary>
    private void checkSlot(GameObject slot, string name, int index)
    {
      if (activeSlots[index] != null)
      {
        if (activeSlots[index].name == name)
        {
          return;
        }
      }


      Transform child = slot.transform.Find(name);
      if (child == null)
      {
        if (activeSlots[index] != null)
        {
          activeSlots[index].SetActive(false);
          activeSlots[index] = null;
        }
        return;
      }

      if (activeSlots[index] != null)
      {
        activeSlots[index].SetActive(false);
      }

      activeSlots[index] = child.gameObject;
      activeSlots[index].SetActive(true);
    }
  


  }
[System.Serializable]
public class TopFood : UnityEngine.MonoBehaviour
  {
    public Container container;
    public int prevAmount = 0;
    public float currentWeight =0;
    public List<GameObject> shelfSlots = new List<GameObject>();
    public int slotAmount = 3;
    public Piece piece;
    public ZNetView znet;
    public bool isSetup = false;
    public bool isLanuched = false;

    public Inventory inventory;
    
    public bool isVisible = false;
    public GameObject visibleMesh;
    public GameObject[] activeSlots = new GameObject[0];
  
    private void Start()
    {
        piece = GetComponent<Piece>();
        znet = GetComponent<ZNetView>();
        container = GetComponent<Container>();
        if( container == null)
        {
          Debug.Log("GARNENOR: container  NOT found");
          return;
        }
        prepareContainer();
        inventory = container.m_inventory;
        if (isSetup == true && validate() == true)
        {
            InvokeRepeating("setSlot", 1f, 4f);
            isLanuched = true;
        }

    }
    public GameObject topfood;
    
    /// <summary>
    /// Expects a child named topfood whose own children are meshes named after items.
    /// </summary>
    private void prepareContainer()
    {
      topfood = transform.Find("topfood").gameObject;
      isSetup = true;
    }

    private bool validate()
    {
      if (container == null || znet.IsValid() == false)
      {        
        return false;
      }
      if (inventory == null)
      { 
        inventory = container.m_inventory; 
      }
      if (inventory == null)
      {return false;}
      return true;
    }


    private bool compareWeight()
    {
        float newWeight = inventory.GetTotalWeight();
        if (newWeight != currentWeight)
        {
            currentWeight = newWeight;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Holds the drop prefab name of the first item seen by the last setSlot, or null when the
    /// inventory was empty.
    /// </summary>
    public string currentName;
    private void FixedUpdate()
    {
      if (isSetup == true && validate() == true && isLanuched == false)
        {
            InvokeRepeating("setSlot", 1f, 4f);
            isLanuched = true;
        }
    }
    /// <summary>
    /// Only the first item counts. An empty inventory hides the mesh and resets the state, and a
    /// new first-item name hides the old mesh and shows the topfood child of that name. The name is
    /// stored even when no such child exists, so it is not looked up again until the first item
    /// changes.
    /// </summary>
    public void setSlot()
    {
      if (!validate())
      {     
        return;
      }
      if (inventory == null || !znet.IsValid())
      {return;}

      List<ItemDrop.ItemData> itemDatas = inventory.GetAllItems();
      if (itemDatas == null || itemDatas.Count() ==0)
      {
        isVisible = false;
        currentName = null;
        if (visibleMesh != null)
          {
            visibleMesh.SetActive(false);}
        visibleMesh = null;
        return;
      }
      string newName = itemDatas[0].m_dropPrefab.name;
      if (currentName != newName || currentName == null )
      {
        currentName = newName;
        if (visibleMesh != null)
        {
          visibleMesh.SetActive(false);
        }
        Transform child = topfood.transform.Find(currentName);
        if (child != null)
        {
          visibleMesh = child.gameObject;
          visibleMesh.SetActive(true);
          isVisible = true;
        }
        return;
      }
     



    }
  


  }




  



}
