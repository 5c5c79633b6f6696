/*
 * Keeps the Image components under this object, finds one by object name or sprite name, and puts
 * a displaced image back under this object at the return point. Start fills the list, so the
 * lookups find nothing before it runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapImagesHolder : MonoBehaviour {

    public Sprite softCurrencyImage;
    public Sprite hardCurrencyImage;
    public GameObject returnPoint;
    [HideInInspector]
    public List<Image> shopImages;

    /// <summary>
    /// Clearing first keeps entries from being added twice; passing true includes inactive children
    /// and this object's own Image.
    /// </summary>
    void Start() {
        shopImages.Clear();
            
        foreach (Image image in gameObject.transform.GetComponentsInChildren<Image>(true)) {
            shopImages.Add(image);
        }
    }

    /// <summary>
    /// Returns the first match. Null entries, such as destroyed images, are logged and skipped.
    /// </summary>
    public Image FindShopImageByName(string name) {
        foreach (Image image in shopImages) {

            if (image == null) {
                Debug.Log("<<<++ FindShopImageByName image == null  name: " + name);
            }

            if (image != null && image.gameObject.name == name) {
                return image;
            }
        }

        return null;
    }

    public Image FindShopImageBySpriteName(string name) {
        foreach (Image image in shopImages) {

            if (image != null && image.sprite != null && image.sprite.name == name) {
                return image;
            }
        } 

        return null;
    }

    /// <summary>
    /// Takes only the first child of the holder, then places it at returnPoint's local position
    /// under this object.
    /// </summary>
    public void ReturnImageFromHolderToReturnPoint(GameObject imageHolder) {

        if (imageHolder.transform.childCount > 0) {
            GameObject go = imageHolder.transform.GetChild(0).gameObject;

            if (go != null && returnPoint != null) {
                Vector3 targetLocalPos = returnPoint.transform.localPosition;
                go.transform.parent = this.gameObject.transform;
                go.transform.localPosition = targetLocalPos;
            }
        }
    }
}
