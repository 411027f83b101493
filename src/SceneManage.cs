/*
 * Scene navigation and network startup for the menus. Host and Client set up the Unity Transport
 * connection on port 55332 before starting Netcode. The remaining methods load the named scene.
 */
using UnityEngine;
using Unity.Netcode;
using TMPro;
using Unity.Netcode.Transports.UTP;
using UnityEngine.SceneManagement;

public class SceneManage : NetworkBehaviour {
    public void MainMenu() {
        // LoadScene finishes on a later frame, so these Destroy calls still run in the current
        // scene before the menu loads.
        Destroy(GameObject.Find("Esc").gameObject);
        SceneManager.LoadScene("MainMenu");
        Destroy(GameObject.Find("Network Manager"));
        Destroy(gameObject);
    }

    public void Host() {
        NetworkManager.GetComponent<UnityTransport>().ConnectionData.Address = "0.0.0.0";
        NetworkManager.GetComponent<UnityTransport>().ConnectionData.Port = 55332;
        NetworkManager.Singleton.StartHost();

        MultiPlayerLoby();
    }

    public void Client() {
        string ip = GameObject.Find("IP").GetComponent<TMP_InputField>().text;
        // An empty field leaves the transport's existing address unchanged.
        if (ip != "") NetworkManager.GetComponent<UnityTransport>().ConnectionData.Address = ip;
        NetworkManager.GetComponent<UnityTransport>().ConnectionData.Port = 55332;
        NetworkManager.Singleton.StartClient();
    }

    public void StartGame() {
        SceneManager.LoadScene("Game");
    }

    public void MultiPlayerLoby() {
        SceneManager.LoadScene("Lobby");
    }

    public void MultiPlayer() {
        SceneManager.LoadScene("Multi");
    }

    public void Tutorial() {
        SceneManager.LoadScene("Tutorial");
    }

    public void Credits() {
        SceneManager.LoadScene("Credits");
    }
}
