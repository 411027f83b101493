/*
 * Animates one effect icon out of its card and back. Select moves it under a higher ancestor and,
 * over 90 frames, eases it toward a point derived from its place on the card while it grows to
 * scale 4; it can then latch onto grid cells it touches. Reset puts it back under the card and
 * eases it to its starting local position and scale. Update runs one animation per frame, and the
 * outward move wins.
 */
using UnityEngine;

public class EffectUI : MonoBehaviour
{
    private float maxScale = 4;
    private float speed = 1;
    private Vector3 targetPosition = new Vector3(800, 50, 0);
    public GameObject effectPrefab;
    private float effectSpacing = 5;
    /// <summary>
    /// Index parsed from the name of the grid cell the icon last touched; -1 means none.
    /// </summary>
    private int latchIndex = -1;

    // Position Start
    private Vector3 originalPosition;
    private Vector3 originalLocalPosition;
    private Vector3 targetLocalPosition;
    private Transform originalParent;
    // Scale Start
    private float originalWorldScale;
    private float originalLocalScale;
    private float targetScale;
    //Animation
    private float currentDeg;
    private Vector3 toTargetVector;
    private bool moveToSideToggle;
    private bool resetToggle;
    private bool startLatch;
    private Vector3 latchPosition;
    private int effectType;

    // Start is called before the first frame update
    void Start()
    {
        //Manages Position, changes parent and resets it
        originalParent = transform.parent;
        originalLocalPosition = transform.localPosition;
        // Briefly parenting the icon to its great-great-grandparent reads its position in that
        // space, since setting parent keeps the world position.
        transform.parent = transform.parent.parent.parent.parent;
        originalPosition = transform.localPosition;
        transform.parent = originalParent;
        // Where the icon ends when selected: (800, 50), less its card position at five times the
        // spacing.
        toTargetVector = targetPosition - originalLocalPosition * effectSpacing;

        // Icons ignore pointer raycasts until they move out.
        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;

        effectType = int.Parse(effectPrefab.gameObject.name);
    }
    public int GetEffectType(){
        return effectType;
    }

    private void MoveToSide(){
        resetToggle = false;
        startLatch = false;
        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
        //Manages Position, changes parent and resets it
        // Reparenting and capturing the start position and scale happen only on the first step,
        // while currentDeg is exactly 0.
        if(currentDeg == 0){
            originalLocalScale = transform.localScale.x;
            transform.parent = transform.parent.parent.parent.parent;
            originalPosition = transform.localPosition;
            transform.rotation = Quaternion.identity;
            originalWorldScale = transform.localScale.x;
        }
        if(currentDeg < 90){
            // Steps of 1 degree keep currentDeg whole, so the exact checks against 0 and 90 are
            // reached; at 30 degrees the icon is halfway, since sin 30 is 0.5.
            currentDeg += speed;
            
            float temp = Mathf.Sin(Mathf.PI / 180 * currentDeg);

            transform.localPosition = originalPosition + temp * (toTargetVector - originalPosition);

            float newScale = (originalWorldScale + temp * (maxScale - originalWorldScale));
            transform.localScale = new Vector3(newScale, newScale, newScale);
        }
        if(currentDeg == 90){
            moveToSideToggle = false;
            latchPosition = transform.position;
            // From here on, touching a grid cell updates latchIndex and latchPosition.
            startLatch = true;
        }
    }

    private void ResetPosition(){
        moveToSideToggle = false;
        startLatch = false;
        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
        if(currentDeg == 90){
            // Reset has already moved the icon back under its card, so this offset and the return
            // path are in the card's local space.
            targetLocalPosition = transform.localPosition - originalLocalPosition;
            targetScale = transform.localScale.x;
        }
        if(currentDeg > 0){
            currentDeg -= speed;
            float temp = Mathf.Sin(Mathf.PI / 180 * currentDeg);

            transform.localPosition = originalLocalPosition + temp * targetLocalPosition;

            float newScale = (originalLocalScale + temp * (targetScale - originalLocalScale));
            transform.localScale = new Vector3(newScale, newScale, newScale);
        }
        if(currentDeg == 0){
            transform.parent = originalParent;
            transform.localRotation = Quaternion.identity;
            resetToggle = false;
        }
    }

    public void Select(){
        moveToSideToggle = true;
    }

    public void Reset(){
        resetToggle = true;
        transform.parent = originalParent;
    }

    public void OnDrag()
    {
        // Follows the mouse's screen position while dragged.
        transform.position = Input.mousePosition;
    }
    public void OnRelease()
    {
        if(latchIndex == -1){
            transform.position = latchPosition;
        }
        // On release the icon snaps to latchPosition, which is the last grid cell touched or the
        // point where the move-out ended.
        transform.position = latchPosition;
    }

    private void OnTriggerEnter2D(Collider2D other) {
        // Counts only while latching is allowed and the collider's parent is named Grid; the
        // cell's name must parse as an int.
        if(other.transform.parent && other.transform.parent.name == "Grid" && startLatch){
            latchIndex = int.Parse(other.name);
            latchPosition = other.transform.position;
        }
    }

    public int GetEffectPosition(){
        return latchIndex;
    }

    // Update is called once per frame
    void Update()
    {
        if(moveToSideToggle)
            MoveToSide();
        else if(resetToggle)
            ResetPosition();
    }
}
