/*
 * Shows or hides the room-building overlay for a selected card, forwarding the build button and a
 * right-click cancel to that card's Card component.
 */
using UnityEngine;

public class RoomBuilderController : MonoBehaviour {
    private GameObject cardReference;
    public GameObject background;
    public GameObject button;

    public void ShowUI(GameObject card) {
        cardReference = card;

        background.SetActive(true);
        button.SetActive(true);
    }

    public void HideUI() {
        background.SetActive(false);
        button.SetActive(false);
    }

    public void CreateRoom() {
        cardReference.GetComponent<Card>().CreateRoom();
    }

    private void Update() {
        // Cancel is active only while the overlay background is visible.
        if (background.activeSelf && Input.GetMouseButtonDown(1)) {
            cardReference.GetComponent<Card>().CancleSelect();
        }
    }
}
