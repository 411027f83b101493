/*
 * Zooms and pans the main camera. The scroll wheel changes the orthographic size within 0.5 to
 * 6.5. Pointer-enter events set a pan amount that is added to the camera position each frame until
 * the matching exit event clears it.
 */
using UnityEngine;
using Unity.Netcode;

public class DungeonMasterControls : NetworkBehaviour
{
    private GameObject cam;
    private float orthographicSizeMax = 6.5f;
    private float orthographicSizeMin = 0.5f;

    private float xMove;
    private float yMove;

    // Start is called before the first frame update
    void Start()
    {
        cam = GameObject.FindWithTag("MainCamera").gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetAxis("Mouse ScrollWheel") != 0){
            // Scrolling up gives a positive axis value and shrinks the size, which zooms in.
            cam.GetComponent<Camera>().orthographicSize -= Input.GetAxis("Mouse ScrollWheel");
            if(cam.GetComponent<Camera>().orthographicSize < orthographicSizeMin){
                cam.GetComponent<Camera>().orthographicSize = orthographicSizeMin;
            }
            else if(cam.GetComponent<Camera>().orthographicSize > orthographicSizeMax){
                cam.GetComponent<Camera>().orthographicSize = orthographicSizeMax;
            }
        }
        // The pan is applied per frame and is not scaled by time; z stays at -10.
        cam.transform.position = new Vector3(cam.transform.position.x + xMove, cam.transform.position.y + yMove, -10);
    }

    public void PointerEnterEventXaxis(float amount){
        xMove = amount;
    }
    public void PointerExitEventXaxis(){
        xMove = 0;
    }
    public void PointerEnterEventYaxis(float amount){
        yMove = amount;
    }
    public void PointerExitEventYaxis(){
        yMove = 0;
    }
}
