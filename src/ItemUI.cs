/*
 * Shows one inventory slot's image and count label, hiding both when the quantity is zero or less;
 * a click reports the slot to the "bag" object's Inventory with its sound.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemUI : MonoBehaviour
{
    public AudioSource itemPlaysound;
    public int itemQuantity;
    
    public void OnClick()
    {
        // The item index is this object's name's first character, so names must start with a
        // single digit (0–9) or int.Parse throws.
        GameObject.Find("bag").GetComponent<Inventory>().SelectItem(int.Parse(this.gameObject.name[0].ToString()), itemPlaysound);
    }

    public void Hide()
    {
        this.GetComponent<Image>().enabled = false;
        transform.Find("item count").GetComponent<TextMeshProUGUI>().enabled = false;
    }

    public void Show()
    {
        this.GetComponent<Image>().enabled = true;
        transform.Find("item count").GetComponent<TextMeshProUGUI>().enabled = true;
    }

    public void UpdateItemQuantity()
    {
        transform.Find("item count").GetComponent<TextMeshProUGUI>().SetText(itemQuantity.ToString());

        if(itemQuantity > 0) //show this item in the panel
        {
            Show();
        }
        else //item has been used, hide the UI from the panel
        {
            Hide();
        }
    }
}
