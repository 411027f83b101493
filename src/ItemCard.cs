using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;

public class ItemCard : NetworkBehaviour
{
    public GameObject[] itemList;
    private int chosenItemIndex;
    private MasterGameManager masterManager;

    // Start is called before the first frame update
    void Start()
    {
        masterManager = GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>();
        
        //physics arrangement, jump out of the monster
        this.gameObject.GetComponent<Rigidbody2D>().AddForce(Random.insideUnitCircle * 10);
        StartCoroutine(PickUpItem());
    }

    private IEnumerator PickUpItem() //just render the effect and then add the item to our inventory
    {
        // The drop stays on screen for 1.5 seconds before it is destroyed and added to the bag.
        yield return new WaitForSeconds(1.5f);
        // The coroutine keeps running after Destroy for this frame, so the code below still runs.
        Destroy(this.gameObject);

        if(masterManager.IsDM()) //dm cannot pick up any items
        {
            yield break;
        }

        // This needs a "Champion UI" object with a "bag" child, and chosenItemIndex must be set
        // through SetItem before the delay ends.
        GameObject.Find("Champion UI").transform.Find("bag").GetComponent<Inventory>().AddItem(chosenItemIndex);
    }

    public void SetItem(int itemIndex)
    {
        chosenItemIndex = itemIndex;

        // Children of "Layout" must share the same order as itemList, because child i is hidden
        // for every i other than the chosen one.
        for (int i = 0; i < itemList.Length; i++)
        {
            if (i != itemIndex) //hide the other ones
            {
                this.transform.Find("Layout").GetChild(i).gameObject.SetActive(false);
            }
        }

        //destroy item count since we are just going to have 1 of them
        Destroy(itemList[itemIndex].transform.Find("item count"));
    }

    public void SetPosition(Vector2 targetPosition) //this will trigger monster item drop
    {
        this.transform.position = targetPosition;
    }
}
