/*
 * When a 2D collider enters the trigger, its object becomes
 * ModalUnderAgeScrollControl.SetCENTARElement and is scaled to 1; on exit it is assigned again and
 * shrunk to 0.55.
 */
using UnityEngine;

public class AnchCenterTriger : MonoBehaviour {

    GameObject obj;

    void OnTriggerEnter2D(Collider2D other)
    {
        ModalUnderAgeScrollControl.SetCENTARElement = other.gameObject;
        obj = other.gameObject;
        obj.gameObject.transform.localScale = Vector3.one;
        
    }

    void OnTriggerExit2D(Collider2D other)
    {
        ModalUnderAgeScrollControl.SetCENTARElement = other.gameObject;
        obj = other.gameObject;
        obj.gameObject.transform.localScale = new Vector3(.55f, .55f);
        
    }
}
