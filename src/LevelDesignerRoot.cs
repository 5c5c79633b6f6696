/*
 * Finds the touch-area object under a stored position; callers set that position with
 * SetMousePositionFromPosition before calling PickObjectUnderMouse.
 */
using UnityEngine;

#pragma warning disable 649 // Suppress message that variable is unused. With Unity serialized objects this is OK.
using UnityEngine.UI;



[ExecuteInEditMode]
public class LevelDesignerRoot : MonoBehaviour
{
  int layerMask;
  public GameObject PickObjectUnderMouse()
  {
    // Cast rays only against colliders in the touch areas layer.
    if(layerMask == 0) layerMask |= 1 << LayerMask.NameToLayer("TouchAreas");

    Vector3 mouseP = mousePos;
    mouseP.z = -100;

    // A zero direction means only colliders containing the origin point are hit; z is dropped when
    // converted to Vector2.
    RaycastHit2D hit = Physics2D.Raycast(mouseP, Vector2.zero, 10000, layerMask);
    if(hit.collider != null)
      return hit.collider.gameObject;
    return null;
  }

  public Vector3 mousePos = Vector3.zero;
  public float gridStep = 0.25f;

  public float maxZ = 1;

  public void SetMousePositionFromPosition(Vector3 position)
  {
    mousePos = position;
  }
}
