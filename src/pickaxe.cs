/*
 * A pickaxe cursor held next to the Player-tagged object that points toward the mouse and counts
 * the "walls" colliders it overlaps. A left click while touching exactly one wall, with P2
 * allowing a move, sends the dig to the server, removes the item from the bag and destroys the
 * pickaxe, while a right click just destroys it.
 */
using UnityEngine;
using Unity.Netcode;
using Unity.VisualScripting;

public class pickaxe : NetworkBehaviour {
    private GameObject player;
    private int touchingWallCount;

    private void Start() {
        player = GameObject.FindWithTag("Player");
    }

    private void LateUpdate() {
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mousePosition.z = 0;
        Vector2 direction = (mousePosition - player.transform.position).normalized;

        float x = player.transform.position.x, y = player.transform.position.y, rotateZ = 0f;

        // The larger axis of the mouse direction picks one of four sides 0.25 units from the
        // player; a tie goes to the vertical branch. The angles are 180 for right, 0 for left, -90
        // for up and 90 for down.
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) {
            if (direction.x > 0) {
                x += 0.25f;
                rotateZ = 180f;
            } else {
                x -= 0.25f;
            }
        } else {
            if (direction.y > 0) {
                y += 0.25f;
                rotateZ = -90f;
            } else {
                y -= 0.25f;
                rotateZ = 90f;
            }
        }

        transform.position = new Vector3(x, y, 0);

        if (touchingWallCount > 0) {
            gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        } else {
            gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 0.5f, 0.5f, 0.7f);
        }

        // Requiring exactly one wall keeps the dig from being ambiguous when the pickaxe overlaps
        // several walls.
        if (Input.GetMouseButton(0) && touchingWallCount == 1 && player.GetComponent<P2>().MaxMoveBool()) {
            player.GetComponent<P2>().SleepServerRpc();

            GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>().UsePickaxeServerRpc(transform.position, rotateZ);
            GameObject.Find("bag").GetComponent<Inventory>().RemoveItem(4);

            Destroy(gameObject);
        } else if (Input.GetMouseButton(1)) {
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.tag == "walls") {
            touchingWallCount++;
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        if (other.tag == "walls") {
            touchingWallCount--;
        }
    }
}
