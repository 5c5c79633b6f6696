/*
 * Drives an edit-mode placement tool whose brush is either a new object passed to SetBrush or an
 * existing scene object taken over by SetMoveMode, with the brush's colliders disabled while it is
 * carried. SetBrushPositionFromPosition records the pointer position, moves the brush there, keeps
 * it inside the four limits and snaps it to gridStep. PickObjectUnderMouse raycasts at the last
 * recorded pointer position. ClearBrush and OnDestroy destroy whatever _brush holds, so a moved
 * scene object must first be released with SetNormalMode to survive ClearBrush, SetBrush or
 * destruction of this component.
 */
using UnityEngine;

/// <summary>
/// Lets these methods run in the editor, which is why DestroyImmediate is used rather than Destroy.
/// </summary>
[ExecuteInEditMode]
public class LayoutDesignerRoot : MonoBehaviour
{
    public enum BrushMode
    {
        OBSTACLE,
        TOUCH_AREA,
        SAFE_ZONE,
        DECORATION
    }

    private GameObject _brush = null;
    /// <summary>
    /// The setter ignores its value, so the brush changes only through SetBrush, SetMoveMode,
    /// SetNormalMode and ClearBrush.
    /// </summary>
    public GameObject brush { 
        get { return _brush; } 
        set { } 
    }

    public Table table = null;
    public BrushMode brushMode = BrushMode.OBSTACLE;
    public bool isMoveMode = false;

    /// <summary>
    /// Both masks are built lazily on first use; zero means not yet built.
    /// </summary>
    private int layerMask = 0;
    private int brushPositionLayerMask = 0;

    public Vector3 brushPos = Vector3.zero;
    public string itemName = string.Empty;
    public string variationName = string.Empty;
    public Vector3 brushExtents = Vector3.zero;

    [Header ("Limits")]
    public float leftLimit = -5.25f;    
    public float rightLimit = 5.25f;    
    public float upperLimit = 14.45f;   
    public float lowerLimit = -1.45f;      

    public Vector3 mousePos = Vector3.zero;   

    /// <summary>
    /// Snap spacing; the int cast in SetBrushPositionFromPosition truncates toward zero to a
    /// multiple of this value.
    /// </summary>
    public float gridStep = 0.25f;    
    public float maxZ = 1;    

    private void OnDestroy()
    {
        // Destroys the current brush, including an object taken over by SetMoveMode.
        if(_brush != null)
        {
            DestroyImmediate(_brush);
        }
    }

    public GameObject PickObjectUnderMouse()
    {
        if(layerMask == 0)
        {
            layerMask |= 1 << LayerMask.NameToLayer("Obstacles");
            layerMask |= 1 << LayerMask.NameToLayer("TouchAreas");
            layerMask |= 1 << LayerMask.NameToLayer("Decorations");
        }

        // Converting to Vector2 drops z, and a zero direction makes Physics2D.Raycast report a
        // collider overlapping the point itself. The result is the object on the three layers
        // under mousePos, and the carried brush is not hit while its colliders are disabled.
        Vector3 worldPos = mousePos;
        worldPos.z = -100f;
        Ray ray = new Ray(worldPos, Vector3.forward);

        RaycastHit2D hit = Physics2D.Raycast(worldPos, Vector2.zero, 10000, layerMask);
        if(hit.collider != null)
        {
            return hit.collider.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Destroys the brush object outright, so an object carried in move mode must be released with
    /// SetNormalMode first if it is to stay in the scene.
    /// </summary>
    public void ClearBrush()
    {
        if(_brush != null)
        {            
            DestroyImmediate(_brush);
            _brush = null;
        }

        table = null;
        itemName = string.Empty;
        variationName = string.Empty;
    }

    public void SetMoveMode(GameObject brush)
    {
        // Any previous brush is destroyed here before the scene object is adopted.
        ClearBrush();

        _brush = brush;
        isMoveMode = true;

        // A null argument still enters move mode, just with no brush.
        if(brush != null)
        {
            // A layer outside these three leaves brushMode at its previous value.
            if(brush.layer == LayerMask.NameToLayer("Obstacles"))
            {
                brushMode = BrushMode.OBSTACLE;
            }
            else if(brush.layer == LayerMask.NameToLayer("TouchAreas"))
            {
                brushMode = BrushMode.TOUCH_AREA;
            }
            else if(brush.layer == LayerMask.NameToLayer("Decorations"))
            {
                brushMode = BrushMode.DECORATION;
            }

            Collider2D collider = _brush.GetComponent<Collider2D>();
            brushExtents = Vector3.zero;
            if(collider != null)
            {
                // Extents are read before disabling, since a disabled collider reports empty
                // bounds.
                brushExtents = collider.bounds.extents;
                collider.enabled = false;
            }

            // The result includes the object's own collider and those on active children, so every
            // such collider is turned off while the object is carried.
            Collider2D[] colliders = _brush.GetComponentsInChildren<Collider2D>();
            foreach(Collider2D item in colliders)
            {
                item.enabled = false;
            }

            // A non-null table switches SetBrushPositionFromPosition to clamping by the table's
            // bound locators.
            table = brush.GetComponent<Table>();
        }
    }

    public void SetNormalMode()
    {
        // Outside move mode this does nothing; otherwise colliders are re-enabled and the object
        // is released without being destroyed, left where it was last placed.
        if(!isMoveMode) return;

        if(_brush != null)
        {
            Collider2D collider = _brush.GetComponent<Collider2D>();
            brushExtents = Vector3.zero;
            if(collider != null)
            {
                collider.enabled = true;
            }

            Collider2D[] colliders = _brush.GetComponentsInChildren<Collider2D>();
            foreach(Collider2D item in colliders)
            {
                item.enabled = true;
            }
        }

        _brush = null;
        isMoveMode = false;
        brushMode = BrushMode.OBSTACLE;
    }

    /// <summary>
    /// brush must be non-null, because its components are read without a check.
    /// </summary>
    public void SetBrush(GameObject brush, string itemName, string variationName, LayoutConfigData layout, BrushMode brushMode)
    {
        ClearBrush();

        this._brush = brush;
        this.itemName = itemName;
        this.variationName = variationName;

        Collider2D collider = _brush.GetComponent<Collider2D>();
        brushExtents = Vector3.zero;
        if(collider != null)
        {
            brushExtents = collider.bounds.extents;
            collider.enabled = false;
        }

        Collider2D[] colliders = _brush.GetComponentsInChildren<Collider2D>();
        foreach(Collider2D item in colliders)
        {
            item.enabled = false;
        }

        this.brushMode = brushMode;

        table = brush.GetComponent<Table>();
    }

    public void SetBrushPositionFromPosition(Vector3 position)
    {
        if(brushPositionLayerMask == 0)
        {
            brushPositionLayerMask |= 1 << LayerMask.NameToLayer("Obstacles");
        }

        // Stored even with no brush, so PickObjectUnderMouse always uses the latest pointer
        // position.
        this.mousePos = position;
        if(_brush != null)
        {            
            Vector3 brushPos = position;
            brushPos.z = 0;
            if(table != null)
            {
                // Moving the brush to the raw point first lets locators that move with it be
                // measured at this placement before clamping.
                _brush.transform.position = brushPos;

                float deltaX = 0f;
                if(table.leftBoundLocator.position.x < leftLimit)
                {
                    deltaX = leftLimit - table.leftBoundLocator.position.x;
                }

                if(table.rightBoundLocator.position.x > rightLimit)
                {
                    // If both edges overflow, the right-side correction wins. With rightLimit 5.25
                    // and the right locator at 5.75, deltaX is -0.5.
                    deltaX = rightLimit - table.rightBoundLocator.position.x;
                }

                brushPos.x += deltaX;
                // Snapping is skipped after a correction, so the clamped edge stays exactly on the
                // limit.
                if(deltaX == 0)
                {
                    // With x 1.37 and gridStep 0.25 the quotient is 5.48, truncated to 5, giving
                    // 1.25; -1.37 gives -1.25, because the cast rounds toward zero.
                    brushPos.x = (int)(brushPos.x / gridStep) * gridStep;
                }

                float deltaY = 0f;                
                if(table.lowerBoundLocator.position.y < lowerLimit)
                {
                    deltaY = lowerLimit - table.lowerBoundLocator.position.y;
                }
                
                if(table.upperBoundLocator.position.y > upperLimit)
                {
                    // As on the x axis, the upper correction overrides the lower one.
                    deltaY = upperLimit - table.upperBoundLocator.position.y;
                }

                brushPos.y += deltaY;                
                if(deltaY == 0)
                {
                    brushPos.y = (int)(brushPos.y / gridStep) * gridStep;
                }
            }
            else
            {
                // Without a table, the collider half-width keeps the brush inside the side limits.
                if(brushPos.x < leftLimit + brushExtents.x)
                {
                    brushPos.x = leftLimit + brushExtents.x;
                }

                if(brushPos.x > rightLimit - brushExtents.x)
                {
                    brushPos.x = rightLimit - brushExtents.x;
                }

                // Snapping comes after clamping. With extents.x 0.6 the left clamp -4.65 snaps to
                // -4.5, which stays inside.
                brushPos.x = (int)(brushPos.x / gridStep) * gridStep;

                if(brushPos.y < lowerLimit)
                {
                    brushPos.y = lowerLimit;
                }

                // The top clamp subtracts the full height (twice extents.y) and the bottom
                // subtracts nothing. With upperLimit 14.45 and extents.y 1, y is capped at 12.45
                // and then snaps to 12.25.
                if(brushPos.y > upperLimit - brushExtents.y * 2)
                {
                    brushPos.y = upperLimit - brushExtents.y * 2;
                }

                brushPos.y = (int)(brushPos.y / gridStep) * gridStep;
            }

            // Written again to apply the clamped, snapped position.
            _brush.transform.position = brushPos;            
            this.brushPos = brushPos;
        }
    }    

    /// <summary>
    /// Requires a brush; the offset is taken from GameZOffset applied to the brush position itself.
    /// </summary>
    public Vector3 GetPlacementPosition()
    {
        Vector3 pos = _brush.transform.position;
        pos += pos.GameZOffset();

        return pos;
    }

    /// <summary>
    /// Each call changes the local z angle by 5 degrees, opposite to RotateBrushAntiClockwise, so
    /// 72 calls make a full turn; a brush must be set.
    /// </summary>
    public void RotateBrushClockwise()
    {
        Vector3 rot = _brush.transform.localEulerAngles;
        rot.z += 5;

        _brush.transform.localEulerAngles = rot;
    }

    public void RotateBrushAntiClockwise()
    {
        Vector3 rot = _brush.transform.localEulerAngles;
        rot.z -= 5;

        _brush.transform.localEulerAngles = rot;
    }
}
