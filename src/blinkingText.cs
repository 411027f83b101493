/*
 * Pulses text alpha between 0 and 1, with a full cycle every 720 frames.
 */
using UnityEngine;

public class blinkingText : MonoBehaviour
{
    float currentDeg = 0;
    void Update(){
        currentDeg += 0.5f;
        gameObject.GetComponent<TMPro.TextMeshProUGUI>().alpha = 0.5f + Mathf.Sin(Mathf.PI / 180 * currentDeg)/2;
    }
}
