/*
 * Removes the MasterGameManager object on start, and on Restart returns the player to the Lobby
 * scene through SceneManage.
 */
using UnityEngine;

public class RestartGame : MonoBehaviour {
    private SceneManage sm;

    private void Start() {
        Destroy(GameObject.Find("MasterGameManager"));

        sm = GameObject.Find("Scene Manager").GetComponent<SceneManage>();
    }

    public void Restart() {
        sm.MultiPlayerLoby();
    }
}
