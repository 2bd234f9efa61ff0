/*
 * Shows potion models on a shelf piece to match the contents of its container. Start gathers the
 * components, fills nine shelf slots from named children and, once validate passes, schedules
 * setSlot to repeat; FixedUpdate retries that scheduling until it succeeds. Each setSlot pass
 * hides every shown model, then, through checkSlot, enables in a slot the child named after each
 * item's drop prefab. activeSlots and shelfSlots share indices.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GarneNor
{
    [System.Serializable]
    public class TopPotion : MonoBehaviour
    {
        public int prevAmount = 0;
        public Container container;
        public Piece piece;
        public ZNetView znet;
        public Inventory inventory;
        public float currentWeight = 0;

        /// <summary>
        /// Slot objects appended by prepareContainer; entry i pairs with activeSlots[i].
        /// </summary>
        public List<GameObject> shelfSlots = new List<GameObject>();
        /// <summary>
        /// Overwritten to 9 by prepareContainer, which sizes activeSlots from it.
        /// </summary>
        public int slotAmount = 3;
        public bool isSetup = false;
        /// <summary>
        /// Set once setSlot has been scheduled, so the schedule is made only once.
        /// </summary>
        public bool isLanuched = false;


        /// <summary>
        /// Model shown in each slot, or null when the slot shows nothing.
        /// </summary>
        public GameObject[] activeSlots = new GameObject[0];


        // Start is called before the first frame update
        void Start()
        {
            piece = GetComponent<Piece>();
            znet = GetComponent<ZNetView>();
            container = GetComponent<Container>();
            // Without a container isSetup stays false, so setSlot is never scheduled.
            if (container == null)
            {
                Debug.Log("GARNENOR: container  NOT found");
                return;
            }

            prepareContainer();

            inventory = container.m_inventory;
            if (isSetup && validate())
            {
                // First run after one second, then every four seconds.
                InvokeRepeating("setSlot", 1f, 4f);
                isLanuched = true;
            }
        }

        private void FixedUpdate()
        {
            // Covers a validate failure in Start, such as a net view not yet valid or a missing
            // inventory.
            if (isSetup && validate() && !isLanuched)
            {
                InvokeRepeating("setSlot", 1f, 4f);
                isLanuched = true;
            }
        }

        /// <summary>
        /// Sizes activeSlots to nine empty entries and appends the nine potionslot-N children to
        /// shelfSlots; each child must exist, since Find then returns null and reading gameObject
        /// throws. A second call would append nine more entries.
        /// </summary>
        public void prepareContainer()
        {
            slotAmount = 9;

            List<GameObject> newSlots = new List<GameObject>();
            for (int i = 0; i < slotAmount; i++)
            {
                newSlots.Add(null);
            }

            activeSlots = newSlots.ToArray();

            shelfSlots.Add(transform.Find("potionslot-1").gameObject);
            shelfSlots.Add(transform.Find("potionslot-2").gameObject);
            shelfSlots.Add(transform.Find("potionslot-3").gameObject);
            shelfSlots.Add(transform.Find("potionslot-4").gameObject);
            shelfSlots.Add(transform.Find("potionslot-5").gameObject);
            shelfSlots.Add(transform.Find("potionslot-6").gameObject);
            shelfSlots.Add(transform.Find("potionslot-7").gameObject);
            shelfSlots.Add(transform.Find("potionslot-8").gameObject);
            shelfSlots.Add(transform.Find("potionslot-9").gameObject);

            isSetup = true;
        }

        /// <summary>
        /// Needs a container and a valid net view, and fetches the inventory lazily; false makes
        /// setSlot skip the pass.
        /// </summary>
        bool validate()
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
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true and stores the new total when the inventory weight differs from the last
        /// seen value.
        /// </summary>
        bool compareWeight()
        {
            float weight = inventory.GetTotalWeight();

            if (weight != currentWeight)
            {
                currentWeight = weight;
                return true;
            }

            return false;
        }

        public void setSlot()
        {
            if (!validate())
            {
                return;
            }

            var allItems = inventory.GetAllItems();
            if (allItems == null)
            {
                return;
            }

            int totalItemNumber = allItems.Count();

            // Hides and forgets every shown model first, so slots whose item was removed end up
            // empty.
            for (int i = 0; i < activeSlots.Length; i++)
            {
                if (activeSlots[i] != null)
                {
                    activeSlots[i].SetActive(false);
                    activeSlots[i] = null;
                }
            }


            if (totalItemNumber > 0)
            {


                int index = 1;

                foreach (var item in allItems)
                {
                    // Items fill slots from the end: with three items the first goes to index 2,
                    // the second to 1, the third to 0.
                    int reverseIndex = totalItemNumber - index;
                    checkSlot(shelfSlots[reverseIndex], item.m_dropPrefab.name, reverseIndex);
                    index++;
                }
            }
        }

        /// <summary>
        /// Shows in the slot the child named after the item, hiding what it showed before; with no
        /// such child the slot is left empty.
        /// </summary>
        void checkSlot(GameObject slot, string name, int index)
        {
            // Nothing to do when the slot already shows this model.
            if (activeSlots[index] != null)
            {
                if (activeSlots[index].name == name)
                {
                    return;
                }
            }

            //remove old piece
            var slotValid = slot.transform.Find(name);
            if (slotValid == null)
            {
                if (activeSlots[index] != null)
                {
                    activeSlots[index].SetActive(false);
                    activeSlots[index] = null;
                }
            }
            else
            {
                if (activeSlots[index] != null)
                {
                    activeSlots[index].SetActive(false);
                }

                activeSlots[index] = slotValid.gameObject;
                activeSlots[index].SetActive(true);
            }
        }
    }
}
