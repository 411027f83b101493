/*
 * Keeps an effect object upright and removes it when an object named Player 2 enters its trigger,
 * but only after RoomPlaced has been called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.VisualScripting;

public class Effects : MonoBehaviour
{
    public short energyReduction;

    private bool roomIsPlaced;

    // Start is called before the first frame update
    void Start()
    {
        ResetRotation();
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if(!roomIsPlaced){
            return;
        }

        if(other.name == "Player 2"){
            Destroy(gameObject);
        }
    }

    public void RoomPlaced(){
        roomIsPlaced = true;
    }

    public void ResetRotation(){
        // Waits one frame, then sets the world rotation to identity so the object is upright
        // whatever its parent's rotation.
        StartCoroutine(LateResetRotation());
    }

    private IEnumerator LateResetRotation() {
        yield return new WaitForNextFrameUnit();
        
        transform.rotation = Quaternion.identity;
    }

    public bool RoomIsPlacedBool(){
        return roomIsPlaced;
    }
}
