using UnityEngine;
using Unity.Netcode;

public class Lobby : NetworkBehaviour
{
    //rotates both lobby sprites and determines when the game has started and all players have connected
    private Rigidbody2D rb;
    private Rigidbody2D childRb;
    
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        childRb = GameObject.Find("lobby 2").GetComponent<Rigidbody2D>();   
    }

    // Update is called once per frame
    void Update()
    {
        //rotate
        rb.rotation -= 0.1f;
        childRb.rotation += 0.2f;

        //start if both players have connected
        if(NetworkManager.Singleton.IsServer && NetworkManager.Singleton.ConnectedClientsIds.Count > 1)
        {
            // This check runs every frame until the scene unloads.
            NetworkManager.SceneManager.LoadScene("Game", UnityEngine.SceneManagement.LoadSceneMode.Single);
        }
    }
}
