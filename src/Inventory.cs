using UnityEngine;
using UnityEngine.UI;
using Unity.Netcode;

public class Inventory : MonoBehaviour
{
    public GameObject inventoryUI;
    public GameObject[] itemList;
    private GameObject[] inventory;
    public GameObject[] operationsButtons;
    public GameObject pickaxe;
    private int itemIndex;
    private bool openInventory;
    private int spacing = 100;
    public AudioSource itemPlaysound;

    // Start is called before the first frame update
    void Start()
    {
        inventoryUI.SetActive(false);

        //store all possible items in this list of objects, some of which will eventually be hidden from the list
        inventory = new GameObject[itemList.Length];
        for(int i = 0; i < inventory.Length; i++) //instantiate all possible items they can "collect" and put them in the item collection list
        {
            // Every possible item is created once at start; whether one shows depends only on its
            // quantity.
            inventory[i] = Instantiate(itemList[i], inventoryUI.transform, false);
            inventory[i].GetComponent<ItemUI>().Hide(); //hide all items pickable
            // Quantities start at their prefab values, so any item whose prefab quantity is above
            // zero is shown from the start.
            inventory[i].GetComponent<ItemUI>().UpdateItemQuantity();
        }

        RepositionItems();

        foreach (GameObject operationsButton in operationsButtons)
        {
            operationsButton.SetActive(false);
        }
    }

    public void UseItem()
    {
        //effect of items
        P2 p2 = GameObject.Find("Player 2").GetComponent<P2>();
        // The sound plays even when none of the conditions below match and the item is not used.
        itemPlaysound.Play();
        // An item is only used up when it would have an effect, such as a cure when stacks are
        // present or food when energy is below the maximum.
        if (itemIndex == 0 && p2.poisonStacks > 0)
        { 
            p2.CurePoisonServerRpc();
            RemoveItem(itemIndex);
        }
        else if (itemIndex == 1 && p2.bleedStacks > 0)
        {
            p2.CureBleedServerRpc();
            RemoveItem(itemIndex);
        }
        else if (itemIndex == 2 && p2.energy < p2.maxEnergy)
        {
            p2.EatBurgerServerRpc();
            RemoveItem(itemIndex);
        }
        else if (itemIndex == 4)
        {
            //spawn the pickaxe and close the inventory
            Instantiate(this.pickaxe);
            OpenCloseInventory();
        }

        CloseOperationButtons();
    }

    public void OpenCloseInventory()
    {
        //toggle inventory
        openInventory = !openInventory;
        inventoryUI.SetActive(openInventory);
    }

    public void CloseOperationButtons() //to collapse the operations buttons
    {
        foreach (GameObject operationsButton in operationsButtons)
        {
            operationsButton.SetActive(false);
        }
    }

    public void AddItem(int itemIndex)
    {
        // Picking up adds one to the quantity, so duplicates stack.
        inventory[itemIndex].GetComponent<ItemUI>().itemQuantity++;
        inventory[itemIndex].GetComponent<ItemUI>().UpdateItemQuantity();
        RepositionItems();
    }

    public void RemoveItem(int itemIndex)
    {
        inventory[itemIndex].GetComponent<ItemUI>().itemQuantity--;
        inventory[itemIndex].GetComponent<ItemUI>().UpdateItemQuantity();
        RepositionItems();
    }

    public void RepositionItems()
    {
        int spawnIndex = 0;
        foreach (GameObject item in inventory)
        {
            //if it is visible in the panel, relocate it so that they are adjacent to each other
            if (item.GetComponent<Image>().enabled) //visible
            {
                // Visible items are packed left to right with a spacing of 100, in list order.
                item.transform.localPosition = new Vector2(spawnIndex * spacing, 0);
                spawnIndex++;
            }
        }
    }
    
    public void SelectItem(int itemIndex, AudioSource itemPlaysound) //players get access to button panels below the selected item
    {
        this.itemIndex = itemIndex;
        this.itemPlaysound = itemPlaysound;
        foreach (GameObject operationsButton in operationsButtons)   //make all the button panels visible (which act for the selected item)
        {
            operationsButton.SetActive(true);
        }
    }
}
