using UnityEngine;
using UnityEngine.UI;

public class MainMenuBackground : MonoBehaviour
{
    private int centerScreenPos = 1140;
    private int bottomScreenPos = 2100;
    private float speed = 0.1f;
    private float currentDeg;
    private bool startScroll;
    private bool secondHalf;
    private bool thirdHalf;
    // Update is called once per frame
    void Update()
    {
        if (!secondHalf) //first half where it goes to center
        {
            // Holding the mouse speeds up the descent, and the extra speed carries into the later
            // stages.
            if (Input.GetMouseButton(0))
            {
                speed += 0.1f;
            }

            currentDeg += speed;
            float valueSin = Mathf.Sin(Mathf.Deg2Rad * currentDeg);

            //went down
            this.transform.localPosition = new Vector2(0, centerScreenPos * valueSin);

            // After passing 90 degrees the angle resets to 0, so the second stage starts from the
            // centre position.
            if (currentDeg > 90)
            {
                currentDeg = 0;
                secondHalf = true;
            }
        }
        //wait until click to plummet down
        else if(!thirdHalf) // second half where it goes to botom of screen
        {

            // The image stays at the centre until the first click.
            if (Input.GetMouseButtonDown(0))
            {
                startScroll = true;
            }

            if (!startScroll)
            {
                return;
            }

            currentDeg += speed;
            float valueSin = Mathf.Sin(Mathf.Deg2Rad * currentDeg);

            //went down
            this.transform.localPosition = new Vector2(0, centerScreenPos + (bottomScreenPos * valueSin));

            if (currentDeg > 90)
            {
                // The angle is clamped to 90 so the fade-out begins at full alpha and counts down
                // to 0.
                currentDeg = 90;
                thirdHalf = true;
            }
        }
        // third half falls down and fades out
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                speed += 0.1f;
            }

            currentDeg -= speed;
            float valueSin = Mathf.Sin(Mathf.Deg2Rad * currentDeg);

            this.GetComponent<Image>().color = new Color(1, 1, 1, valueSin);

            // Once the angle reaches 0 the alpha is 0 and the background is removed.
            if(currentDeg <= 0)
            {
                Destroy(this.gameObject);
            }
        }
        
    }
}
