/*
 * Makes this object's local y follow the scroll map's y, converted from rect units to model units.
 */
using UnityEngine;

public class MapModelScrollCopier : MonoBehaviour
{
    public const float MODEL_SCREEN_HEIGHT = 10.08f;
    public const float RECT_SCREEN_HEIGHT = 2046f;
	public RectTransform scrollMapRect;
	
	void Start ()
	{
        
	}
	
	void LateUpdate ()
	{
        float newYPos;
        Vector3 p = scrollMapRect.localPosition;


        // For example, a scroll y of 2046 gives 10.08, and 1023 gives 5.04.
        newYPos = p.y * (MODEL_SCREEN_HEIGHT/RECT_SCREEN_HEIGHT); // normalized value


        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, newYPos, gameObject.transform.localPosition.z);
    }
}
