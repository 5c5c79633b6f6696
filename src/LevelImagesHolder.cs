/*
 * Gathers every Image under this object, inactive ones included, when Start runs, then looks them
 * up by GameObject name or sprite name, returning the first match or null. It can also move a
 * holder's first child back under this object, at the return point's position.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class LevelImagesHolder : MonoBehaviour
{
    public Sprite softCurrencyImage;
    public Sprite hardCurrencyImage;
    public GameObject returnPoint;

    [HideInInspector]
    public List<Image> levelImages;


    private void Start()
    {
        levelImages.Clear();
        
        // GetComponentsInChildren also returns an Image on this object itself, so lookups search
        // in hierarchy order.
        var images = gameObject.transform.GetComponentsInChildren<Image>(true);
        foreach (var i in images)
        {
            levelImages.Add(i);
        }
    }

    public Image FindShopImageByName(string name)
    {
        foreach(var image in levelImages)
        {
            if (image.gameObject.name == name)
            {
                return image;
            }
        }
        return null;
    }

    public Image FindShopImageBySpriteName(string name)
    {
        foreach (var image in levelImages)
        {
            if (image.sprite != null && image.sprite.name == name)
            {
                return image;
            }
        }
        return null;
    }

    public void ReturnImageFromHolderToReturnPoint(GameObject imageHolder)
    {
        if(imageHolder.transform.childCount > 0)
        {
            var image = imageHolder.transform.GetChild(0).gameObject;

            // The value is applied as a local position after reparenting, so it matches the return
            // point only when returnPoint is also a direct child of this object.
            var lp = returnPoint.transform.localPosition;
            image.transform.parent = gameObject.transform;
            image.transform.localPosition = lp;
        }
    }
}
