/*
 * Toggles an entrance marker between invisible and opaque white, and that Image colour is also the
 * on or off state IsActive reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class Entrance : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Reset();
    }

    public void OnClick()
    {
        // An opaque marker is hidden; any other colour becomes opaque.
        if(gameObject.GetComponent<Image>().color == new Color(1, 1, 1, 1)){
            gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            return;
        }
        gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 1);
    }

    public bool IsActive(){
        return gameObject.GetComponent<Image>().color == new Color(1, 1, 1, 1);
    }

    public void Reset(){
        gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0);
    }
}
