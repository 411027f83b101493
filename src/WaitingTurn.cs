/*
 * Cycles a "Waiting For Your Turn" label through zero to three dots, one step per second,
 * repeating indefinitely.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class WaitingTurn : MonoBehaviour
{
    TextMeshProUGUI text;
    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        StartCoroutine(waitingAnim());
    }

    private IEnumerator waitingAnim() {
        text.SetText("Waiting For Your Turn");
        yield return new WaitForSeconds(1);
        text.SetText("Waiting For Your Turn .");
        yield return new WaitForSeconds(1);
        text.SetText("Waiting For Your Turn . .");
        yield return new WaitForSeconds(1);
        text.SetText("Waiting For Your Turn . . .");
        yield return new WaitForSeconds(1);

        // Starting a fresh coroutine at the end restarts the four-second cycle.
        StartCoroutine(waitingAnim());
    }
}
