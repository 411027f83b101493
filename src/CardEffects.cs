/*
 * Gives a card a random set of distinct effect icons stacked downward and relays selection and
 * reset to each icon's EffectUI. AllEffectUsed reports whether every icon has latched to a grid
 * cell; with no icons it returns true.
 */
using UnityEngine;

public class CardEffects : MonoBehaviour
{
    public GameObject[] effects;
    public int maxNumberOfEffects = 3;

    private GameObject[] effectReference;
    private float effectScale = 1.5f;
    private int heighDisplacement = 50;

    public bool[] include;

    // Start is called before the first frame update
    void Start()
    {
        include = new bool[effects.Length];
        // The int range excludes the maximum, so the default of 3 gives 0 to 2 effects.
        int numberOfEffects = Random.Range(0, maxNumberOfEffects);
        effectReference = new GameObject[numberOfEffects];
        for (int i = 0; i < numberOfEffects; i++)
        {
            int effectNumber = Random.Range(0, effects.Length);
            // A pick that is already taken repeats the same slot with a new pick, so no prefab
            // appears twice; include marks the prefabs used.
            if(include[effectNumber]){
                i--;
            }
            else {
                include[effectNumber] = true;
                effectReference[i] = Instantiate(effects[effectNumber], transform, false);
                effectReference[i].transform.localScale = new Vector3(effectScale, effectScale, effectScale);
                // Each icon sits 50 units below the previous one: y is 0, then -50.
                effectReference[i].transform.localPosition = new Vector3(0, -heighDisplacement * i, 0);

                if(effectReference[i].name[0].ToString() == "0" || effectReference[i].name[0].ToString() == "1"){
                    Destroy(effectReference[i].transform.Find("effect stacks").gameObject);
                }
            }
        }
    }

    public void SelectCard(){
        foreach (GameObject effect in effectReference)
        {
            effect.GetComponent<EffectUI>().Select();
        }
    }

    public void DeselectCard(){
        foreach (GameObject effect in effectReference)
        {
            effect.GetComponent<EffectUI>().Reset();
        }
    }

    public bool AllEffectUsed(){
        bool isAllEffectUsed = true;
        foreach (GameObject effect in effectReference)
        {
            isAllEffectUsed = isAllEffectUsed && effect.GetComponent<EffectUI>().GetEffectPosition() != -1;
        }
        return isAllEffectUsed;
    }
}
