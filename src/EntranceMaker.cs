/*
 * Counts overlaps to tell whether a placed entrance or wall fits. For a non-wall, each foreign
 * entrance adds 1 and each wall subtracts 1, reversed on exit, while walls of its own room are
 * destroyed. A wall subtracts 1 per entrance. IsValid needs a count of at least 0 and
 * IsAttatchedToEntrance exactly 1, as with one foreign entrance and no walls.
 */
using UnityEngine;

public class EntranceMaker : MonoBehaviour
{
    private int isValid;
    public bool isWall;
    public bool isRpcCreated;

    void OnTriggerEnter2D(Collider2D other){
        // Destroys the first wall it touches, moves itself under that wall's grandparent's
        // Entrance child, and removes this component.
        if(isRpcCreated){
            if(other.tag != "walls")
                return;
            transform.parent = other.transform.parent.parent.Find("Entrance");
            Destroy(other.gameObject);
            Destroy(this);
            return;
        }

        if(!isWall){
            if(SameParent(other) && other.tag == "walls"){
                 Destroy(other.gameObject);
            }
            else if(other.gameObject.tag == "entrance"){
                isValid++;
            }
            else if(other.gameObject.tag == "walls"){
                isValid--;
            }
        }
        else if(other.gameObject.tag == "entrance"){
            isValid--;
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        if(!isWall && !(SameParent(other) && other.tag == "walls")){
            if(other.gameObject.tag == "entrance"){
                isValid--;
            }
            else if(other.gameObject.tag == "walls"){
                isValid++;
            }
        }
        else if(other.gameObject.tag == "entrance"){
            isValid++;
        }
    }

    public bool IsValid(){
        return isValid >= 0;
    }

    public bool IsAttatchedToEntrance(){
        return isValid == 1;
    }

    private bool SameParent(Collider2D other){
        return other.transform.parent && other.transform.parent.parent && other.transform.parent.parent == gameObject.transform.parent.parent;
    }
}
