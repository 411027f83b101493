/*
 * A room tile that follows the mouse on a half-unit grid until it is placed. Rooms built locally
 * from a card register with the deck controller and are checked each frame for overlaps and
 * entrance and wall validity. A valid left click reports the room to MasterGameManager's
 * BuildRoomServerRpc and removes the card. Rooms with isRpcCreated set skip the deck registration
 * and all cursor handling. For non-DM players every sprite starts masked and becomes fully visible
 * once a Player collider enters the room's trigger.
 */
using UnityEngine;
using Unity.Netcode;
using System;
using System.Collections;

public class Room : NetworkBehaviour {
    private GameObject cardReference;
    public GameObject[] Entrance;
    private int entranceCount;
    public GameObject[] Walls;
    public GameObject[] Doors;
    /// <summary>
    /// Number of "room"-tagged colliders currently overlapping this room; placement needs it to be
    /// zero.
    /// </summary>
    private int isValid;

    private int roomNumber;
    /// <summary>
    /// One effect type per slot of the 3x3 effect grid, where -1 means the slot is empty; it is
    /// sent with the build RPC.
    /// </summary>
    private int[] effectsType = { -1, -1, -1, -1, -1, -1, -1, -1, -1 };
    /// <summary>
    /// Marks which entrances are open; only indices below Entrance.Length are ever set.
    /// </summary>
    private bool[] exitIndex = new bool[12];

    private short rotation;
    private bool coroutineRunning;
    private bool requestDelete;
    private float deleteGracePeriod = 0.15f;
    public bool isRpcCreated;
    private bool isPlaced;

    private MasterGameManager masterManager;

    [SerializeField] AudioSource tileSnap;

    private void Start()
    {
        masterManager = GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>();

        // Only locally built rooms become the hand reference and force the deck hidden; rooms
        // spawned through the RPC are already placed.
        if (!isRpcCreated)
        {
            GameObject.Find("Deck Controller").GetComponent<CardDeckController>().SetOnHandReferenct(gameObject);
            GameObject.Find("Deck Controller").GetComponent<CardDeckController>().superHideDeck = true;
        }

        entranceCount = Entrance.Length;

        // VisibleInsideMask draws these sprites only inside a sprite mask, so for non-DM players
        // the room stays hidden until OnTriggerEnter2D clears the masks.
        if (!masterManager.IsDM()) {
            Debug.Log("hide deck");
            
            GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            foreach (GameObject go in Entrance)
            {
                go.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            }

            foreach (GameObject go in Walls) {
                go.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            }

            foreach (GameObject go in Doors) {
                go.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            }
        }
    }

    public void SetRoomNumber(int roomNumber) { this.roomNumber = roomNumber; }
    public int GetEntranceCount() { return entranceCount; }

    public void SetEntrance(int index) {
        if (Entrance.Length > index)
        {
            exitIndex[index] = true;
            Entrance[index].SetActive(true);
        }
    }

    /// <summary>
    /// Destroying an entrance leaves a null slot in the array, which is why the later loops over
    /// Entrance check for null.
    /// </summary>
    public void RemoveEntrance(int index) {
        if (Entrance.Length > index) {
            Destroy(Entrance[index]);
        }
    }

    public void SetDoors(int index) {
        if (Doors.Length > index) {
            Doors[index].SetActive(true);
        }
    }

    public void SetEffects(GameObject effect, int index) {
        GameObject effectTemp = Instantiate(effect.GetComponent<EffectUI>().effectPrefab, transform.Find("Effects").transform, false);

        if (!GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>().IsDM()) {
            effectTemp.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        }

        // A locally built room records the effect type so it can be sent to the server; an
        // RPC-built room is already final, so its effects are marked placed straight away.
        if (!isRpcCreated)
        {
            effectsType[index] = effect.GetComponent<EffectUI>().GetEffectType();
        }
        else
        {
            effectTemp.GetComponent<Effects>().RoomPlaced();
            effectTemp.GetComponent<Effects>().ResetRotation();
        }

        // Slots fill a 3x3 grid left to right and top to bottom in half-unit steps; for example,
        // index 5 gives x = -0.5 + 2*0.5 = 0.5 and y = 0.5 - 1*0.5 = 0.
        effectTemp.transform.localPosition = new Vector3(-0.5f + (index % 3) * 0.5f, 0.5f + Mathf.FloorToInt(index/3) * -0.5f, 0);
    }

    public void SetCardReference(GameObject cardReference) {
        this.cardReference = cardReference;
    }

    private void LateUpdate() {
        if (isRpcCreated)
        {
            return;
        }

        if (isPlaced)
        {
            return;
        }

        { // Setting room possition and orientation before door into place
            transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Snaps to the nearest 0.5; for example, x = 1.3 becomes 2.6, which rounds to 3 and
            // gives 1.5. Math.Round rounds halves to even, so 1.25 gives 2.5, which rounds to 2
            // and gives 1.0.
            transform.position = new Vector3((float)(Math.Round(transform.position.x / 0.5) * 0.5), (float)(Math.Round(transform.position.y / 0.5) * 0.5), 0);

            if (Input.GetKeyDown(KeyCode.R)) {
                gameObject.transform.eulerAngles += new Vector3(0, 0, -90);
                foreach (Transform item in transform.Find("Effects")) {
                    item.GetComponent<Effects>().ResetRotation();
                }

                // Each R press turns the room 90 degrees clockwise, and rotation counts quarter
                // turns from 0 to 3, wrapping from 3 back to 0.
                rotation = (short)((rotation + 1) % 4);
            }
        }

        // A right-button press starts a 0.15 s window, and a release inside it requests deletion,
        // so only a quick right click deletes the room.
        if (Input.GetMouseButtonDown(1)) {
            StartCoroutine(DeleteRoom());
        }

        if (Input.GetMouseButtonUp(1)) {
            if (coroutineRunning)
            {
                requestDelete = true;
            }
        }

        bool entranceValid = true;
        int entranceStatus = 0;
        foreach (GameObject go in Entrance)
        {
            if (go != null)
            {
                entranceValid = entranceValid && go.GetComponent<EntranceMaker>().IsValid();
                if (go.GetComponent<EntranceMaker>().IsAttatchedToEntrance())
                {
                    entranceStatus++;
                }
            }
        }

        // At least one entrance must be attached to an existing entrance, otherwise the room would
        // not connect to the map.
        if (entranceStatus == 0) {
            entranceValid = false;
        }

        bool wallsValid = true;
        foreach (GameObject go in Walls)
        {
            if (go != null)
            {
                wallsValid = wallsValid && go.GetComponent<EntranceMaker>().IsValid();
            }
        }

        // The tint is white when placement is allowed and a translucent red otherwise.
        if (isValid == 0 && entranceValid && wallsValid) {
            gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        } else {
            gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 0.5f, 0.5f, 0.7f);
        }

        // GetMouseButton is true for every frame the button is held, and setting isPlaced at the
        // end is what stops this block from running again.
        if (Input.GetMouseButton(0) && isValid == 0 && entranceValid && wallsValid) {
            tileSnap.Play();

            GameObject.Find("Deck Controller").GetComponent<CardDeckController>().SetOnHandReferenct(null);
            GameObject.Find("Deck Controller").GetComponent<CardDeckController>().superHideDeck = false;
            cardReference.GetComponent<Card>().PlayTilesCard();

            foreach (Transform item in transform.Find("Effects"))
            {
                item.GetComponent<Effects>().RoomPlaced();
            }

            foreach (GameObject go in Entrance) {
                if (go != null) {
                    // Removing the EntranceMaker components stops the validity checks now that the
                    // room is fixed.
                    Destroy(go.GetComponent<EntranceMaker>());
                }
            }
            // The server receives everything it needs to rebuild the room on other clients: room
            // number, open exits, effect slots, snapped position, quarter-turn count and the
            // sender's client id.
            GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>().BuildRoomServerRpc(roomNumber, exitIndex, effectsType, new Vector2(gameObject.transform.position.x, gameObject.transform.position.y), rotation, NetworkManager.Singleton.LocalClientId);
            GameObject.Find("Deck Controller").GetComponent<CardDeckController>().RemoveCard(cardReference);
            isPlaced = true;
        }
    }

    private IEnumerator DelayDestroy(EntranceMaker entranceMaker) {
        yield return new WaitForEndOfFrame();
        Destroy(entranceMaker);
    }

    private void OnTriggerEnter2D(Collider2D other) {
        // Overlap counting is done only on the DM side and only while the room is unplaced; for
        // other players a Player entering reveals the room by removing every mask.
        if (masterManager.IsDM() && !isPlaced) {
            if (other.gameObject.tag != "room") { return; }

            isValid += 1;
        } else if(!masterManager.IsDM() && other.tag == "Player"){
            Debug.Log("show dek");
            GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
            foreach (GameObject go in Entrance)
            {
                if (go != null) {
                    go.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
                }
            }

            foreach (GameObject go in Walls)
            {
                if (go != null) {
                    go.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
                }
            }

            foreach (GameObject go in Doors) {
                if (go != null) {
                    go.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        // Decrements for every "room" exit regardless of DM or placement state.
        if (other.gameObject.tag != "room") { return; }

        isValid -= 1;
    }

    /// <summary>
    /// Deletes only if the right button was released during the grace period; the card is then
    /// deselected and the deck is no longer forced hidden.
    /// </summary>
    IEnumerator DeleteRoom() {
        coroutineRunning = true;
        yield return new WaitForSeconds(deleteGracePeriod);
        if (requestDelete)
        {
            cardReference.transform.Find("Effects").gameObject.GetComponent<CardEffects>().DeselectCard();
            GameObject.Find("Deck Controller").GetComponent<CardDeckController>().superHideDeck = false;
            Destroy(gameObject);
        }

        coroutineRunning = false;
    }
}
