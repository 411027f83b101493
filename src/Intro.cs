using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Intro : MonoBehaviour
{
    /*This is the slideshow of different images at the beginning of the game. Here is where I will
     * write a story for the game, explaining the legacy peasant system and what kind of learning experience
     * the students will experience. At each slide, the player can mouseclick or press space to go to the next
     * slide. After the last image, serve the mainmenu.
     */


    public GameObject[] introSequence;
    private float currentDeg;
    private int index; //the current introImage object we are currently dealing with in the list of introSequence
    
    // Update is called once per frame
    void Update()
    {
        //let the player skp
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
        {
            // Skipping resets the angle, so the next card always starts fully transparent.
            SwapIntro();
        }

        //fade in fade out
        currentDeg += 0.1f;
        // Alpha follows a half sine wave, rising from 0 to 1 at 90 degrees and falling back to 0
        // at 180.
        float value = Mathf.Sin(Mathf.Deg2Rad * currentDeg);
        introSequence[index].GetComponent<Image>().color = new Color(1, 1, 1, value);

        //change image every 180 deg
        if(currentDeg >= 180)
        {
            SwapIntro();
        }
    }

    private void SwapIntro()
    {
        //current card reference
        introSequence[index].GetComponent<Image>().color = new Color(1, 1, 1, 0);
        currentDeg = 0;

        //last card
        if (index >= introSequence.Length - 1)
        {
            // Past the last card the main menu loads and the index stays at the last card, so the
            // array is never read out of bounds.
            SceneManager.LoadScene("MainMenu");
        }
        else
        {
            index++;
        }
    }

    
}
