/*
 * Tags an objective's UI block with its type and hides its marker at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveController : MonoBehaviour {

    public ObjectiveType ObjectiveType;
    public Image Marker;

    private void Start()
    {
        if(Marker!=null)
          Marker.gameObject.SetActive(false);
    }
}
