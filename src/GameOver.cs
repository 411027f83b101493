using Unity.VisualScripting;
using UnityEngine;

public class GameOver : MonoBehaviour
{
    public GameObject heroWin;
    public GameObject heroLose;

    // Start is called before the first frame update
    void Start()
    {
        // The screen is from the hero's side, so a dungeon master win shows the hero-lose panel.
        if(GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>().dmIsWinner){
            heroLose.SetActive(true);
        }
        else{
            heroWin.SetActive(true);
        }
    }
}
