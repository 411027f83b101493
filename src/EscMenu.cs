/*
 * Keeps one escape menu alive across scene loads and, outside the MainMenu scene, toggles its
 * back-to-main panel with Escape.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EscMenu : MonoBehaviour
{
    public GameObject backToMain;

    private void Awake() {
        // When more than one Esc-tagged object exists, this copy is destroyed so only the existing
        // one stays.
        if(GameObject.FindGameObjectsWithTag("Esc").Length > 1)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(SceneManager.GetActiveScene().name != "MainMenu"){
                backToMain.SetActive(!backToMain.activeSelf);
            }
        }
    }

    public void OnButtonClickBackToMain()
    {
        GameObject.Find("Scene Manager").GetComponent<SceneManage>().MainMenu();
    }

}
