using UnityEngine;
using TMPro;
using Unity.Netcode;

public class HeroUI : NetworkBehaviour
{
    /*This class handles the possible status effects for each Hero which can be aggregated by
     * the enemy monsters. These status effects will appear in the UI as a series of square icons
     * just above the character Hero health status bars.
     */

    //reference to the effects that can be overlayed on the UI
    public GameObject[] effects; 

    //instantiated gameobjects
    private GameObject[] effectsArray;

    //initial scale set at begin of the game
    private float originalScale;

    /// <summary>
    /// Horizontal distance in local units between neighbouring status icons; the third visible icon
    /// sits at 140.
    /// </summary>
    private int effectSpacing = 70;
    private float effectScale = 2;

    // Start is called before the first frame update
    void Start()
    {
        // The DM's panel never gets the inventory bag, so nothing in this panel can open a bag for
        // that player.
        if(GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>().IsDM()) //if dm, do not show inventory button
        {
            transform.Find("bag").gameObject.SetActive(false);
        }

        //the scale given when "bar" image was first loaded
        originalScale = transform.Find("bar").localScale.x;


        //destroy the expand UI script for all of these, activate all of them
        effectsArray = new GameObject[effects.Length];
        // Index order matters: slot 0 is bleed, 1 is poison and 2 is sleep, so the effects array
        // must be filled in that order.
        for(int i = 0; i < effectsArray.Length; i++)
        {
            // Parented to the "status" child without keeping world position, so the icons are laid
            // out in that child's local space.
            effectsArray[i] = Instantiate(effects[i], transform.Find("status"), false);
            effectsArray[i].transform.localScale = new Vector3(effectScale, effectScale, effectScale);
            // The EffectUI component is removed from these copies, leaving only the icon and its
            // stack count.
            Destroy(effectsArray[i].GetComponent<EffectUI>());
            effectsArray[i].SetActive(false);
        }
    }

    public void SetEnergy(int energy, int maxEnergy)
    {
        //set the energy indicator
        transform.Find("energy").gameObject.GetComponent<TextMeshProUGUI>().SetText(energy.ToString() + "    " + maxEnergy.ToString());

        //adjust the energy bar
        transform.Find("bar").localScale = new Vector3((float)energy / maxEnergy * originalScale, transform.Find("bar").localScale.y, 0);
    }

    /// <summary>
    /// Any client may call this, not only the owner; the server then forwards the refresh to every
    /// client.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void UpdateEffectServerRpc()
    {
        UpdateEffectClientRpc();
    }

    [ClientRpc]
    private void UpdateEffectClientRpc()
    {
        //bleed
        if (GameObject.Find("Player 2").GetComponent<P2>().bleedStacks > 0)
        {
            effectsArray[0].SetActive(true);
            effectsArray[0].transform.Find("effect stacks").GetComponent<TextMeshProUGUI>().SetText(GameObject.Find("Player 2").GetComponent<P2>().bleedStacks.ToString());
        }
        else
        {
            effectsArray[0].SetActive(false);
        }

        //poison
        if (GameObject.Find("Player 2").GetComponent<P2>().poisonStacks > 0)
        {
            effectsArray[1].SetActive(true);
            effectsArray[1].transform.Find("effect stacks").GetComponent<TextMeshProUGUI>().SetText(GameObject.Find("Player 2").GetComponent<P2>().poisonStacks.ToString());
        }
        else
        {
            effectsArray[1].SetActive(false);
        }

        //sleep
        if (GameObject.Find("Player 2").GetComponent<P2>().isSleeping)
        {
            effectsArray[2].SetActive(true);
        }
        else
        {
            effectsArray[2].SetActive(false);
        }

        //set the effect ui locations accordingly
        int spawnIndex = 0;
        // Visible icons are packed from the left with no gaps, in array order, so a hidden effect
        // never leaves a hole.
        foreach (GameObject activateEffect in effectsArray)
        {
            if (activateEffect.activeSelf)
            {
                activateEffect.transform.localPosition = new Vector2(spawnIndex * effectSpacing, 0);
                spawnIndex++;
            }
        }
    }
}
