/*
 * Animates a card's room preview from its resting slot to a large centered view and back, and
 * builds a Room from it. Select and Reset only set flags, and Update then advances one step of
 * MoveToShow or ResetPosition per frame, with showing taking priority. Both motions are driven by
 * currentDeg moving by speed between 0 and 90 and eased with its sine. CreateRoom checks the
 * card's effects and entrance count, then instantiates the room prefab and copies the preview's
 * open entrances and effect positions onto it.
 */
using UnityEngine;

public class RoomUI : MonoBehaviour {
    public GameObject roomPrefab;
    private GameObject cardReference;

    private float maxScale = 4;
    private float speed = 1;

    private Vector3 originalLocalPosition;
    private Vector3 originalPosition;
    private Vector3 targetPosition = new Vector3(0, 100, 0);
    private Vector3 targetLocalPosition;

    private Transform originalParent;

    private float originalWorldScale;
    private float originalLocalScale;
    private float targetScale;

    private float currentDeg;
    private Vector3 toTargetVector;

    private bool moveToShowToggle;
    private bool resetToggle;

    private int cardType;

    private void Start() {
        cardReference = transform.parent.parent.gameObject;

        originalParent = transform.parent;
        originalLocalPosition = transform.localPosition;

        transform.parent = transform.parent.parent.parent.parent;
        transform.parent = originalParent;

        // The shown spot: (0, 100), less the resting offset.
        toTargetVector = targetPosition - originalLocalPosition;

        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
    }

    private void MoveToShow() {
        resetToggle = false;
        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;

        // First step only: reparent four levels up so the preview can leave the card's layout, and
        // record the starting position and scale in that space.
        if (currentDeg == 0) {
            originalLocalScale = transform.localScale.x;

            transform.parent = transform.parent.parent.parent.parent;
            originalPosition = transform.localPosition;
            transform.rotation = Quaternion.identity;
            originalWorldScale = transform.localScale.x;
        }

        if (currentDeg < 90) {
            currentDeg += speed;
            // With speed 1, the move takes 90 frames and eases out; for example, at 30 degrees sin
            // gives 0.5, so the preview is halfway to the target and to scale 4.
            float evaluate = Mathf.Sin(Mathf.Deg2Rad * currentDeg);
            transform.localPosition = originalPosition + evaluate * (toTargetVector - originalPosition);
            float temp = originalWorldScale + evaluate * (maxScale - originalWorldScale);
            transform.localScale = new Vector3(temp, temp, temp);
        }

        // Steps of 1 from 0 land exactly on 90, which ends the show motion.
        if (currentDeg == 90) {
            moveToShowToggle = false;
        }
    }

    private void ResetPosition() {
        moveToShowToggle = false;
        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;

        // Starting the return: move back under the card and measure the current offset from the
        // resting spot, so the sine can shrink that offset back to zero.
        if (currentDeg == 90) {
            transform.parent = originalParent;

            targetLocalPosition = transform.localPosition - originalLocalPosition;
            targetScale = transform.localScale.x;
        }

        if (currentDeg > 0) {
            currentDeg -= speed;

            float evaluate = Mathf.Sin(Mathf.Deg2Rad * currentDeg);

            transform.localPosition = originalLocalPosition + evaluate * targetLocalPosition;
            float temp = originalLocalScale + evaluate * (targetScale - originalLocalScale);
            transform.localScale = new Vector3(temp, temp, temp);
        }

        // At zero the preview is back in place under its original parent with no rotation, and the
        // reset stops.
        if (currentDeg == 0) {
            transform.parent = originalParent;
            transform.localRotation = Quaternion.identity;
            resetToggle = false;
        }
    }

    public void Select() {
        moveToShowToggle = true;
    }

    public void Reset() {
        resetToggle = true;

        // Reset also resets every entrance marker on the preview.
        foreach (Transform item in transform.Find("Entrance").transform)
        {
            item.GetComponent<Entrance>().Reset();
        }
    }

    public void CreateRoom() {
        if (!cardReference.transform.Find("Effects").GetComponent<CardEffects>().AllEffectUsed()) {
            return;
        }

        // Exactly the card's entrance count must be active; for example, if 2 are needed and 3 are
        // active the count ends at -1 and nothing is built.
        int entranceNeeded = cardReference.GetComponent<Card>().GetEntranceCount();
        foreach (Transform item in transform.Find("Entrance").transform)
        {
            if (item.GetComponent<Entrance>().IsActive())
            {
                entranceNeeded--;
            }
        }

        if (entranceNeeded != 0)
        {
            return;
        }

        GameObject.Find("RoomBuilder").gameObject.GetComponent<RoomBuilderController>().HideUI();
        transform.parent = originalParent;
        cardReference.transform.Find("Effects").GetComponent<CardEffects>().DeselectCard();

        GameObject temp = Instantiate(roomPrefab);

        // After reparenting back, transform.parent.parent is the card object again.
        temp.GetComponent<Room>().SetCardReference(transform.parent.parent.gameObject);
        // Instantiate names the copy after the prefab, so the room number is its first character
        // parsed as a digit; int.Parse throws if that character is not a digit.
        temp.GetComponent<Room>().SetRoomNumber(int.Parse(temp.name[0] + ""));
        
        int index = 0;
        // Preview entrance children map by order onto Room.Entrance indices: active ones are
        // opened and the rest are destroyed.
        foreach (Transform item in transform.Find("Entrance").transform)
        {
            if (item.GetComponent<Entrance>().IsActive())
            {
                temp.GetComponent<Room>().SetEntrance(index);
            } else
            {
                temp.GetComponent<Room>().RemoveEntrance(index);
            }
            
            index++;
        }

        foreach (Transform item in transform.parent.parent.Find("Effects").transform)
        {
            temp.GetComponent<Room>().SetEffects(item.gameObject, item.GetComponent<EffectUI>().GetEffectPosition());
        }

        Reset();
    }

    public string CardType() {
        if (cardType == 0) {
            return "Tiles";
        } else if (cardType == 1) {
            return "Effects";
        } else {
            return "Unknown";
        }
    }

    private void Update() {
        if (moveToShowToggle) {
            MoveToShow();
        } else if (resetToggle) {
            ResetPosition();
        }
    }
}
